/*
 * View model for the reading shape panel. It orders the point-read entries of the single selected
 * shape and summarises the Times and Space settings across all selected shapes. RaiseProperty
 * takes the selected shape's pageInfo.click_data as totalClickData. RefreshSort then builds
 * Click_data from it, with one entry per run of equal sort values, for the list to show. The up
 * and down commands swap two sort values, reorder the list, rebuild Click_data and move SelectItem
 * so the same entry stays selected. They rely on currentIndex, which is set when the user picks a
 * row.
 */
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace DalviTra
{
    public class ReadingEditorVM : EditorBaseVM
    {
        /// <summary>
        /// 静态实例
        /// </summary>
        public static ReadingEditorVM Instance;

        public ReadingEditorVM()
        {
            Instance = this;
        }
        /// <summary>
        /// Replaced in RaiseProperty; it starts as an empty collection so RefreshSort has something
        /// to read before any selection.
        /// </summary>
        private ObservableCollection<PageClickModel> totalClickData = new ObservableCollection<PageClickModel>();

        private ObservableCollection<PageClickModel> click_data = new ObservableCollection<PageClickModel>();
        public ObservableCollection<PageClickModel> Click_data
        {
            get
            {
                return click_data;
            }
            set
            {
                click_data = value;
                RaisePropertyChanged("Click_data");
            }
        }

        private int selectItem;
        /// <summary>
        /// 点击列表选中的SELECT
        /// </summary>
        public int SelectItem
        {
            get
            {
                return selectItem;
            }
            set
            {
                selectItem = value;
                RaisePropertyChanged("SelectItem");
            }
        }


        /* 从TotalClickData中整理出用于列表ITEMSOURCE的CLICKDATA数据，移除相邻重复的SORT数据
         * CLICKDATA与TOTALCLICKDATA分离保存，避免清空CLICKDATA时丢失TOTALCLICKDATA的内容
         * */
        private void RefreshSort()
        {
            // Cleared in place instead of replaced, so the bound list keeps the same collection.
            // An item is kept only when its sort differs from the one before it. Once
            // SortTotalClickData has ordered the list, sorts 1,1,2,3,3 give three entries, the
            // first item of each group.
            Click_data.Clear();
            if (totalClickData != null && totalClickData.Count > 0)
            {
                for (int i = 0; i < totalClickData.Count; i++)
                {
                    PageClickModel click_Model = totalClickData[i];
                    if (i == 0 || click_Model.sort != totalClickData[i - 1].sort)
                    {
                        Click_data.Add(click_Model);
                    }

                }
            }
        }

        /// <summary>
        /// 按sort就地排列点读区域：选中一个形状时就是它的click_data，新的顺序随课件保存，全部点读也按它播放
        /// </summary>
        private void SortTotalClickData()
        {
            // Each item is moved to its sorted position in turn; OrderBy is stable, so items with
            // equal sort keep their relative order.
            var sorted = totalClickData.OrderBy(item => item.sort).ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                totalClickData.Move(totalClickData.IndexOf(sorted[i]), i);
            }
        }

        /// <summary>
        /// upbutton
        /// 除该主文均上顺
        /// </summary>

        private RelayCommand<int> upButton;
        public RelayCommand<int> UpButton
        {
            get
            {
                if (upButton == null)
                {
                    upButton = new RelayCommand<int>(x => UpButtonEvent(x));
                }
                return upButton;
            }
        }
        private void UpButtonEvent(int currentSort)
        {
            // Expects totalClickData to be non-empty and ordered by sort; an entry already at the
            // first sort value cannot move up.
            if (currentSort == totalClickData[0].sort)//第一项时上顺按钮无效
            {
                return;
            }

            // Finds the nearest lower sort value. Because the search starts from 0, only positive
            // values are candidates; for example, sorts 1,2,3 with currentSort 3 give 2.
            int upSortMax = 0;
            foreach (var item in totalClickData)
            {
                if (item.sort < currentSort && item.sort > upSortMax)
                {
                    upSortMax = item.sort;
                }
            }

            // Swaps the two values on every item that holds them, so whole groups trade places; in
            // the example, items at 2 become 3 and items at 3 become 2.
            foreach (var item in totalClickData)
            {
                if (item.sort == upSortMax)
                {
                    item.sort = currentSort;
                }
                else if (item.sort == currentSort)
                {
                    item.sort = upSortMax;
                }
            }
            // Click_data still holds the old rows here, so the check below reads the old row at
            // currentIndex with its new sort value. For example, with rows A1,B2,C3 and C selected
            // and moved up, C now has sort 2, so the index goes from 2 to 1, which is where C
            // lands.
            SortTotalClickData();

            //重新绑定部分
            if (Click_data[currentIndex].sort == upSortMax)//上顺过程中原本current为下一项，移动过程中自动变为current，要手动调整index
            {
                currentIndex = currentIndex - 1;
            }
            else if (Click_data[currentIndex].sort == currentSort)
            {
                currentIndex = currentIndex + 1;
            }
            // Rebuilt after the index adjustment, so SelectItem points into the new list.
            RefreshSort();
            SelectItem = currentIndex;

        }
        /// <summary>
        /// downbutton
        /// 除该主文均下顺
        /// </summary>
        private RelayCommand<int> downButton;
        public RelayCommand<int> DownButton
        {
            get
            {
                if (downButton == null)
                {
                    downButton = new RelayCommand<int>(x => DownButtonEvent(x));
                }
                return downButton;

            }
        }
        private void DownButtonEvent(int currentSort)
        {
            // lastIndex assumes a non-empty list; an entry already at the last sort value cannot
            // move down.
            int lastIndex = totalClickData.Count - 1;
            if (currentSort == totalClickData[lastIndex].sort)
            {
                return;
            }

            // Starts from the last, largest sort and narrows to the smallest value above
            // currentSort. For example, sorts 1,2,3 with currentSort 1 give 2, and sorts 1,2 give
            // 2 straight away.
            int downSortMax = totalClickData[lastIndex].sort;
            foreach (var item in totalClickData)
            {
                if (item.sort > currentSort && item.sort < downSortMax)
                {
                    downSortMax = item.sort;
                }

            }

            foreach (var item in totalClickData)
            {
                if (item.sort == downSortMax)
                {
                    item.sort = currentSort;
                }
                else if (item.sort == currentSort)
                {
                    item.sort = downSortMax;
                }
            }
            SortTotalClickData();
            // Unlike UpButtonEvent, Click_data is rebuilt before the check, so the new row at
            // currentIndex is examined. For example, rows A1,B2,C3 with A selected and moved down
            // become B1,A2,C3; the row at index 0 now holds currentSort, so the index becomes 1,
            // following A.
            RefreshSort();
            if (Click_data[currentIndex].sort == downSortMax)//若此过程中current为下一项，移动过程中自动变为current，要手动调整index
            {
                currentIndex = currentIndex - 1;
            }
            else if (Click_data[currentIndex].sort == currentSort)//若此过程中current为当前项
            {
                currentIndex = currentIndex + 1;
            }

            SelectItem = currentIndex;
        }

        /// <summary>
        /// selectionChanged
        /// 鼠标点击选择选项时播放该项音频
        /// </summary>
        private RelayCommand selectionChanged;
        public RelayCommand SelectionChanged
        {
            get
            {
                if (selectionChanged == null)
                {
                    selectionChanged = new RelayCommand(SelectionChangedEvent);
                }
                return selectionChanged;

            }
        }

        /// <summary>
        /// Set only in SelectionChangedEvent, from the list selection; the up and down handlers use
        /// it to index Click_data.
        /// </summary>
        int currentIndex;
        private void SelectionChangedEvent()
        {
            // -1 means no row is selected, so no index is taken and no audio plays.
            if (SelectItem == -1)
            {
                return;
            }
            currentIndex = SelectItem;
            AudioPlayer.Play(Click_data[selectItem].audio_local_path, null,null,null,1,1);
        }

      

        /// <summary>
        /// 轨迹次数绑定
        /// </summary>
		public int Times
        {
            get
            {
                // 0 means an empty or mixed selection; otherwise the value is the Times shared by
                // all selected shapes.
                int time = 0;
                for (int i = 0; i < PrepareEditorVM.Instance.SelectShapeVMs.Count; i++)
                {
                    var shapeVM = PrepareEditorVM.Instance.SelectShapeVMs[i];
                    if (i == 0)
                    {
                        time = (shapeVM.Shape.extensionStyle as ReadingExtStyle).Times;
                    }
                    if (time != (shapeVM.Shape.extensionStyle as ReadingExtStyle).Times)
                    {
                        time = 0;
                        break;
                    }
                }

                return time;
            }
            set
            {
                // Values below 1 are not written, but the change is still raised, so the binding
                // reads the shapes' actual value back.
                if (value >= 1)
                {
                    ActionManager.AddShapeExtensionAttributeAction(() =>
                    {
                        foreach (var shapeVM in PrepareEditorVM.Instance.SelectShapeVMs)
                        {
                            (shapeVM.Shape.extensionStyle as ReadingExtStyle).Times = value;
                        }
                    },null);
                }
                RaisePropertyChanged("Times");
            }
        }

        /// <summary>
        /// 行间距绑定
        /// </summary>
		public int Space
        {
            get
            {
                // -1 means an empty or mixed selection; the SentenceSpace value is cast to int for
                // comparing and returning.
                int space = -1;
                for (int i = 0; i < PrepareEditorVM.Instance.SelectShapeVMs.Count; i++)
                {
                    var shapeVM = PrepareEditorVM.Instance.SelectShapeVMs[i];
                    if (i == 0)
                    {
                        space = (int)(shapeVM.Shape.extensionStyle as ReadingExtStyle).Space;
                    }
                    if (space != (int)(shapeVM.Shape.extensionStyle as ReadingExtStyle).Space)
                    {
                        space = -1;
                        break;
                    }
                }

                return space;
            }
            set
            {
                // Negative values, including the -1 shown for a mixed selection, are not written;
                // other values are cast back to SentenceSpace.
                if (value >= 0)
                {
                    ActionManager.AddShapeExtensionAttributeAction(() =>
                    {
                        foreach (var shapeVM in PrepareEditorVM.Instance.SelectShapeVMs)
                        {
                            (shapeVM.Shape.extensionStyle as ReadingExtStyle).Space = (SentenceSpace)value;
                        }
                    }, null);
                }


                RaisePropertyChanged("Space");
            }
        }
        /// <summary>
        /// 触发器
        /// </summary>
        public override void RaiseProperty()
        {
            base.RaiseProperty();
            RaisePropertyChanged("Times");
            RaisePropertyChanged("Space");
            // Only a single selection binds a shape's list, and it binds that same collection
            // object, so reordering by the buttons changes that shape's data. Any other selection
            // count, or a null list, gives a fresh empty collection and therefore an empty
            // Click_data.
            if (PrepareEditorVM.Instance.SelectShapeVMs.Count == 1)
            {
                totalClickData = (PrepareEditorVM.Instance.SelectShapeVMs[0].Shape.extensionStyle as ReadingExtStyle).pageInfo.click_data;
                {
                    if (totalClickData == null)
                        totalClickData = new ObservableCollection<PageClickModel>();
                }
            }
            else
            {
                totalClickData = new ObservableCollection<PageClickModel>();
            }
            RefreshSort();

        }
    }
}
