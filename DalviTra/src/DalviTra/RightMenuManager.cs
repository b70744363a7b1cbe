using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Windows;

namespace DalviTra
{
    /// <summary>
    /// 右键菜单：在主窗口的一点（默认鼠标处）弹出菜单，选中后回调所选项的序号（DialogLayerView 显示）
    /// </summary>
    public class RightMenuManager : ObservableObject
    {
        public static RightMenuManager Instance = new RightMenuManager();

        Action<int> selectAction;

        /// <summary>
        /// 显示菜单
        /// </summary>
        /// <param name="items">菜单项</param>
        /// <param name="select">选中后回调序号</param>
        /// <param name="point">相对主窗口内容区的位置，默认鼠标处</param>
        public static void Show(List<ListAlertItem> items, Action<int> select, Point? point = null)
        {
            DialogLayerView.Attach();
            Point p = point ?? PositionHelper.MousePoint();
            Instance.selectAction = select;
            Instance.Items = items;
            Instance.Left = p.X;
            Instance.Top = p.Y;
            Instance.IsShow = false;
            Instance.IsShow = true;
        }

        List<ListAlertItem> items;
        public List<ListAlertItem> Items
        {
            get { return items; }
            set { items = value; RaisePropertyChanged("Items"); }
        }

        double left;
        public double Left
        {
            get { return left; }
            set { left = value; RaisePropertyChanged("Left"); }
        }

        double top;
        public double Top
        {
            get { return top; }
            set { top = value; RaisePropertyChanged("Top"); }
        }

        bool isShow;
        /// <summary>
        /// 是否显示（点到菜单外时由视图关闭）
        /// </summary>
        public bool IsShow
        {
            get { return isShow; }
            set { isShow = value; RaisePropertyChanged("IsShow"); }
        }

        RelayCommand<ListAlertItem> selectCommand;
        public RelayCommand<ListAlertItem> SelectCommand
        {
            get
            {
                return selectCommand ?? (selectCommand = new RelayCommand<ListAlertItem>(item =>
                {
                    int index = Items == null ? -1 : Items.IndexOf(item);
                    var action = selectAction;
                    selectAction = null;
                    IsShow = false;
                    if (index >= 0)
                    {
                        action?.Invoke(index);
                    }
                }));
            }
        }
    }
}
