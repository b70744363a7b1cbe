/*
 * Lays out a table from the Columes and Rows lists and turns mouse gestures on its cells and edge
 * handles into requests sent through MessengerHelper. Column and row definitions are rebuilt on
 * two background grids, gridBack and gridBack2, with each size bound to the matching item's
 * StarString. Cell text boxes tell apart three gestures: a press then a move of more than 5 px
 * inside an unfocused box, a drag that leaves the pressed box, and a plain click. Right and bottom
 * edge handles capture the mouse and report resize offsets. Every outgoing message carries the
 * (int) items.Tag index, so receivers know which table it came from. IfOperated decides whether
 * these handlers act and mark events handled.
 */
#pragma warning disable 1591

namespace DalviTra
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    
    
    /// <summary>
    /// GridTableShapeView
    /// </summary>
    public partial class GridTableShapeView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
        
        
        /// <summary>
        /// Becomes true in the Loaded handler, where the two background grids are also looked up.
        /// </summary>
        public bool ifLoaded = false;
        
        /// <summary>
        /// Found by name inside items on Loaded and null before that, so SetColumeDefinitions and
        /// SetRowDefinitions leave it alone until then.
        /// </summary>
        public System.Windows.Controls.Grid gridBack;
        
        /// <summary>
        /// Found by name inside items2 on Loaded and given the same definitions as gridBack, so
        /// both layers line up cell for cell.
        /// </summary>
        public System.Windows.Controls.Grid gridBack2;
        
        //标识鼠标是否可以在这个表格内进行操作（不受其它模式影响）
        public static readonly DependencyProperty IfOperatedProperty = DependencyProperty.Register("IfOperated", typeof(bool), typeof(GridTableShapeView));
        
        //标识是否在移动文本框
        private bool ifHaveMoveSelect = false;
        
        //标识移动文本框
        private DalviTraRichTextBox MoveSelectTextBox;
        
        //记录文本框的DowPoint的坐标
        private System.Windows.Point MoveSelectTextBoxDownPoint;
        
        //标识拖拽选定的文本框
        private object DragSelectStart = null;
        
        //标识右边线移动开始
        private double rightLineMoveStartX = 0d;
        /// <summary>
        /// Right-edge drag state: the start X relative to the handle, the in-progress flag, the
        /// column index read from the handle's Tag, and the enclosing "ItemGrid" whose ActualWidth
        /// goes out with each move.
        /// </summary>
        private bool ifRightLineMoveStart = false;
        private int rightLineMoveColume = 0;
        private Grid rightLineMoveElement;
        
        //标识下边线移动开始
        private double bottomLineMoveStartY = 0d;
        /// <summary>
        /// Bottom-edge drag state, the row counterpart of the right-edge fields above.
        /// </summary>
        private bool ifBottomLineMoveStart = false;
        private int bottomLineMoveRow = 0;
        private Grid bottomLineMoveElement;

        /// <summary>
        /// Grid lookup, definition building and the selection subscription run in Loaded rather
        /// than here, so they work on the grids found in the loaded visual tree.
        /// </summary>
        public GridTableShapeView()
        {
            this.InitializeComponent();

            // Loaded can fire again after the control is re-added to the tree. Each run finds the
            // grids again, rebuilds the definitions and registers again, and Unloaded undoes the
            // registration.
            this.Loaded += (a, b) =>
            {
                ifLoaded = true;
                //查找后台Grid
                gridBack = UIFindHelper.FindChild<Grid>(items, "gridBack");
                gridBack2 = UIFindHelper.FindChild<Grid>(items2, "gridBack2");

                //添加表格构造中定义的列定义和行定义
                SetColumeDefinitions();
                // Columes and Rows can be set before Loaded, while the grids are still null, so
                // both definition sets are rebuilt here once the grids exist.
                SetRowDefinitions();

                //选中某个文本框
                MessengerHelper.Register(this, MSGID.GridTable_SelectTextBox, (MsgBase msg) =>
                {
                    //若加载索引不一致则不在这里处理
                    if ((int)items.Tag != (int)msg.data) return;

                    // When no box inside items has the name msg.tag, FindChild yields null and the
                    // message is ignored.
                    DalviTraRichTextBox tbox = UIFindHelper.FindChild<DalviTraRichTextBox>(items, msg.tag);
                    if (tbox != null)
                    {
                        tbox.FocusAndSelectStart();
                    }
                });
            };


            // Removes every subscription of this instance, including the one added in Loaded.
            this.Unloaded += (a, b) =>
            {
                //解除所有绑定
                MessengerHelper.UnRegister(this);
            };
        }

        //添加表格构造中定义的列定义
        public void SetColumeDefinitions()
        {
            // Clears and then adds one ColumnDefinition per TableColume, in list order, to each
            // grid already found. Clearing first stops repeated calls (from Loaded and from the
            // property callback) from piling up definitions. A null Columes leaves the grids with
            // no column definitions.
            if (gridBack != null)
            {
                gridBack.ColumnDefinitions.Clear();
                if (Columes != null)
                {
                    foreach (TableColume item in Columes)
                    {
                        ColumnDefinition colDef = new ColumnDefinition();
                        gridBack.ColumnDefinitions.Add(colDef);
                        //设置宽度绑定
                        System.Windows.Data.Binding binding = new System.Windows.Data.Binding("StarString")
                        {
                            Source = item
                        };
                        // The width follows StarString through the binding, so a later change to
                        // that value resizes the column without a rebuild. A string such as "2*"
                        // is converted to a GridLength, so columns with "2*" and "1*" split the
                        // width 2:1.
                        colDef.SetBinding(ColumnDefinition.WidthProperty, binding);
                    }
                }
            }

            // Gets the same definitions, in the same order, as gridBack.
            if (gridBack2 != null)
            {
                gridBack2.ColumnDefinitions.Clear();
                if (Columes != null)
                {
                    foreach (TableColume item in Columes)
                    {
                        ColumnDefinition colDef = new ColumnDefinition();
                        gridBack2.ColumnDefinitions.Add(colDef);
                        //设置宽度绑定
                        System.Windows.Data.Binding binding = new System.Windows.Data.Binding("StarString")
                        {
                            Source = item
                        };
                        colDef.SetBinding(ColumnDefinition.WidthProperty, binding);
                    }
                }
            }
        }
        //添加表格构造中定义的行定义
        public void SetRowDefinitions()
        {
            // The row counterpart of SetColumeDefinitions: clears, then adds one bound
            // RowDefinition per TableRow to each grid already found. A null Rows leaves no row
            // definitions.
            if (gridBack != null)
            {
                gridBack.RowDefinitions.Clear();
                if (Rows != null)
                {
                    foreach (TableRow item in Rows)
                    {
                        RowDefinition rowDef = new RowDefinition();
                        gridBack.RowDefinitions.Add(rowDef);
                        //设置高度绑定
                        System.Windows.Data.Binding binding = new System.Windows.Data.Binding("StarString")
                        {
                            Source = item
                        };
                        rowDef.SetBinding(RowDefinition.HeightProperty, binding);
                    }
                }
            }

            if (gridBack2 != null)
            {
                gridBack2.RowDefinitions.Clear();
                if (Rows != null)
                {
                    foreach (TableRow item in Rows)
                    {
                        RowDefinition rowDef = new RowDefinition();
                        gridBack2.RowDefinitions.Add(rowDef);
                        //设置高度绑定
                        System.Windows.Data.Binding binding = new System.Windows.Data.Binding("StarString")
                        {
                            Source = item
                        };
                        // Height follows the row's StarString, just as column widths do.
                        rowDef.SetBinding(RowDefinition.HeightProperty, binding);
                    }

                }
            }
        }
        
        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            // While IfOperated is true, mouse moves over the table stop here and do not bubble to
            // outer elements.
            e.Handled = IfOperated;
        }

        //操作单元格时右键不弹形状菜单（它在按下时弹出、占住鼠标），弹起时由单元格弹表格菜单
        private void UserControl_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = IfOperated;
        }

        #region 文本框鼠标事件

        //文本框鼠标左键按下-----------------------
        private void tb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each press resets both gesture states, so an earlier unfinished gesture cannot carry
            // over into this one.
            DragSelectStart = null;
            ifHaveMoveSelect = false;
            //记录鼠标按下的文本框
            MoveSelectTextBox = sender as DalviTraRichTextBox;

            // The press point is relative to the pressed box. tb_PreviewMouseMove measures the 5
            // px threshold against it.
            MoveSelectTextBoxDownPoint = Mouse.GetPosition(MoveSelectTextBox);

            // When IfOperated is false the press goes on to outer handlers.
            e.Handled = IfOperated;
        }
        //文本框鼠标从外部移动到文本框中（移动）-----------------------
        private void tb_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            DalviTraRichTextBox tb = sender as DalviTraRichTextBox;
            // Move-select needs all of these: operation enabled, no drag selection running, a box
            // pressed in this gesture, the sender reporting false from IfHaveFocusing, and the
            // left button held.
            if (IfOperated && (DragSelectStart == null && MoveSelectTextBox != null && !tb.IfHaveFocusing() && e.LeftButton == MouseButtonState.Pressed))
            {
                Point currentPoint = Mouse.GetPosition(MoveSelectTextBox);
                // The gesture starts once the pointer is more than 5 px from the press point on
                // either axis. With a press at (10,10), a move to (16,10) starts it because 16 >
                // 15, while (14,13) does not.
                if (currentPoint.X > MoveSelectTextBoxDownPoint.X + 5 || currentPoint.X < MoveSelectTextBoxDownPoint.X - 5
                    || currentPoint.Y > MoveSelectTextBoxDownPoint.Y + 5 || currentPoint.Y < MoveSelectTextBoxDownPoint.Y - 5)
                {
                    ifHaveMoveSelect = true;
                    // Clearing the pressed box makes the condition above fail, so MoveSelectStart
                    // is sent only once per press.
                    MoveSelectTextBox = null;

                    // The payload is the table index and the DataContext of the cell being moved.
                    MessengerHelper.Send(MSGID.GridTable_MoveSelectStart, new object[]{
                                        (int)items.Tag,
                                        (sender as FrameworkElement).DataContext
                    });
                }
            }
        }
        //文本框鼠标离开-----------------------
        private void tb_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving a box with the button held starts a drag selection, and the left cell's
            // DataContext becomes the anchor. Clearing the move-select state keeps the two
            // gestures from running together.
            if (IfOperated && DragSelectStart == null && e.LeftButton == MouseButtonState.Pressed)
            {
                //拖拽开始
                DragSelectStart = (sender as FrameworkElement).DataContext;

                MoveSelectTextBox = null;
                ifHaveMoveSelect = false;
            }

        }
        //文本框鼠标进入----------------------------------
        private void tb_MouseEnter(object sender, MouseEventArgs e)
        {
            // Every entry into a box during a drag sends the anchor and the entered cell. This
            // includes re-entering the anchor cell, in which case both ends are the same.
            if (IfOperated && DragSelectStart != null && e.LeftButton == MouseButtonState.Pressed)
            {
                //选定内容
                MessengerHelper.Send(MSGID.GridTable_SelectMuti, new object[]{
                                    (int)items.Tag,
                                    DragSelectStart,
                                    (sender as FrameworkElement).DataContext
                });
            }
        }
        //文本框鼠标左键弹起-----------------------
        private void tb_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DalviTraRichTextBox tb = sender as DalviTraRichTextBox;
            // Cleared on every release, so a later move without a new press cannot start
            // move-select.
            MoveSelectTextBox = null;
            // The release ends a drag selection. Marking it handled in the tunnelling phase keeps
            // the bubbling MouseLeftButtonUp from reaching the box.
            if (DragSelectStart != null)
            {
                DragSelectStart = null;
                e.Handled = true;
                //使Grid获取焦点，为了使键盘快捷键类型生效
                UIFindHelper.FindParent<Grid>(tb).Focus();
                return;
            }
            // Ends a move-select the same way. A plain click matches neither case, is left
            // unhandled, and reaches the box normally.
            if (ifHaveMoveSelect)
            {
                ifHaveMoveSelect = false;
                e.Handled = true;
                //使Grid获取焦点，为了使键盘快捷键类型生效
                UIFindHelper.FindParent<Grid>(tb).Focus();
                return;
            }
        }

        #endregion

        #region 边线小块移动事件

        //右边线鼠标按下
        private void rightLine_MouseDown(object sender, MouseButtonEventArgs e)
        {
            (sender as FrameworkElement).CaptureMouse();
            // The mouse is captured, so later positions are still measured relative to this
            // handle, and the offset is simply current X minus this start.
            rightLineMoveStartX = Mouse.GetPosition(sender as FrameworkElement).X;
            ifRightLineMoveStart = true;
            // The handle's Tag must hold a boxed int column index, or this cast throws.
            rightLineMoveColume = (int)(sender as FrameworkElement).Tag;
            // The nearest ancestor Grid named "ItemGrid". Its current ActualWidth goes out with
            // every move.
            rightLineMoveElement = UIFindHelper.FindParent<Grid>(sender as FrameworkElement, "ItemGrid");
            e.Handled = true;
        }
        //右边线鼠标移动
        private void rightLine_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && ifRightLineMoveStart)
            {
                double moveOffset = Mouse.GetPosition(sender as FrameworkElement).X - rightLineMoveStartX;
                // The payload is a double array of table index, column, ItemGrid width and offset.
                // For example, starting at X 3 and moving to X 23 on column 2 of table 0 gives {0,
                // 2, width, 20}.
                MessengerHelper.Send(MSGID.GridTableColDefineMove, new double[]{(int)items.Tag,rightLineMoveColume,rightLineMoveElement.ActualWidth,moveOffset});

                e.Handled = true;
            }
            else
            {
                //捕获状态下标记状态不正确时清除捕获
                if ((sender as FrameworkElement).IsMouseCaptured)
                {
                    (sender as FrameworkElement).ReleaseMouseCapture();
                }
            }
        }
        //右边线鼠标弹起
        private void rightLine_MouseUp(object sender, MouseButtonEventArgs e)
        {
            (sender as FrameworkElement).ReleaseMouseCapture();
            // Clearing the flag keeps a later move with the button held, but without a new press
            // on the handle, from resizing.
            ifRightLineMoveStart = false;
            e.Handled = true;
        }

        //下边线鼠标按下
        private void bottomLine_MouseDown(object sender, MouseButtonEventArgs e)
        {
            (sender as FrameworkElement).CaptureMouse();
            bottomLineMoveStartY = Mouse.GetPosition(sender as FrameworkElement).Y;
            ifBottomLineMoveStart = true;
            // The handle's Tag must hold a boxed int row index.
            bottomLineMoveRow = (int)(sender as FrameworkElement).Tag;
            bottomLineMoveElement = UIFindHelper.FindParent<Grid>(sender as FrameworkElement, "ItemGrid");
            e.Handled = true;
        }
        //下边线鼠标移动
        private void bottomLine_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && ifBottomLineMoveStart)
            {
                double moveOffset = Mouse.GetPosition(sender as FrameworkElement).Y - bottomLineMoveStartY;
                // Same payload as the column case, with the row index and the ItemGrid's
                // ActualHeight.
                MessengerHelper.Send(MSGID.GridTableRowDefineMove, new double[] { (int)items.Tag, bottomLineMoveRow, bottomLineMoveElement.ActualHeight, moveOffset });

                e.Handled = true;
            }
            else
            {
                //捕获状态下标记状态不正确时清除捕获
                if ((sender as FrameworkElement).IsMouseCaptured)
                {
                    (sender as FrameworkElement).ReleaseMouseCapture();
                }
            }


        }
        //下边线鼠标弹起
        private void bottomLine_MouseUp(object sender, MouseButtonEventArgs e)
        {
            (sender as FrameworkElement).ReleaseMouseCapture();
            // Ends the row resize, just as rightLine_MouseUp does for columns.
            ifBottomLineMoveStart = false;
            e.Handled = true;
        }

        #endregion


        #region 依赖属性
        
        /// <summary>
        /// The callback runs when a different list is assigned. Changing the same list in place
        /// does not call it, so the definitions are not rebuilt.
        /// </summary>
        public static readonly DependencyProperty ColumesProperty = DependencyProperty.Register("Columes", typeof(List<TableColume>), typeof(GridTableShapeView), new PropertyMetadata(new PropertyChangedCallback(ColumesPropertyChangedCallback)));

        public static readonly DependencyProperty RowsProperty = DependencyProperty.Register("Rows", typeof(List<TableRow>), typeof(GridTableShapeView), new PropertyMetadata(new PropertyChangedCallback(RowsPropertyChangedCallback)));
        
        public List<TableColume> Columes//列定义
        {
            get { return (List<TableColume>)GetValue(ColumesProperty); }
            set { SetValue(ColumesProperty, value); }
        }
        public static void ColumesPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridTableShapeView target = (GridTableShapeView)d;
            // Before Loaded both grids are null and this does nothing. The Loaded handler then
            // builds the definitions.
            target.SetColumeDefinitions();
        }
        
        public List<TableRow> Rows//行定义
        {
            get { return (List<TableRow>)GetValue(RowsProperty); }
            set { SetValue(RowsProperty, value); }
        }
        public static void RowsPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridTableShapeView target = (GridTableShapeView)d;
            target.SetRowDefinitions();
        }
        
        /// <summary>
        /// Defaults to false because it is registered without metadata. While false, the handlers
        /// leave events unhandled and start no gestures.
        /// </summary>
        public bool IfOperated
        {
            get { return (bool)GetValue(IfOperatedProperty); }
            set { SetValue(IfOperatedProperty, value); }
        }

        #endregion
    }
}

#pragma warning restore 1591
