/*
 * Editor view model behind the grid table property panel. Its commands and setters act on every
 * shape in PrepareEditorVM.Instance.SelectShapeVMs and wrap each change in an ActionManager
 * action. The row, column and merge commands pass through to GridTableShapeVM. The border dash,
 * width and colour properties read and write the GridTableExtStyle held in each shape's
 * extensionStyle. Getters reduce the selection to one value and fall back to a default when the
 * shapes disagree. RaiseProperty re-announces these values so the bound controls read them again
 * after the selection changes.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;
using System.Linq;

namespace DalviTra
{
    public class GridTableEditorVM : EditorBaseVM
    {
        /// <summary>
        /// 静态实例
        /// </summary>
        public static GridTableEditorVM Instance;

        public GridTableEditorVM():base()
        {
            // Each construction overwrites the static Instance, so code that reaches the editor
            // through Instance sees the most recently created object.
            Instance = this;
        }

        private RelayCommand insertRowTop;
        /// <summary>
        /// 上插一行
        /// </summary>
        public RelayCommand InsertRowTop
        {

            get
            {
                if (insertRowTop == null)
                {
                    // The command is created on first read and then cached, so bindings get the
                    // same object every time; every command in this class follows this pattern.
                    insertRowTop = new RelayCommand(InsertRowTopEvent);
                }
                return insertRowTop;
            }
        }
        private void InsertRowTopEvent()
        {
            // The as-cast and null check skip selected shapes that are not grid tables; true asks
            // InsertRow for a row above, and the bottom command passes false.
            ActionManager.AddShapeTotalAttributeAction(() =>
            {
                foreach (var shapeVM in PrepareEditorVM.Instance.SelectShapeVMs)
                {
                    var gridTableShapeVM = shapeVM as GridTableShapeVM;
                    if (gridTableShapeVM != null)
                    {
                        gridTableShapeVM.InsertRow(true);
                    }
                }
            },null);  
        }

        private RelayCommand insertRowBottom;
        /// <summary>
        /// 下插一行
        /// </summary>
        public RelayCommand InsertRowBottom
        {
            get
            {
                if (insertRowBottom == null)
                {
                    insertRowBottom = new RelayCommand(InsertRowBottomEvent);
                }
                return insertRowBottom;
            }
        }

        /// <summary>
        /// 下插一行事件
        /// </summary>
        private void InsertRowBottomEvent()
        {
            // Same loop as the top insert, but with false, so the new row goes below.
            ActionManager.AddShapeTotalAttributeAction(() =>
            {
                foreach (var shapeVM in PrepareEditorVM.Instance.SelectShapeVMs)
                {
                    var gridTableShapeVM = shapeVM as GridTableShapeVM;
                    if (gridTableShapeVM != null)
                    {
                        gridTableShapeVM.InsertRow(false);
                    }
                }
            },null);
        }
        private RelayCommand insertColumeLeft;
        /// <summary>
        /// 左插列
        /// </summary>
        public RelayCommand InsertColumeLeft
        {
            get
            {
                if (insertColumeLeft == null)
                {
                    insertColumeLeft = new RelayCommand(InsertColumeLeftEvent);
                }
                return insertColumeLeft;
            }
        }

        /// <summary>
        /// 左插列事件
        /// </summary>
        private void InsertColumeLeftEvent()
        {
            // Column changes are recorded through AddShapeExtensionAttributeAction, while row
            // insert and delete use AddShapeTotalAttributeAction; true requests the left side.
            ActionManager.AddShapeExtensionAttributeAction(() =>
            {
                foreach (var shapeVM in PrepareEditorVM.Instance.SelectShapeVMs)
                {
                    var gridTableShapeVM = shapeVM as GridTableShapeVM;
                    if (gridTableShapeVM != null)
                    {
                        gridTableShapeVM.InsertColume(true);
                    }
                }
            },null);
        }
        private RelayCommand insertColumeRight;
        /// <summary>
        /// 右插列
        /// </summary>
        public RelayCommand InsertColumeRight
        {
            get
            {
                if (insertColumeRight == null)
                {
                    insertColumeRight = new RelayCommand(InsertColumeRightEvent);
                }
                return insertColumeRight;
            }
        }

        /// <summary>
        /// 右插列事件
        /// </summary>
        private void InsertColumeRightEvent()
        {
            // Same loop as the left insert, with false for the right side.
            ActionManager.AddShapeExtensionAttributeAction(() =>
            {
                foreach (var shapeVM in PrepareEditorVM.Instance.SelectShapeVMs)
                {
                    var gridTableShapeVM = shapeVM as GridTableShapeVM;
                    if (gridTableShapeVM != null)
                    {
                        gridTableShapeVM.InsertColume(false);
                    }
                }
            },null);
        }
        private RelayCommand deleteRow;
        /// <summary>
        /// 删除行
        /// </summary>
        public RelayCommand DeleteRow
        {
            get
            {
                if (deleteRow == null)
                {
                    deleteRow = new RelayCommand(DeleteRowEvent);
                }
                return deleteRow;
            }
        }

        /// <summary>
        /// 删除行事件
        /// </summary>
        private void DeleteRowEvent()
        {
            // DeleteRow takes no argument; GridTableShapeVM itself decides which row is removed.
            ActionManager.AddShapeTotalAttributeAction(() =>
            {
                foreach (var shapeVM in PrepareEditorVM.Instance.SelectShapeVMs)
                {
                    var gridTableShapeVM = shapeVM as GridTableShapeVM;
                    if (gridTableShapeVM != null)
                    {
                        gridTableShapeVM.DeleteRow();
                    }
                }
            },null );
        }

        private RelayCommand deleteColume;
        /// <summary>
        /// 删除列
        /// </summary>
        public RelayCommand DeleteColume
        {
            get
            {
                if (deleteColume == null)
                {
                    deleteColume = new RelayCommand(DeleteColumeEvent);
                }
                return deleteColume;
            }
        }
        /// <summary>
        /// 删除列事件
        /// </summary>
        private void DeleteColumeEvent()
        {
            // Column deletion goes through AddShapeExtensionAttributeAction, like the column
            // inserts.
            ActionManager.AddShapeExtensionAttributeAction(() =>
            {
                foreach (var shapeVM in PrepareEditorVM.Instance.SelectShapeVMs)
                {
                    var gridTableShapeVM = shapeVM as GridTableShapeVM;
                    if (gridTableShapeVM != null)
                    {
                        gridTableShapeVM.DeleteColume();
                    }
                }
            },null );
        }
        private RelayCommand mergeClick;
        /// <summary>
        /// 合并单元格点击事件
        /// </summary>
        public RelayCommand MergeClick
        {
            get
            {
                if (mergeClick == null)
                {
                    mergeClick = new RelayCommand(MergeClickEvent);
                }
                return mergeClick;
            }
        }
        /// <summary>
        /// 合并单元格事件
        /// </summary>
        private void MergeClickEvent()
        {
            // Every selected grid table is asked to merge, although IfMergeCanUse only checks the
            // first selected shape.
            ActionManager.AddShapeExtensionAttributeAction(() =>
            {
                foreach (var shapeVM in PrepareEditorVM.Instance.SelectShapeVMs)
                {
                    var gridTableShapeVM = shapeVM as GridTableShapeVM;
                    if (gridTableShapeVM != null)
                    {
                        gridTableShapeVM.MergeItems();
                    }
                }
            },null );
        }

        /// <summary>
        /// 若有选中元件且首个元件的单元格可合并,则此方法返回true
        /// </summary>
        public bool IfMergeCanUse
        {
            get
            {
                // Only the first selected shape's ifCanMerge flag is consulted; with an empty
                // selection the && short-circuits to false before First() is called.
                return PrepareEditorVM.Instance.SelectShapeVMs.Count > 0
                    && (PrepareEditorVM.Instance.SelectShapeVMs.First() as GridTableShapeVM).ifCanMerge;
            }
        }
        private RelayCommand unMergeClick;
        /// <summary>
        /// 拆分单元格点击事件
        /// </summary>
        public RelayCommand UnMergeClick
        {
            get
            {
                if (unMergeClick == null)
                {
                    unMergeClick = new RelayCommand(UnMergeClickEvent);
                }
                return unMergeClick;
            }
        }
        /// <summary>
        /// 拆分单元格事件
        /// </summary>
        private void UnMergeClickEvent()
        {
            // Mirror of the merge command; it calls UnMergeItems on each selected grid table.
            ActionManager.AddShapeExtensionAttributeAction(() =>
            {
                foreach (var shapeVM in PrepareEditorVM.Instance.SelectShapeVMs)
                {
                    var gridTableShapeVM = shapeVM as GridTableShapeVM;
                    if (gridTableShapeVM != null)
                    {
                        gridTableShapeVM.UnMergeItems();
                    }
                }
            },null );
        }
        /// <summary>
        /// 若有选中元件且首个元件的单元格可拆分,则此方法返回true
        /// </summary>
        public bool IfUnMergeCanUse
        {
            get
            {
                // Same rule as IfMergeCanUse, using the first shape's ifCanUnMerge flag.
                return PrepareEditorVM.Instance.SelectShapeVMs.Count > 0
                    && (PrepareEditorVM.Instance.SelectShapeVMs.First() as GridTableShapeVM).ifCanUnMerge;
            }
        }

        private ObservableCollection<BorderType> borderTypes;
        /// <summary>
        /// 边框类型
        /// </summary>
        public ObservableCollection<BorderType> BorderTypes
        {
            get
            {
                if (borderTypes == null)
                {
                    // The list is built once, on first read. Index 0, "none", is tied to a zero
                    // border width by SelectedIndexBorderType. "fullLine" has an empty dash array,
                    // so a shape whose LineDashArray is an empty string maps to index 1.
                    borderTypes = new ObservableCollection<BorderType>();
                    borderTypes.Add(new BorderType("none", "0"));
                    borderTypes.Add(new BorderType("fullLine", ""));
                    borderTypes.Add(new BorderType("dotted1", "5,2,0.5,2"));
                    borderTypes.Add(new BorderType("dotted2", "5,2,0.5,2,0.5,2"));
                    borderTypes.Add(new BorderType("dotted3", "5,2,2,2"));
                    borderTypes.Add(new BorderType("dashed1", "12,4"));
                    borderTypes.Add(new BorderType("dashed2", "1,2,2,2,1,0"));
                    borderTypes.Add(new BorderType("dashed3", "1.5,1,1.5,1"));
                    borderTypes.Add(new BorderType("dashed4", "1,0.75"));
                }
                return borderTypes;
            }
        }

        private int selectedIndexBorderType;
        /// <summary>
        /// 控件边框类型序号
        /// </summary>
        public int SelectedIndexBorderType
        {
            get
            {
                // The field is reset on every read, so the result always comes from the shapes and
                // never from the last value set.
                selectedIndexBorderType = 0;

                if (PrepareEditorVM.Instance.SelectShapeVMs.Count > 0)
                {
                    // Only the first selected shape is inspected. Its LineDashArray is compared as
                    // a string with each entry, and the first equal one wins; for example, "12,4"
                    // gives index 5. No match, or no selection, leaves 0.
                    var borderDashArray = (PrepareEditorVM.Instance.SelectShapeVMs.First().Shape.extensionStyle as GridTableExtStyle).LineDashArray;
                    for (int i = 0; i < BorderTypes.Count; i++)
                    {
                        if (BorderTypes[i].BorderDashArray == borderDashArray)
                        {
                            selectedIndexBorderType = i;
                            break;
                        }
                    }
                }

                return selectedIndexBorderType;
            }
            set
            {
                selectedIndexBorderType = value;
                // The index is used directly, so it must lie in 0..8, one less than the nine
                // BorderTypes.
                var borderType = BorderTypes[selectedIndexBorderType];                
                foreach (var shapeVM in PrepareEditorVM.Instance.SelectShapeVMs)
                {
                    (shapeVM.Shape.extensionStyle as GridTableExtStyle).LineDashArray = borderType.BorderDashArray;
                }
                // Index 0 forces width 0. Any other style lifts a width of 0 to 1 and leaves
                // non-zero widths alone. These assignments run the BorderThickness setter, which
                // records its own ActionManager action.
                if (selectedIndexBorderType == 0)
                {
                    BorderThickness = 0;
                }
                else
                {
                    if (BorderThickness == 0)
                    {
                        BorderThickness = 1;
                    }
                }
                RaisePropertyChanged("SelectedIndexBorderType");
            }
        }

        /// <summary>
        /// 边框粗细
        /// </summary>
        public int BorderThickness
        {
            get
            {
                // Starts at 1, takes the first shape's LineWidth, and drops back to 1 at the first
                // shape that differs. For example, widths 3,3 give 3, widths 3,5 give 1, and an
                // empty selection gives 1.
                int width = 1;
                for (int i = 0; i < PrepareEditorVM.Instance.SelectShapeVMs.Count; i++)
                {
                    var shapeVM = PrepareEditorVM.Instance.SelectShapeVMs[i];
                    if (i == 0)
                    {
                        width = (shapeVM.Shape.extensionStyle as GridTableExtStyle).LineWidth;
                    }
                    if (width != (shapeVM.Shape.extensionStyle as GridTableExtStyle).LineWidth)
                    {
                        width = 1;
                        break;
                    }
                }                
                return width;
            }
            set
            {
                // Writes the same width to every selected shape; this action passes the
                // "GridTableLineWidth" key, where the other setters pass null.
                ActionManager.AddShapeExtensionAttributeAction(() =>
                {
                    foreach (var shapeVM in PrepareEditorVM.Instance.SelectShapeVMs)
                    {
                        (shapeVM.Shape.extensionStyle as GridTableExtStyle).LineWidth = value;
                    }
                },"GridTableLineWidth");
                RaisePropertyChanged("BorderThickness");
            }
        }

        /// <summary>
        /// 边框颜色
        /// </summary>
        public string BorderColor
        {
            get
            {
                // Works like BorderThickness: it returns the first shape's LineColor when all
                // selected shapes agree, and this fallback string when they differ or nothing is
                // selected.
                string color = "#00000000";
                for (int i = 0; i < PrepareEditorVM.Instance.SelectShapeVMs.Count; i++)
                {
                    var shapeVM = PrepareEditorVM.Instance.SelectShapeVMs[i];
                    if (i == 0)
                    {
                        color = (shapeVM.Shape.extensionStyle as GridTableExtStyle).LineColor;
                    }
                    if (color != (shapeVM.Shape.extensionStyle as GridTableExtStyle).LineColor)
                    {
                        color = "#00000000";
                        break;
                    }
                }
                return color;
            }
            set
            {
                ActionManager.AddShapeExtensionAttributeAction(() =>
                {
                    foreach (var shapeVM in PrepareEditorVM.Instance.SelectShapeVMs)
                    {
                        (shapeVM.Shape.extensionStyle as GridTableExtStyle).LineColor = value;
                    }
                }, null);
                RaisePropertyChanged("BorderColor");
            }
        }

        private RelayCommand borderColorClick;
        /// <summary>
        /// 边框颜色点击事件
        /// </summary>
        public RelayCommand BorderColorClick
        {
            get
            {
                if (borderColorClick == null)
                {
                    borderColorClick = new RelayCommand(BorderColorClickEvent);
                }
                return borderColorClick;
            }
        }
        /// <summary>
        /// 边框颜色点击事件
        /// </summary>
        public void BorderColorClickEvent()
        {
            // The picked colour arrives through the callback and goes through the BorderColor
            // setter, so it is recorded like a direct edit; false is passed here, whereas the cell
            // background picker passes true.
            ColorPickerControlVM.Instance.Show((color) =>
            {
                BorderColor = color;
            }, false);

        }

        private RelayCommand numberUpClick;
        /// <summary>
        /// 箭头按钮粗细增加
        /// </summary>
        public RelayCommand NumberUpClick
        {
            get
            {
                return numberUpClick ?? (numberUpClick = new RelayCommand(NumberUpClickEvent));
            }
        }
        /// <summary>
        /// 箭头按钮粗细增加
        /// </summary>
        public void NumberUpClickEvent()
        {

            // BorderThickness is read back from the shapes, so a mixed selection counts as 1 and
            // becomes 2 on every shape. At 10 or above the setter still runs with 10, so a click
            // at the cap still writes and records a width.
            if (BorderThickness >= 10)
            {
                BorderThickness = 10;
            }
            else
            {
                BorderThickness += 1;
            }
        }

        private RelayCommand numberDownClick;
        /// <summary>
        /// 箭头按钮粗细减少
        /// </summary>
        public RelayCommand NumberDownClick
        {
            get
            {
                return numberDownClick ?? (numberDownClick = new RelayCommand(NumberDownClickEvent));
            }
        }

        public void NumberDownClickEvent()
        {
            // The lower bound is 0: at 0 or below the width is written as 0 again, and otherwise
            // it drops by one, for example from 3 to 2.
            if (BorderThickness <= 0)
            {
                BorderThickness = 0;
            }
            else
            {
                BorderThickness -= 1;
            }
        }

        /// <summary>
        /// Unlike the border properties, the getter returns this stored value instead of reading
        /// the shapes, and RaiseProperty does not refresh it, so it shows the last colour chosen
        /// here.
        /// </summary>
        private string itemBackgroundColor = "#00ffffff";
        /// <summary>
        /// 单元格背景色
        /// </summary>
        public string ItemBackgroundColor
        {
            get
            {
                return itemBackgroundColor;
            }
            set
            {
                // The field is assigned before the action is built because the lambda reads the
                // field; each selected grid table then gets ChangeItemBackgroud with that colour.
                itemBackgroundColor = value;
                ActionManager.AddShapeExtensionAttributeAction(() =>
                {
                    foreach (var shapeVM in PrepareEditorVM.Instance.SelectShapeVMs)
                    {
                        var tempShapeVM = shapeVM as GridTableShapeVM;
                        if (tempShapeVM != null)
                        {
                            tempShapeVM.ChangeItemBackgroud(itemBackgroundColor);
                        }
                    }
                }, null);    
                RaisePropertyChanged("ItemBackgroundColor");
            }
        }

        private RelayCommand itemBackgroundColorClick;
        /// <summary>
        /// 单元格背景色点击事件
        /// </summary>
        public RelayCommand ItemBackgroundColorClick
        {
            get
            {
                if (itemBackgroundColorClick == null)
                {
                    itemBackgroundColorClick = new RelayCommand(ItemBackgroundColorClickEvent);
                }
                return itemBackgroundColorClick;
            }
        }
        /// <summary>
        /// 单元格背景色点击事件
        /// </summary>
        public void ItemBackgroundColorClickEvent()
        {

            ColorPickerControlVM.Instance.Show((color) =>
            {
                ItemBackgroundColor = color;
                }, true);//传true则弹出框是with alpha格式,传false则是without alpha

        }
        /// <summary>
        /// 属性联动
        /// </summary>
        public override void RaiseProperty()
        {
            // Only the selection-derived values are raised here; ItemBackgroundColor and
            // BorderTypes are not included.
            base.RaiseProperty();
            RaisePropertyChanged("IfMergeCanUse");
            RaisePropertyChanged("IfUnMergeCanUse");
            RaisePropertyChanged("BorderThickness");
            RaisePropertyChanged("BorderColor");
            RaisePropertyChanged("SelectedIndexBorderType");
        }
    }
}
