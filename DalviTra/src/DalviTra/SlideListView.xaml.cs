using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DalviTra
{
    /// <summary>
    /// SlideListView.xaml 的交互逻辑：页面列表，新建页面，拖动调整顺序
    /// </summary>
    public partial class SlideListView : UserControl
    {
        //拖动开始的位置和页面
        private Point dragStartPoint;
        private int dragFromIndex = -1;

        public SlideListView()
        {
            InitializeComponent();
            this.DataContext = new SlideListVM();
        }

        private void AddSlide_Click(object sender, RoutedEventArgs e)
        {
            MessengerHelper.Send(MessageId.Slide_AddSlide);
        }

        private void SlideList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            dragStartPoint = e.GetPosition(SlideList);
            dragFromIndex = IndexOf(e.OriginalSource);
        }

        private void SlideList_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed || dragFromIndex < 0)
            {
                return;
            }
            var point = e.GetPosition(SlideList);
            if (Math.Abs(point.Y - dragStartPoint.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            int fromIndex = dragFromIndex;
            dragFromIndex = -1;
            DragDrop.DoDragDrop(SlideList, fromIndex, DragDropEffects.Move);
        }

        //放下：把拖动的页面移到放下的位置
        private void SlideList_Drop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(typeof(int)))
            {
                return;
            }
            int fromIndex = (int)e.Data.GetData(typeof(int));
            int toIndex = IndexOf(e.OriginalSource);
            if (toIndex < 0)
            {
                toIndex = SlideList.Items.Count - 1;
            }
            if (fromIndex != toIndex)
            {
                MessengerHelper.Send(MessageId.Prepare_Draging, fromIndex + "," + toIndex);
            }
            e.Handled = true;
        }

        //元素所在页面的序号
        private int IndexOf(object element)
        {
            var item = element is DependencyObject ? ItemsControl.ContainerFromElement(SlideList, (DependencyObject)element) : null;
            return item == null ? -1 : SlideList.ItemContainerGenerator.IndexFromContainer(item);
        }
    }
}
