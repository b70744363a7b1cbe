/*
 * Handles a grid table shape's interaction: it filters broadcast messages by shape id, tracks a
 * cell selection, and edits rows, columns, merges and cell text through the GridTableExtStyle held
 * in the shape's extension style. Clicks and keys lead into SingleSelect, ToggleSelect or
 * MutiSelect. These fill currentSelectList and set each TableItem's SelectState, and each calls
 * UpdateMergeState to recompute the ifCanMerge and ifCanUnMerge flags that the context menu reads.
 * Structural edits first call ClearUnusedSelectItem to drop entries no longer in the table, and
 * the context menu wraps them in ActionManager actions. Copied cells live in a static list shared
 * by all instances.
 */
using fastJSON;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace DalviTra
{
    public class GridTableShapeVM : ShapeBaseVM
    {
        static GridTableShapeVM()
        {

        }
        /// <summary>
        /// Static, so Paste in any table reads what Copy or Cut stored last in any table. It holds
        /// deep copies, so later edits to the source cells do not change it.
        /// </summary>
        public static List<TableItem> copyItemList;


        public GridTableShapeVM()
        {
            Register(new List<ushort>() { 
                MessageID.TableColumDragChange,
                MessageID.TableRowDragChange,
                MessageID.TableMutiSelect,
                MessageID.TableSingleSelect,
                MessageID.KeyDown,
            });
        }

       



 
        /// <summary>
        /// Returns before the base handler when IfCanUse is false. The drag and select branches act
        /// only when the id in the message data equals this shape's id; the key branch checks
        /// IfSelect instead. Setting msg.active to false records that the table consumed a key.
        /// </summary>
        public override void ProcessEvent(MsgBase msg)
        {
            if (!IfCanUse)
            {
                return;
            }
            base.ProcessEvent(msg);
            // Drag data is a double array of shape id, line index, size before the drag and the
            // drag delta, passed on in that order.
            if (msg.msgId == MessageID.TableColumDragChange)   //上边框
            {
                double[] changeData = msg.data as double[];
                if (Shape.id == changeData[0])
                {
                    ColumeLineDragChange((int)changeData[1], changeData[2], changeData[3]);    
                }
            }
            else if (msg.msgId == MessageID.TableRowDragChange)  //左边框
            {
                double[] changeData = msg.data as double[];
                if (Shape.id == changeData[0])
                {
                    RowLineDragChange((int)changeData[1], changeData[2], changeData[3]);   
                }
            }
            else if (msg.msgId == MessageID.TableMutiSelect)
            {
                // Selection data is an object array of shape id followed by one or two TableItem
                // values.
                object[] shapeData = msg.data as object[];
                if (Shape.id == (int)shapeData[0])
                {
                    TableItem startItem = shapeData[1] as TableItem;
                    TableItem endItem = shapeData[2] as TableItem;
                    MutiSelect(startItem, endItem);

                }
            }
            else if (msg.msgId == MessageID.TableSingleSelect)
            {
                object[] shapeData = msg.data as object[];
                if (Shape.id == (int)shapeData[0])
                {
                    TableItem currentItem = shapeData[1] as TableItem;
                    SingleSelect(currentItem);

                }
            }

            else if (msg.msgId == MessageID.KeyDown)
            {
                // Keys act only on the prepare page, only when cells are selected and only when
                // the shape itself is selected.
                if (MainWindowVM.Instance.CurrentPage != PageType.PreparePage)
                {
                    return;
                }
                if (currentSelectList.Count <= 0)
                {
                    return;
                }
                if (IfSelect == false)
                {
                    return;
                }
                KeyEventArgs keyArgs = msg.data as KeyEventArgs;
                ModifierKeys modifiers = keyArgs.KeyboardDevice.Modifiers;
                Key key = keyArgs.Key;
                //只选中一个单元格、正在里面输入文字时，按键（Tab 外）编辑文字；选中多个单元格时按键作用于整个选区
                if (currentSelectList.Count == 1 && Keyboard.FocusedElement is DalviTraRichTextBox && key != Key.Tab)
                {
                    return;
                }
                // Only unmodified keys and Ctrl combinations are handled; with Shift, Alt or
                // several modifiers the key is ignored here and msg.active is left unchanged.
                if ( modifiers== ModifierKeys.None)
                {
                    if (key == Key.Return)  //回车,进入编辑状态
                    {
                        TableItemEnterEditor();
                        msg.active = false;
                    }
                    else if (key == Key.Delete)  //删除,清空内容
                    {
                        DeleteItemText();
                        msg.active = false;
                    }
                    else if (key == Key.Tab)
                    {
                        TableItemArrowTab();
                        msg.active = false;
                    }
                    else if (key == Key.Left)
                    {
                        TableItemArrowLeft();
                        msg.active = false;
                    }
                    else if (key == Key.Right)
                    {
                        TableItemArrowRight();
                        msg.active = false;

                    }
                    else if (key == Key.Up)
                    {
                        TableItemArrowUp();
                        msg.active = false;
                    }
                    else if (key == Key.Down)
                    {
                        TableItemArrowDown();
                        msg.active = false;
                    }
                }
                else if (modifiers == ModifierKeys.Control)
                {
                    if (key == Key.C)
                    {
                        TableItemCopy();
                        msg.active = false;
                    }
                    else if (key == Key.X)
                    {
                        TableItemCut();
                        msg.active = false;

                    }
                    else if (key == Key.V)
                    {
                        TableItemPaste();
                        msg.active = false;
                    }
                }
                //表格处理了的按键不再交给单元格的文本框（否则 Ctrl+V 还会把剪贴板粘进焦点所在的单元格）
                if (!msg.active)
                {
                    keyArgs.Handled = true;
                }
            }
        }
        /// <summary>
        /// Runs inside an ActionManager action named GridTableColumeMove. The column is kept at
        /// least 15 wide: with old 40 and change -30 the new width 10 is raised to 15, so the
        /// change becomes -25, the shape width shrinks by 25 and this column's Star is scaled by 15
        /// / 40 = 0.375. The other columns keep their Star values.
        /// </summary>
        public void ColumeLineDragChange(int index,double old,double change)
        {
            ActionManager.AddShapeTotalAttributeActionWithShape(Shape, () =>
            {
                int currentIndex = index;
                double oldWidth = old;
                double changeWidth = change;
                double newWidth = oldWidth + changeWidth;
                if (newWidth < 15)
                {
                    newWidth = 15;
                    changeWidth = newWidth - oldWidth;
                }
                Shape.shapeStyle.Width += changeWidth;
                extStyle.Columes[currentIndex].Star *= newWidth / oldWidth;
            },"GridTableColumeMove");
        }
        /// <summary>
        /// Same as the column drag but for rows, with a floor of 25: old 30 and change -20 gives
        /// 10, raised to 25, so the shape height shrinks by 5 and the row's Star is multiplied by
        /// 25 / 30.
        /// </summary>
        public void RowLineDragChange(int index,double old,double change)
        {
            ActionManager.AddShapeTotalAttributeActionWithShape(Shape, () =>
            {
                int currentIndex = index;
                double oldHeight = old;
                double changeHeight = change;
                double newHeight = oldHeight + changeHeight;
                if (newHeight < 25)
                {
                    newHeight = 25;
                    changeHeight = newHeight - oldHeight;
                }
                Shape.shapeStyle.Height += changeHeight;
                extStyle.Rows[currentIndex].Star *= newHeight / oldHeight;
            },"GridTableRowMove");

        }

        /// <summary>
        /// Casts on every read, so it yields null when the extension style is not a
        /// GridTableExtStyle, and a replaced extension style is picked up at once.
        /// </summary>
        public GridTableExtStyle extStyle
        {
            get
            {
                return Shape.extensionStyle as GridTableExtStyle;
            }
        }
        #region 交互
        private bool ifOperated = false;
        /// <summary>
        /// Set true by any cell click and false when the shape is unselected or unused; raises a
        /// change notification on every set, even when the value is unchanged.
        /// </summary>
        public bool IfOperated {
            get { return ifOperated; }
            set
            {
                ifOperated = value;
                this.RaisePropertyChanged("IfOperated");
            }
        }

        private RelayCommand<TableItem> selectItem;
        /// <summary>
        /// Created on first read and reused, so bindings get the same command instance each time.
        /// </summary>
        public RelayCommand<TableItem> SelectItem
        {
            get
            {
                if (selectItem == null)
                {
                    selectItem = new RelayCommand<TableItem>(SelectItemExcute);
                }
                return selectItem;
            }
        }
        /// <summary>
        /// With Shift, the range runs from the first entry of currentSelectList to the clicked
        /// cell, or covers the clicked cell alone when nothing is selected. Ctrl toggles the cell;
        /// otherwise the click replaces the selection. Shift is tested first, so Shift+Ctrl acts as
        /// Shift.
        /// </summary>
        void SelectItemExcute(TableItem itemModel)
        {
            IfOperated = true;
            if(Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)){  //多选
                if (currentSelectList.Count > 0)
                {
                    MutiSelect(currentSelectList[0], itemModel);
                }
                else
                {
                    MutiSelect(itemModel, itemModel);
                }
            }else if (Keyboard.IsKeyDown(Key.LeftCtrl)||Keyboard.IsKeyDown(Key.RightCtrl)){//ctrl
                ToggleSelect(itemModel);
            }
            else
            {
                SingleSelect(itemModel);
            }



        }
        /// <summary>
        /// Leaves exactly this cell selected with SelectState 1, which ToggleSelect treats as a
        /// single selection. After the delay given to TimerHelper.Deley it sends TableCaremaTo with
        /// the cell's TextRange; the callback captures itemModel, so it names this cell even if the
        /// selection changed in between.
        /// </summary>
        public void SingleSelect(TableItem itemModel)
        {
            ClearSelect();
            itemModel.SelectState = 1;
            currentSelectList.Add(itemModel);
            UpdateMergeState();

            TimerHelper.Deley(100,()=>{
                Send(MessageID.TableCaremaTo, Shape.id, null, itemModel.TextRange);
            });
        }
        /// <summary>
        /// Selects the first item whose row and column spans cover the given cell and does nothing
        /// when no item covers it. For example an item at row 1, column 0 with RowSpan 2 covers (2,
        /// 0), so a move into row 2 selects that merged cell.
        /// </summary>
        public void SingleSelect(int row,int colume)
        {
            foreach(var item in extStyle.Items)
            {
                if (item.RowIndex <=row && item.RowIndex + item.RowSpan > row
                   && item.ColumeIndex <= colume && item.ColumeIndex + item.ColumeSpan > colume)
                {
                    SingleSelect(item);
                    break;
                }
            }
        }
        /// <summary>
        /// Any single selection (state 1) first becomes a multi selection (state 2), so the earlier
        /// clicked cell stays in the set. A cell already in state 2 is then removed: Ctrl-clicking
        /// the only, singly selected cell first makes it 2 and then deselects it, leaving nothing
        /// selected.
        /// </summary>
        public void ToggleSelect(TableItem itemModel)
        {
            ClearUnusedSelectItem();
            foreach(var item in currentSelectList)
            {
                if(item.SelectState == 1)
                {
                    item.SelectState = 2;
                }
            }
            if (itemModel.SelectState != 2)
            {
                itemModel.SelectState = 2;
                currentSelectList.Add(itemModel);
            }
            else
            {
                itemModel.SelectState = 0;
                currentSelectList.Remove(itemModel);
            }
            UpdateMergeState();
        }
        /// <summary>
        /// Selects every item that overlaps the row and column range spanned by the two end items,
        /// given in either order; an item is skipped only when it lies wholly above, below, left of
        /// or right of both ends. Example with 1x1 cells: start (1, 1) and end (3, 2) select rows 1
        /// to 3 and columns 1 to 2; an item at (0, 1) fails the first test and one at (2, 3) fails
        /// the last. Items are added in extStyle.Items order.
        /// </summary>
        public void MutiSelect(TableItem startItem,TableItem endItem)
        {
            ClearSelect();
            foreach(var item in extStyle.Items)
            {
                //行
                if (item.RowIndex + item.RowSpan - 1 < startItem.RowIndex 
                    && item.RowIndex + item.RowSpan - 1 < endItem.RowIndex)
                {
                    item.SelectState = 0;
                }
                else if (item.RowIndex > startItem.RowIndex+startItem.RowSpan-1 &&
                    item.RowIndex > endItem.RowIndex +endItem.RowSpan-1)
                {
                    item.SelectState = 0;
                }
                else if(item.ColumeIndex + item.ColumeSpan-1 < startItem.ColumeIndex 
                    && item.ColumeIndex + item.ColumeSpan-1 < endItem.ColumeIndex)
                {
                    item.SelectState = 0;
                }else if (item.ColumeIndex > startItem.ColumeIndex+startItem.ColumeSpan-1 &&
                    item.ColumeIndex > endItem.ColumeIndex + endItem.ColumeSpan-1)
                {
                    item.SelectState = 0;
                }
                else
                {
                    item.SelectState = 2;
                    currentSelectList.Add(item);
                }
            }
            
            UpdateMergeState();
        }

        
        /// <summary>
        /// Recomputed by UpdateMergeState and reset on unselect. The context menu offers merge or
        /// unmerge from these flags, and MergeItems and UnMergeItems do nothing while the matching
        /// flag is false.
        /// </summary>
        public bool ifCanMerge =false;
        public bool ifCanUnMerge = false;
        private RelayCommand<TableItem> rightMenuClick;
        public RelayCommand<TableItem> RightMenuClick
        {
            get
            {
                if (rightMenuClick == null)
                {
                    rightMenuClick = new RelayCommand<TableItem>(RightMenuClickEvent);
                }
                return rightMenuClick;
            }
        }
        /// <summary>
        /// A right click on an already selected cell keeps the current selection, so the menu acts
        /// on all selected cells.
        /// </summary>
        void RightMenuClickEvent(TableItem itemModel)
        {
            //右键没选中的单元格时先选中它
            if(itemModel.SelectState == 0)
            {
                SingleSelect(itemModel);
            }
            ShowRightMenu(itemModel);
            
        }

        /// <summary>
        /// Menu positions map to actions by index: 0 to 2 are clipboard actions, 3 to 6 inserts, 7
        /// and 8 deletes, and 9 exists only when a merge or unmerge entry was added. Row inserts
        /// and deletes change Shape.shapeStyle.Height and go through
        /// AddShapeTotalAttributeActionWithShape; column edits and merges change only the extension
        /// style and use AddShapeExtensionAttributeActionWithShape. Copy, cut and paste are not
        /// wrapped in an action.
        /// </summary>
        public void ShowRightMenu(TableItem itemModel)
        {
            if (MainWindowVM.Instance.CurrentPage != PageType.PreparePage)
            {
                return;
            }
            List<ListAlertItem> items = new List<ListAlertItem>()
            {
                ListAlertItem.Common("复制             ").SetHotKey("Ctrl+C"),
                ListAlertItem.Common("剪切             ").SetHotKey("Ctrl+X"),
                ListAlertItem.Common("粘贴             ").SetHotKey("Ctrl+V").SetSeperate(true),
                ListAlertItem.Common("在上方插入行"),
                ListAlertItem.Common("在下方插入行"),
                ListAlertItem.Common("在左侧插入列"),
                ListAlertItem.Common("在右侧插入列"),
                ListAlertItem.Common("删除行"),
                ListAlertItem.Common("删除列"),
            };
            if(ifCanMerge)
            {
                items.Add(ListAlertItem.Common("合并单元格"));
            }else if (ifCanUnMerge)
            {
                items.Add(ListAlertItem.Common("取消合并单元格"));
            }
            RightMenuManager.Show(items,index=>{
                if(index == 0)
                {
                    TableItemCopy();
                }else if(index == 1)
                {
                    TableItemCut();
                }else if (index ==2)
                {
                    TableItemPaste();
                }else if (index ==3)
                {
                    ActionManager.AddShapeTotalAttributeActionWithShape(Shape, () =>
                    {
                        InsertRow();
                    });

                }else if(index == 4)
                {
                    ActionManager.AddShapeTotalAttributeActionWithShape(Shape, () =>
                    {
                        InsertRow(false);
                    });
                }else if (index ==5)
                {
                    ActionManager.AddShapeExtensionAttributeActionWithShape(Shape, () =>
                    {
                        InsertColume();
                    });
                }else if ( index == 6)
                {
                    ActionManager.AddShapeExtensionAttributeActionWithShape(Shape, () =>
                    {
                        InsertColume(false);
                    });
                }else if ( index == 7)
                {
                    ActionManager.AddShapeTotalAttributeActionWithShape(Shape, () =>
                    {
                        DeleteRow();
                    });
                }else if ( index == 8)
                {
                    ActionManager.AddShapeExtensionAttributeActionWithShape(Shape, () =>
                    {
                        DeleteColume();
                    });
                }else if (index == 9)
                {
                    // The flags are read when the entry is chosen, not when the menu was built.
                    if (ifCanMerge == true)
                    {
                        ActionManager.AddShapeExtensionAttributeActionWithShape(Shape, () =>
                        {
                            MergeItems();
                        });

                    }else if (ifCanUnMerge == true)
                    {
                        ActionManager.AddShapeExtensionAttributeActionWithShape(Shape, () =>
                        {
                            UnMergeItems();
                        });

                    }
                }



            });
        }
        /// <summary>
        /// Stale entries are dropped first, so removed or deselected cells are not copied.
        /// </summary>
        public void TableItemCopy()
        {
            ClearUnusedSelectItem();
            copyItemList = JSON.DeepCopy(currentSelectList);
        }
        /// <summary>
        /// Copies before clearing each cell's RTF; the reverse order would copy empty cells.
        /// </summary>
        public void TableItemCut()
        {
            ClearUnusedSelectItem();
            copyItemList = JSON.DeepCopy(currentSelectList);
            foreach (var item in currentSelectList)
            {
                item.TextRange.Rtf ="";
            }
        }
        /// <summary>
        /// Aligns the copied block to the selection by relative offsets. Each list gets an anchor:
        /// its first entry, replaced by any later entry that is at or left of it and at or above
        /// it. Each table item whose offset from the selection anchor equals a copied item's offset
        /// from the copy anchor receives that item's RTF. Example: copied (2, 3) and (2, 4) with
        /// selection anchor (5, 0) fill (5, 0) and (5, 1), whether or not (5, 1) is selected.
        /// Copied cells whose offset falls outside the table are not pasted.
        /// </summary>
        public void TableItemPaste()
        {
            if (copyItemList != null && copyItemList.Count > 0 && currentSelectList.Count > 0)
            {
                ClearUnusedSelectItem();
                TableItem currentTopItem = currentSelectList[0];
                for (int i = 1; i < currentSelectList.Count; i++)
                {
                    if (currentSelectList[i].ColumeIndex <= currentTopItem.ColumeIndex
                        && currentSelectList[i].RowIndex <= currentTopItem.RowIndex)
                    {
                        currentTopItem = currentSelectList[i];
                    }
                }
                TableItem copyTopItem = copyItemList[0];
                for (int i = 1; i < copyItemList.Count; i++)
                {
                    if (copyItemList[i].ColumeIndex <= copyTopItem.ColumeIndex
                        && copyItemList[i].RowIndex <= copyTopItem.RowIndex)
                    {
                        copyTopItem = copyItemList[i];
                    }
                }
                foreach (var item in extStyle.Items)
                {
                    foreach (var copiedItem in copyItemList)
                    {
                        if (item.RowIndex - currentTopItem.RowIndex == copiedItem.RowIndex - copyTopItem.RowIndex
                            && item.ColumeIndex - currentTopItem.ColumeIndex == copiedItem.ColumeIndex - copyTopItem.ColumeIndex)
                        {
                            item.TextRange.Rtf = copiedItem.TextRange.Rtf;
                            break;
                        }
                    }
                }

            }

        }
        /// <summary>
        /// Moves from the first entry of currentSelectList, not from the whole selection, to the
        /// cell just past its column span on its top row. Example: an item at column 1 with
        /// ColumeSpan 2 moves to column 3, only if the table has more than 3 columns; at the right
        /// edge nothing happens.
        /// </summary>
        public void TableItemArrowRight()
        {
            if (currentSelectList.Count > 0)
            {
                TableItem currentTopItem = currentSelectList[0];
                if (currentTopItem.ColumeIndex + currentTopItem.ColumeSpan < extStyle.Columes.Count)
                {
                    SingleSelect(currentTopItem.RowIndex,currentTopItem.ColumeIndex+currentTopItem.ColumeSpan);
                }
            }
        }
        /// <summary>
        /// Targets the column before the item's start on its top row; the cell lookup then selects
        /// whatever item covers that cell, which may be a merged one starting further left.
        /// </summary>
        public void TableItemArrowLeft()
        {
            if (currentSelectList.Count > 0)
            {
                TableItem currentTopItem = currentSelectList[0];
                if (currentTopItem.ColumeIndex > 0)
                {
                    SingleSelect(currentTopItem.RowIndex, currentTopItem.ColumeIndex-1);
                }
            }
        }
        /// <summary>
        /// Targets the row above the item's top row at its start column; nothing happens in row 0.
        /// </summary>
        public void TableItemArrowUp()
        {
            if (currentSelectList.Count > 0)
            {
                TableItem currentTopItem = currentSelectList[0];
                if (currentTopItem.RowIndex > 0)
                {
                    SingleSelect(currentTopItem.RowIndex-1, currentTopItem.ColumeIndex);
                }
            }
        }
        /// <summary>
        /// Moves right like the right arrow; at the right edge it wraps to column 0 of the first
        /// row below the item's span, and at the right edge of the last row it does nothing.
        /// </summary>
        public void TableItemArrowTab()
        {
            if (currentSelectList.Count > 0)
            {
                TableItem currentTopItem = currentSelectList[0];
                if (currentTopItem.ColumeIndex + currentTopItem.ColumeSpan < extStyle.Columes.Count)
                {
                    SingleSelect(currentTopItem.RowIndex, currentTopItem.ColumeIndex + currentTopItem.ColumeSpan);
                }else if (currentTopItem.RowIndex + currentTopItem.RowSpan < extStyle.Rows.Count)
                {
                    SingleSelect(currentTopItem.RowIndex + currentTopItem.RowSpan, 0);

                }
            }
        }
        /// <summary>
        /// Uses the row after the item's span, so a cell at row 2 with RowSpan 2 moves to row 4.
        /// </summary>
        public void TableItemArrowDown()
        {
            if (currentSelectList.Count > 0)
            {
                TableItem currentTopItem = currentSelectList[0];
                if (currentTopItem.RowIndex + currentTopItem.RowSpan < extStyle.Rows.Count)
                {
                    SingleSelect(currentTopItem.RowIndex + currentTopItem.RowSpan, currentTopItem.ColumeIndex);
                }
            }
        }
        /// <summary>
        /// Reselects the first selected cell alone, which collapses a multi selection and sends
        /// TableCaremaTo again for that cell.
        /// </summary>
        public void TableItemEnterEditor()
        {
            if (currentSelectList.Count > 0)
            {
                TableItem currentTopItem = currentSelectList[0];
                SingleSelect(currentTopItem);
            }
        }
         #endregion


        #region 增加、删除行列

        /// <summary>
        /// Inserts above the first row touched by the selection or below the last, or at the top or
        /// bottom of the table when nothing is selected. The height is multiplied by (totalStar +
        /// 1) / totalStar: with three rows of Star 1 and height 90 it becomes 120.
        /// </summary>
        public void InsertRow(bool ifTop=true)
        {
            ClearUnusedSelectItem();
            double totalStar = 0;
            for (int i = 0; i < extStyle.Rows.Count; i++)
            {
                totalStar += extStyle.Rows[i].Star;
            }
            double newRowStar = 1;
            if (currentSelectList.Count == 0)
            {            
                        if (ifTop == true)
                        {
                            extStyle.InsertNewRow(0);
                        }
                        else
                        {
                            extStyle.InsertNewRow(extStyle.Rows.Count);
                        }
            }
                else
                    {
                        int lastIndex =-1;
                        // -1 and 10000 are start values that any real index replaces; the
                        // resulting range covers every row any selected item spans.
                        int firstIndex= 10000;
                        foreach(var item in currentSelectList)
                        {
                            if(lastIndex<item.RowIndex + item.RowSpan - 1)
                            {
                                lastIndex = item.RowIndex + item.RowSpan - 1;
                            }
                            if(firstIndex > item.RowIndex)
                            {
                                firstIndex = item.RowIndex;
                            }
                        }        
                        if (ifTop == true)
                        {
                            extStyle.InsertNewRow(firstIndex);
                        }
                        else
                        {
                            extStyle.InsertNewRow(lastIndex + 1);
                        }
                    }
            Shape.shapeStyle.Height *= (totalStar + newRowStar) / totalStar;
            
        }

        /// <summary>
        /// Chooses the insert index the same way as InsertRow but over columns; the shape width is
        /// left unchanged.
        /// </summary>
        public void InsertColume(bool ifLeft =true)
        {
            ClearUnusedSelectItem();
            if (currentSelectList.Count == 0)
            {        
                if (ifLeft)
                {
                    extStyle.InsertNewColume(0);
                }
                else
                {
                    extStyle.InsertNewColume(extStyle.Columes.Count);
                }
            }
            else
            {
                int lastIndex = -1;
                int firstIndex = 10000;
                foreach (var item in currentSelectList)
                {
                    if (lastIndex < item.ColumeIndex + item.ColumeSpan - 1)
                    {
                        lastIndex = item.ColumeIndex + item.ColumeSpan - 1;
                    }
                    if (firstIndex > item.ColumeIndex)
                    {
                        firstIndex = item.ColumeIndex;
                    }
                }   
           
           
               if(ifLeft)
               {
                   extStyle.InsertNewColume(firstIndex);
               }
               else
               {
                   extStyle.InsertNewColume(lastIndex + 1);
               }
            }
        
        }

        /// <summary>
        /// Deletes every row from the first to the last row spanned by the selection, including
        /// rows covered only by a span. The height is scaled by the Star share that remains,
        /// computed before the rows go because their Star values are read from them: Stars 1, 2, 1
        /// with row 1 deleted give height * 2 / 4. Nothing happens with an empty selection.
        /// </summary>
        public void DeleteRow()
        {
            ClearUnusedSelectItem();
            if (currentSelectList.Count > 0)
            {
                int lastIndex = -1;
                int firstIndex = 10000;
                foreach (var item in currentSelectList)
                {
                    if (lastIndex < item.RowIndex + item.RowSpan - 1)
                    {
                        lastIndex = item.RowIndex + item.RowSpan - 1;
                    }
                    if (firstIndex > item.RowIndex)
                    {
                        firstIndex = item.RowIndex;
                    }
                }
                if (firstIndex == 0 && lastIndex == extStyle.Rows.Count - 1)  //表格不可以为空，不删除任何东西
                {
                    return;
                }
                double deletedStar = 0;
                double totalStar = 0;
                for (int i = 0; i < extStyle.Rows.Count; i++)
                {
                    totalStar += extStyle.Rows[i].Star;
                    if (i >= firstIndex && i <= lastIndex)
                    {
                        deletedStar += extStyle.Rows[i].Star;
                    }
                }
                Shape.shapeStyle.Height *= (totalStar - deletedStar) / totalStar;
                // Deletes from the highest index down, so a removal cannot shift a row that is
                // still to be deleted.
                for (int i = lastIndex; i >= firstIndex; i--)
                {
                    extStyle.DeleteRow(i);
                }
                ClearSelect();
                UpdateMergeState();

            }


        }
        /// <summary>
        /// Works like DeleteRow over columns; the shape width is not changed.
        /// </summary>
        public void DeleteColume()
        {
            ClearUnusedSelectItem();
            if (currentSelectList.Count > 0)
            {
                int lastIndex = -1;
                int firstIndex = 10000;
                foreach (var item in currentSelectList)
                {
                    if (lastIndex < item.ColumeIndex + item.ColumeSpan - 1)
                    {
                        lastIndex = item.ColumeIndex + item.ColumeSpan - 1;
                    }
                    if (firstIndex > item.ColumeIndex)
                    {
                        firstIndex = item.ColumeIndex;
                    }
                }
                if (firstIndex == 0 && lastIndex == extStyle.Columes.Count - 1)  //表格不可以为空，不删除任何东西
                {
                    return;
                }
                for (int i = lastIndex; i >= firstIndex; i--)
                {
                    extStyle.DeleteColume(i);
                }
                ClearSelect();
                UpdateMergeState();

            }
        }

        #endregion
        #region 单元格属性变换

        /// <summary>
        /// Applies the colour string to each selected cell after stale entries are dropped; an
        /// empty selection changes nothing.
        /// </summary>
        public void ChangeItemBackgroud(string color)
        {
            ClearUnusedSelectItem();
            foreach (var item in currentSelectList)
            {
                item.CustomBackground = color;
            }
        }
        /// <summary>
        /// Clears the RTF of every selected cell; the cells themselves and their spans stay.
        /// </summary>
        public void DeleteItemText()
        {
            ClearUnusedSelectItem();
            foreach (var item in currentSelectList)
            {
                item.TextRange.Rtf=""; 
            }
        }

        #endregion
        #region 单元格合并、拆分
        /// <summary>
        /// Removes all selected items from the table, joins their non-empty plain texts with a
        /// newline in selection order, and re-adds the top-left item spanning the whole range.
        /// Example: three cells with texts A, empty and B become one cell with text A, newline, B.
        /// The order is extStyle.Items order after a range select and click order after Ctrl
        /// clicks.
        /// </summary>
        public void MergeItems()
        {
            ClearUnusedSelectItem();
            if (ifCanMerge)
            {
                int lastColume = -1;
                int firstColume = 10000;
                int lastRow = -1;
                int firstRow = 10000;
                //各单元格的文字各成一段接起来，合并后的单元格按自己的样式生成一份RTF
                string textContent = "";
                TableItem topLeftItem= null;
                for (int i = 0; i < currentSelectList.Count; i++)
                {
                    TableItem tableItem = currentSelectList[i];
                    extStyle.Items.Remove(tableItem);
                    string itemText = RtfHelper.RtfToString(tableItem.TextRange.Rtf);
                    if (!string.IsNullOrEmpty(itemText))
                    {
                        if (textContent.Length == 0)
                        {
                            textContent += itemText;
                        }
                        else
                        {
                            textContent += "\n" + itemText;
                        }

                    }
                    // These bounds cover every row and column that any selected item spans,
                    // including merged spans.
                    if (lastColume < tableItem.ColumeIndex + tableItem.ColumeSpan - 1)
                    {
                        lastColume = tableItem.ColumeIndex + tableItem.ColumeSpan - 1;
                    }
                    if (firstColume > tableItem.ColumeIndex)
                    {
                        firstColume = tableItem.ColumeIndex;
                        topLeftItem = tableItem;
                    }
                    if (lastRow < tableItem.RowIndex + tableItem.RowSpan - 1)
                    {
                        lastRow = tableItem.RowIndex + tableItem.RowSpan - 1;
                    }
                    if (firstRow > tableItem.RowIndex)
                    {
                        firstRow = tableItem.RowIndex;
                        topLeftItem = tableItem;
                    }


                }
                //选区左上角的单元格留下（按选中顺序找到的最小行、最小列可能不在同一个单元格）
                topLeftItem = currentSelectList.First(item => item.RowIndex == firstRow && item.ColumeIndex == firstColume);
                // The kept item was removed in the loop above, so it is added back before its
                // spans are widened.
                extStyle.Items.Add(topLeftItem);
                topLeftItem.TextRange.Text = textContent;
                topLeftItem.TextRange.Rtf = RtfHelper.GetRtf(topLeftItem.TextRange);
                topLeftItem.RowSpan = lastRow - firstRow  + 1;
                topLeftItem.ColumeSpan = lastColume - firstColume + 1;
                // Selecting it also recomputes the flags, and with its widened span ifCanUnMerge
                // becomes true.
                SingleSelect(topLeftItem);
            }

        }
        /// <summary>
        /// 只能拆分一次
        /// </summary>
        public void UnMergeItems()
        {
            // Splits the single selected merged item into 1x1 cells: new default items fill each
            // cell it covered except its own origin, which keeps the text. ifCanUnMerge is set
            // only for one selected item with a span above 1, so at least one cell is created, and
            // lastItem, the last one created, is the bottom-right cell. The former area is then
            // range-selected.
            ClearUnusedSelectItem();
            if (ifCanUnMerge)
            {
                TableItem topLeftItem = currentSelectList[0];
                TableItem lastItem = null;
                for (int i = 0; i < topLeftItem.ColumeSpan; i++)
                {
                    for (int j = 0; j < topLeftItem.RowSpan; j++)
                    {
                        if (i == 0 && j == 0)
                        {
                            continue;
                        }
                        // DefaultTableItem takes the column before the row, the reverse of
                        // SingleSelect(row, colume).
                        TableItem item = TableItem.DefaultTableItem(topLeftItem.ColumeIndex+i,topLeftItem.RowIndex+j,extStyle.Type);
                        extStyle.Items.Add(item);
                        lastItem = item;
                    }
                }
                topLeftItem.ColumeSpan = 1;
                topLeftItem.RowSpan = 1;
                MutiSelect(topLeftItem, lastItem);    

            }
        }

        #endregion

        #region 选中状态更新
        /// <summary>
        /// One selected item with a span above 1 enables unmerge. Two or more enable merge only
        /// when no unselected item overlaps their bounding range. Example in a 2x2 grid: selecting
        /// (0, 0) and (1, 1) gives rows 0 to 1 and columns 0 to 1, and the unselected (0, 1)
        /// overlaps, so merge stays off. AttributeListVM is asked to refresh in every case.
        /// </summary>
        public void UpdateMergeState()
        {
            ClearUnusedSelectItem();
            ifCanUnMerge = false;
            ifCanMerge = false;
            if (currentSelectList.Count == 1)
            {
                if (currentSelectList[0].RowSpan > 1 || currentSelectList[0].ColumeSpan > 1)
                {
                    ifCanUnMerge = true;
                }

            }
            else if (currentSelectList.Count > 1)
            {
                ifCanMerge = true;
                int lastColume = -1;
                int firstColume = 10000;
                int lastRow = -1;
                int firstRow = 10000;
                foreach (var item in currentSelectList)
                {
                    if (lastColume < item.ColumeIndex + item.ColumeSpan - 1)
                    {
                        lastColume = item.ColumeIndex + item.ColumeSpan - 1;
                    }
                    if (firstColume > item.ColumeIndex)
                    {
                        firstColume = item.ColumeIndex ;
                    }
                    if (lastRow < item.RowIndex + item.RowSpan - 1)
                    {
                        lastRow = item.RowIndex + item.RowSpan-1;
                    }
                    if (firstRow > item.RowIndex)
                    {
                        firstRow = item.RowIndex ;
                    }

                }
                foreach (var item in extStyle.Items)
                {
                    if (item.SelectState==0 && item.RowIndex <= lastRow && item.RowIndex + item.RowSpan - 1 >= firstRow
                        && item.ColumeIndex <= lastColume && item.ColumeIndex + item.ColumeSpan - 1 >= firstColume)
                    {
                        ifCanMerge = false;
                        break;

                    }

                }

            }
            AttributeListVM.Instance.UpdateShow();

        }


        #endregion


        /// <summary>
        /// Order matters: entry 0 is the anchor for Shift ranges, the arrow keys, Tab, Enter and
        /// unmerge. It may hold stale items until ClearUnusedSelectItem runs.
        /// </summary>
        public List<TableItem> currentSelectList = new List<TableItem>();
        /// <summary>
        /// Resets each listed item's SelectState to 0 before emptying the list; the merge flags are
        /// not updated here.
        /// </summary>
        public void ClearSelect()
        {

            foreach(var item in currentSelectList)
            {
                item.SelectState = 0;
            }
            currentSelectList.Clear();
        }

        /// <summary>
        /// Removes entries no longer in extStyle.Items, such as cells removed by MergeItems, and
        /// entries whose SelectState is 0. Matches are collected first because removing from a List
        /// while a foreach walks it throws.
        /// </summary>
        public void ClearUnusedSelectItem()
        {
            List<TableItem> unusedItems = new List<TableItem>();
            foreach(var item in currentSelectList)
            {
                if(!extStyle.Items.Contains(item))
                {
                    unusedItems.Add(item);
                }else if(item.SelectState == 0)
                {
                    unusedItems.Add(item);
                }
            }
            foreach(var item in unusedItems)
            {
                currentSelectList.Remove(item);
            }
        }

        /// <summary>
        /// Leaving the shape drops the cell selection and both merge flags, so a later menu or key
        /// press starts from nothing.
        /// </summary>
        public override void OnUnSelected()
        {
            base.OnUnSelected();
            ClearSelect();
            IfOperated = false;
            ifCanMerge = false;
            ifCanUnMerge = false;
            
        }
        /// <summary>
        /// Same reset as OnUnSelected, run when the shape stops being used.
        /// </summary>
        public override void OnUnUsed()
        {
            base.OnUnUsed();
            ClearSelect();
            IfOperated = false;
            ifCanMerge = false;
            ifCanUnMerge = false;
        }
    }
}
