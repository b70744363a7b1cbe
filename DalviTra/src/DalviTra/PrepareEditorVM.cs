/*
 * Drives the slide canvas in both editing and class-playback modes. It fits the canvas to the
 * editor area's aspect ratio and tracks zoom. It loads the current Slide's shapes through
 * ShapeVMPoolManager whenever Slide changes or the page mode switches. Input arrives as messages
 * in ProcessEvent, which routes keys, mouse, remote-control and menu actions to the selection,
 * copy, sort, style and undo managers; in playback it steps through the slide's timeLine using
 * playStep. The static Instance set by the constructor is how other view models reach it, and it
 * reads the presentation through PrepareVM.Instance, so PrepareVM must hold a Presentation before
 * layout runs.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace DalviTra
{
    /// <summary>
    /// 课件编辑画布区域的viewmodel
    /// </summary>
    public class PrepareEditorVM : BaseVM
    {
        //便于编辑界面的类相互访问而定的静态变量
        public static PrepareEditorVM Instance;
        //PrepareEditor布局区域的ActualWidth值
        int editorBackWidth;
        //PrepareEditor布局区域的的ActualHeight值
        int editorBackHeight;

        public PrepareEditorVM()
        {
            // Each construction replaces the static Instance, so the most recently created editor
            // is the one every other class reaches.
            Instance = this;

            //注册消息接受
            Register(new List<ushort>
            {
                MsgID.EditorLayoutSizeChange,
                MsgID.EditorMouseWheelScroll,
                MsgID.EditorDoCopy,
                MsgID.EditorDoPaste,
                MsgID.EditorDoDelete,
                MsgID.EditorDoMoveDown,
                MsgID.EditorDoMoveUp,
                MsgID.EditorDoMoveBottom,
                MsgID.EditorDoMoveTop,
                MsgID.ChangePage,
                MsgID.AddOutSideResourceToOpenFile,
                MsgID.AddOutSideResourceToOpenTextFile,
                MsgID.OutsideRightMenuOpen,
                MsgID.SaveShapeStyle,
                MsgID.KeyDown,
                (ushort)MessengerType.LeftDownShape,
                (ushort)MessengerType.CtrlDownShape,
                (ushort)MessengerType.MoveShape,
                (ushort)MessengerType.ChangeShapeSize,
                (ushort)MessengerType.ScaleShape,
                (ushort)MessengerType.TouchScaleShape,
                MessageType.SelectElement,
                MessageType.UnSelectElement,
                (ushort)Mediator.PrepareEditor_RefreshSelect,
                (ushort)MessageENUM.AnimateIndexChange,
                DalviTraMsgConst.OnPageTurnNext,
                DalviTraMsgConst.OnPageTurnPrev,
                DalviTraMsgConst.OnVolumeAdd,
                DalviTraMsgConst.OnVolumeMinus
            });
        }

        bool ifShowIndicator;
        /// <summary>
        /// 课件索引是否显示
        /// </summary>
        public bool IfShowIndicator
        {
            get { return ifShowIndicator; }
            set
            {
                ifShowIndicator = value;
                RaisePropertyChanged("IfShowIndicator");
            }
        }

        double indicatorHeight;
        /// <summary>
        /// 课件索引应有的高度
        /// </summary>
        public double IndicatorHeight
        {
            get { return indicatorHeight; }
            set
            {
                indicatorHeight = value;
                RaisePropertyChanged("IndicatorHeight");
            }
        }

        LineModel horizontalLine = new LineModel();
        /// <summary>
        /// 设计师辅助水平线
        /// </summary>
        public LineModel HorizontalLine
        {
            get { return horizontalLine; }
            set
            {
                horizontalLine = value;
                RaisePropertyChanged("HorizontalLine");
            }
        }

        LineModel verticalLine = new LineModel();
        /// <summary>
        /// 设计师辅助垂直线
        /// </summary>
        public LineModel VerticalLine
        {
            get { return verticalLine; }
            set
            {
                verticalLine = value;
                RaisePropertyChanged("VerticalLine");
            }
        }

        float scale = 1f;
        /// <summary>
        /// 缩放比
        /// </summary>
        public float Scale
        {
            get { return scale; }
            set
            {
                scale = value;
                RaisePropertyChanged("Scale");
            }
        }

        float width;
        /// <summary>
        /// 画布区域的宽度
        /// </summary>
        public float Width
        {
            get { return width; }
            set
            {
                width = value;
                RaisePropertyChanged("Width");
            }
        }

        float height;
        /// <summary>
        /// 画布区域的高度
        /// </summary>
        public float Height
        {
            get { return height; }
            set
            {
                height = value;
                RaisePropertyChanged("Height");
            }
        }
        /// <summary>
        /// 当前的课件的总宽度，用于布局
        /// </summary>
        public float ContentWidth
        {
            // Both content sizes report 0 while no presentation is loaded, and the height comes
            // from GetHeight rather than a stored field.
            get { return PrepareVM.Instance.Presentation != null ? PrepareVM.Instance.Presentation.width : 0; }
        }

        /// <summary>
        /// 当前的课件的总高度，用于布局
        /// </summary>
        public float ContentHeight
        {
            get { return PrepareVM.Instance.Presentation != null ? PrepareVM.Instance.Presentation.GetHeight() : 0; }
        }

        //画布上次鼠标左键按下点记录
        Point downPoint = new Point(0, 0);

        /// <summary>
        /// 画布上次鼠标左键按下点记录
        /// </summary>
        public Point DownPoint
        {
            get { return downPoint; }
            set
            {
                downPoint = value;
                RaisePropertyChanged("DownPoint");
            }
        }

        /// <summary>
        /// Backing field that the animation, thumbnail and shape-adding code read directly, so
        /// those paths bypass the setter's reset work.
        /// </summary>
        Slide slide;
        /// <summary>
        /// 正在编辑的荧幕
        /// </summary>
        public Slide Slide
        {
            get
            {
                return slide;
            }
            set
            {
                // Assigning the same slide again does nothing, so re-selecting the current page
                // keeps its selection and playback position.
                if (slide != value)
                {
                    // Runs before the field changes so the thumbnail is taken of the page being
                    // left, compared against that page's own entry snapshot.
                    UpdateThumbnail();
                    slide = value;
                    // Serialized snapshot of the newly entered page; UpdateThumbnail compares
                    // against it to tell whether the page was edited.
                    slideJson = value != null ? fastJSON.JSON.ToJSON(value) : null;
                    RaisePropertyChanged("Slide");

                    //清空选中的图形
                    SelectShapeVMManager.ClearSelect();

                    //上次鼠标左键按下点归0
                    DownPoint = new Point(0, 0);

                    //重置在播放列表
                    ResetShowShapeList();

                    // BeginInvoke queues the collection behind work already waiting on the
                    // dispatcher instead of running it inside the setter.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        GC.Collect();
                    }), null);
                }
            }
        }

        //进入页面时的内容，离开时比较，改过的页面更新缩略图
        string slideJson;

        /// <summary>
        /// 当前页面改过时更新它的缩略图
        /// </summary>
        public void UpdateThumbnail()
        {
            // Returns early when there is nothing to capture or the page's JSON still matches the
            // snapshot, so an unedited page keeps its old thumbnail and no view capture happens.
            if (slide == null || PrepareEditorView.Instance == null || fastJSON.JSON.ToJSON(slide) == slideJson)
            {
                return;
            }
            // Finds the list entry by reference to this slide object; if none matches, no image is
            // set but the snapshot is still refreshed below.
            var item = SlideListVM.Instance.SlideItemVMs.FirstOrDefault(vm => vm.Slide == slide);
            if (item != null)
            {
                // Selection is cleared before the view is captured.
                SelectShapeVMManager.ClearSelect();
                item.ThumbnailImage = PrepareEditorView.Instance.GetThumbnail();
            }
            // Re-snapshot so the next call captures again only after further edits;
            // PrepareVM.PresentationSave calls this method before writing the presentation.
            slideJson = fastJSON.JSON.ToJSON(slide);
        }

        /// <summary>
        /// 已经显示图形列表
        /// </summary>
        public ObservableCollection<ShapeBaseVM> ShapeVMList
        {
            get { return ShapeVMPoolManager.ShapeVMList; }
            set
            {
                ShapeVMPoolManager.ShapeVMList = value;
                RaisePropertyChanged("ShapeVMList");
            }
        }

        /// <summary>
        /// Current selection list, passed to ShapeSortIndexManager by the move-to-top and
        /// move-to-bottom cases.
        /// </summary>
        public List<ShapeBaseVM> SelectShapeVMs = new List<ShapeBaseVM>();

        /// <summary>
        /// Rebuilds the canvas for the current slide and mode: stops animations, recycles every
        /// shown shape and resets playStep to 0 so playback restarts from the first timeline entry,
        /// then shows each shape in list order. Called from the Slide setter and on each switch to
        /// the play or prepare page.
        /// </summary>
        private void ResetShowShapeList()
        {
            //停止还在播放的动画，清空选中和正在显示的对象
            Send(MessageType.StopAnimation);
            SelectShapeVMManager.ClearSelect();
            ShapeVMPoolManager.RecycleAllShapeFrame();
            playStep = 0;

            //装载需要显示的对象
            if (Slide != null && Slide.shapes != null)
            {
                foreach (var shape in Slide.shapes)
                {
                    var shapeVM = ShapeVMPoolManager.ShowOneShapeVM(shape);

                    if (MainWindowVM.Instance.CurrentPage == PageType.PlayPage)
                    {
                        if (Slide.timeLine != null)
                        {
                            for (int i = 0; i < Slide.timeLine.Count; i++)
                            {
                                var m = Slide.timeLine[i];

                                if (m.shapeId == shape.id)
                                {
                                    if (m.animationType == AnimationType.MoveIn)
                                    {
                                        // In playback a shape whose entrance is MoveIn starts
                                        // hidden; PlayAnimation sets IfShow back to true when that
                                        // animation plays.
                                        shapeVM.IfShow = false;
                                    }
                                    // Only the shape's first entry in the timeline decides: a
                                    // shape whose first entry has another type and a later entry
                                    // MoveIn stays visible.
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            if (MainWindowVM.Instance.CurrentPage == PageType.PlayPage)
            {
                if (slide != null && slide.slideAnimation != null && slide.slideAnimation.animationType != AnimationType.None)
                {
                    // The slide transition is requested only in playback and only when its type is
                    // not None.
                    Send(MsgID.DoSlideAnimation, slide.slideAnimation);
                }
            }

            AudioPlayer.Stop();
            // Called with the default 0, so no animation is marked selected; outside PreparePage
            // every badge is cleared.
            ResetAnimationIndex();
        }

        //上课时本页下一个要播放的动画在时间线中的位置
        int playStep;

        /// <summary>
        /// 上课时的下一步：先按顺序播放本页还没播放的动画（点击触发的一个和它后面同时、之后播放的），都播完了翻到下一页
        /// </summary>
        public void PlayNext()
        {
            // A step takes the entry at playStep plus every following entry up to, but not
            // including, the next Click entry, moving playStep past them. Example: timeLine [A
            // Click, B SameLastOne, C AfterLastOne, D Click] gives A, B, C on the first call
            // (playStep becomes 3), D alone on the second, and a third call turns the page. The
            // first entry of a step is taken whatever its condition.
            if (slide != null && slide.timeLine != null && playStep < slide.timeLine.Count)
            {
                var group = new List<ZAnimation> { slide.timeLine[playStep++] };
                while (playStep < slide.timeLine.Count && slide.timeLine[playStep].animationCondition != AnimationCondition.Click)
                {
                    group.Add(slide.timeLine[playStep++]);
                }
                PlayAnimation(group, 0);
            }
            else if (SlideListVM.Instance.CurrentIndex < SlideListVM.Instance.SlideItemVMs.Count - 1)
            {
                // Only once every animation on the page has played does the slide index advance;
                // on the last page a tip is shown instead.
                SlideListVM.Instance.CurrentIndex++;
            }
            else
            {
                TipManager.Tips("已经是最后一页");
            }
        }

        /// <summary>
        /// 上课时回到上一页
        /// </summary>
        public void PlayPrevious()
        {
            // Going back always changes page directly and never replays animations.
            if (SlideListVM.Instance.CurrentIndex > 0)
            {
                SlideListVM.Instance.CurrentIndex--;
            }
            else
            {
                TipManager.Tips("已经是第一页");
            }
        }

        //播放一组动画中的一个：和上一个同时的立即播放，在上一个之后的等它播完
        private void PlayAnimation(List<ZAnimation> group, int index)
        {
            var z = group[index];
            // GetShapeVMById skips unusable view models, so an animation whose shape is not on the
            // canvas still sends its play message but reveals nothing.
            var vm = GetShapeVMById(z.shapeId);
            if (vm != null)
            {
                vm.IfShow = true;
            }
            // Only the next entry's condition is checked. SameLastOne starts right after the Send
            // below, and AfterLastOne starts from this animation's completion callback. With [A, B
            // SameLastOne, C AfterLastOne], A and B start together and C waits on B's callback,
            // not A's.
            bool ifNext = index + 1 < group.Count;
            Send((ushort)MessengerType.PlayShapeAnimation, z, delegate
            {
                if (ifNext && group[index + 1].animationCondition == AnimationCondition.AfterLastOne)
                {
                    PlayAnimation(group, index + 1);
                }
            });
            if (ifNext && group[index + 1].animationCondition == AnimationCondition.SameLastOne)
            {
                PlayAnimation(group, index + 1);
            }
        }

        /// <summary>
        /// 重算编辑时形状左上角的动画序号：点击触发的动画开始新的一步，selectIndex 是动画列表中选中的动画（从1开始，0为没有）
        /// </summary>
        public void ResetAnimationIndex(int selectIndex = 0)
        {
            // Maps shape id to badge text; it stays empty outside PreparePage, so the loop below
            // clears every badge during playback.
            var numbers = new Dictionary<int, string>();
            ZAnimation selected = null;
            if (MainWindowVM.Instance.CurrentPage == PageType.PreparePage && slide != null && slide.timeLine != null)
            {
                int step = 0;
                foreach (var z in slide.timeLine)
                {
                    // The first entry always opens step 1 even if it is not click-triggered; after
                    // that only Click entries open a new step. Example: [A Click, B AfterLastOne,
                    // A Click, C SameLastOne] gives A "1,2", B "1" and C "2".
                    if (step == 0 || z.animationCondition == AnimationCondition.Click)
                    {
                        step++;
                    }
                    numbers[z.shapeId] = numbers.ContainsKey(z.shapeId) ? numbers[z.shapeId] + "," + step : step.ToString();
                }
                // selectIndex is 1-based, so 3 picks timeLine[2]; 0 or a value past the list
                // selects nothing.
                if (selectIndex > 0 && selectIndex <= slide.timeLine.Count)
                {
                    selected = slide.timeLine[selectIndex - 1];
                }
            }
            // Every shown shape is updated; shapes with no animation get a null badge and lose any
            // highlight.
            foreach (var vm in GetCurrentShapeList())
            {
                string number;
                vm.AnimationIndex = numbers.TryGetValue(vm.Shape.id, out number) ? number : null;
                vm.IfAnimationSelect = selected != null && selected.shapeId == vm.Shape.id;
            }
        }

        /// <summary>
        /// 接受消息
        /// </summary>
        /// <param name="msg">消息</param>
        public override void ProcessEvent(MsgBase msg)
        {
            //父类先做一个过滤
            base.ProcessEvent(msg);

            // Most cases hand work to static managers; several first check
            // MainWindowVM.Instance.CurrentPage and return when the message does not apply in that
            // mode.
            switch (msg.msgId)
            {
                //编辑器区域长宽变化
                case MsgID.EditorLayoutSizeChange:
                    // Payload is the editor area's width then height, stored for every later
                    // FitSize call.
                    int[] size = (int[])msg.data;
                    editorBackWidth = size[0];
                    editorBackHeight = size[1];
                    //重新布局
                    FitSize();
                    break;

                //鼠标滚轮滚动
                case MsgID.EditorMouseWheelScroll:
                    //在播放页面不允许滚动
                    if (MainWindowVM.Instance.CurrentPage == PageType.PlayPage)
                    {
                        return;
                    }
                    //计算缩放比
                    float scale = 1f;
                    // True zooms in by 1.2 times, false zooms out by 0.9 times.
                    if ((bool)msg.data)
                    {
                        scale = Scale * 1.2f;
                    }
                    else
                    {
                        scale = Scale * 0.9f;
                    }

                    //允许90%~110%的布局比
                    if (scale < 1.1 && scale > 0.9)
                    {
                        // Results strictly between 0.9 and 1.1 snap to 1: from 1.2 a step down
                        // gives 1.08 and snaps to 1, while from 1 a step down gives 0.9 and is
                        // kept.
                        scale = 1;
                    }

                    //最大2000%
                    if (scale > 20)
                    {
                        scale = 20;
                    }

                    //最小20%
                    if (scale < 0.2)
                    {
                        scale = (float)0.2;
                    }

                    Scale = scale;
                    break;

                //进行复制操作
                case MsgID.EditorDoCopy:
                    ShapeOrSlideCopyManager.Copy(false);
                    break;

                //进行黏贴操作
                case MsgID.EditorDoPaste:
                    ShapeOrSlideCopyManager.Paste();
                    break;

                //进行删除操作
                case MsgID.EditorDoDelete:
                    ShapeOrSlideCopyManager.DeleteShape();
                    break;

                //上移一层
                case MsgID.EditorDoMoveUp:
                    ShapeSortIndexManager.ShapesMoveUp();
                    break;

                //下移一层
                case MsgID.EditorDoMoveDown:
                    ShapeSortIndexManager.ShapesMoveDown();
                    break;

                //移动到顶层
                case MsgID.EditorDoMoveTop:
                    // Target index is the shape count minus the selection count: with 10 shapes
                    // and 3 selected it is 7, the first of the last three positions.
                    ShapeSortIndexManager.ExchangeShapesIndex(SelectShapeVMs, slide.shapes.Count - SelectShapeVMs.Count);
                    break;

                //移动到最底层
                case MsgID.EditorDoMoveBottom:
                    ShapeSortIndexManager.ExchangeShapesIndex(SelectShapeVMs, 0);
                    break;

                //界面切换
                case MsgID.ChangePage:
                    PageChangeMessage message = (PageChangeMessage)msg.data;
                    //切换到播放模式
                    if (message.NewPage == PageType.PlayPage)
                    {
                        ResetShowShapeList();
                    }
                    //切换到编辑模式（文本框按编辑模式重新装载为可编辑，并显示动画序号）
                    else if (message.NewPage == PageType.PreparePage)
                    {
                        ResetShowShapeList();
                    }

                    //切换到编辑模式和播放模式，布局元素
                    if (message.NewPage == PageType.PreparePage || message.NewPage == PageType.PlayPage)
                    {
                        // Entering either mode resets zoom to 1, and in playback FitSize also
                        // drops the margin.
                        FitSize(1);

                        //结束掉荧幕附带的音乐
                        AudioPlayer.Stop();
                    }
                    break;

                //外部程序要添加的图片、视频等文件
                case MsgID.AddOutSideResourceToOpenFile:
                    if (MainWindowVM.Instance.CurrentPage != PageType.PreparePage)
                    {
                        return;
                    }
                    AddOutsideResourceManager.DropOpen(msg.data.ToString());
                    break;

                //拖拽新建文本框
                case MsgID.AddOutSideResourceToOpenTextFile:
                    if (MainWindowVM.Instance.CurrentPage != PageType.PreparePage)
                    {
                        return;
                    }

                    string text = msg.data.ToString();
                    // The dropped text becomes a blank text shape added through AddNewShape, so it
                    // gets a free id, the same-type offset and an undo record.
                    Shape shape = ShapeFactory.BlankTextShape(text);

                    this.AddNewShape(shape);
                    break;

                //外部右键事件结束编辑
                case MsgID.OutsideRightMenuOpen:
                    if (MainWindowVM.Instance.CurrentPage != PageType.PreparePage)
                    {
                        return;
                    }
                    SelectShapeVMManager.ClearSelect();
                    break;

                case MsgID.SaveShapeStyle:
                    ShapeStyleChangeManager.SaveChange();
                    ShapeAttachManager.Clear();
                    break;

                //单击形状选中，ctrl单击多选
                case (ushort)MessengerType.LeftDownShape:
                    SelectShapeVMManager.Select((int)msg.data);
                    break;
                case (ushort)MessengerType.CtrlDownShape:
                    SelectShapeVMManager.CtrlSelect((int)msg.data);
                    break;

                //框选和取消选中
                case MessageType.SelectElement:
                    SelectShapeVMManager.SelectRect((double[])msg.data);
                    break;
                case MessageType.UnSelectElement:
                    SelectShapeVMManager.ClearSelect();
                    break;

                //撤销、恢复后去掉已经不显示的选中形状
                case (ushort)Mediator.PrepareEditor_RefreshSelect:
                    SelectShapeVMManager.RefreshSelect();
                    break;

                //拖动、拉伸、滚轮缩放、双指缩放形状
                case (ushort)MessengerType.MoveShape:
                    ShapeStyleChangeManager.MoveShape((double[])msg.data);
                    break;
                case (ushort)MessengerType.ChangeShapeSize:
                    ShapeStyleChangeManager.ChangeSize((double[])msg.data);
                    break;
                case (ushort)MessengerType.ScaleShape:
                    int[] wheel = (int[])msg.data;
                    // The first value is passed through unchanged; a positive second value grows
                    // by 1.05 times, anything else shrinks by 1/1.05, about 0.952.
                    ShapeStyleChangeManager.ScaleShape(wheel[0], wheel[1] > 0 ? 1.05 : 1 / 1.05);
                    break;
                case (ushort)MessengerType.TouchScaleShape:
                    int[] touch = (int[])msg.data;
                    // The touch factor arrives in thousandths: a second value of 1100 scales by
                    // 1.1.
                    ShapeStyleChangeManager.ScaleShape(touch[0], touch[1] / 1000.0);
                    break;

                //动画列表中选中了一个动画
                case (ushort)MessageENUM.AnimateIndexChange:
                    ResetAnimationIndex((int)msg.data);
                    break;

                //手机遥控翻页
                case DalviTraMsgConst.OnPageTurnNext:
                    if (MainWindowVM.Instance.CurrentPage == PageType.PlayPage)
                    {
                        PlayNext();
                    }
                    break;
                case DalviTraMsgConst.OnPageTurnPrev:
                    if (MainWindowVM.Instance.CurrentPage == PageType.PlayPage)
                    {
                        PlayPrevious();
                    }
                    break;

                //手机遥控音量：正在播放的音频每次调10
                case DalviTraMsgConst.OnVolumeAdd:
                case DalviTraMsgConst.OnVolumeMinus:
                    // The volume is turned into a whole percent, moved by 10 and clamped to 0 to
                    // 100. For example, 0.55 becomes 65 on add and 45 on minus, and 0.95 plus 10
                    // stops at 100.
                    int volume = (int)Math.Round(AudioPlayer.GetPlayerData().Volume * 100) + (msg.msgId == DalviTraMsgConst.OnVolumeAdd ? 10 : -10);
                    AudioPlayer.SetVolume(Math.Max(0, Math.Min(100, volume)));
                    break;

                //键盘输入响应事件
                case MsgID.KeyDown:

                    KeyEventArgs e = msg.data as KeyEventArgs;

                    //编辑界面
                    if (MainWindowVM.Instance.CurrentPage == PageType.PreparePage)
                    {
                        //ctrl x 剪切由编辑界面处理，按键不再往下传（要在传下去之前标记，正在输入文字时除外）
                        if (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.X && !(Keyboard.FocusedElement is TextBoxBase))
                        {
                            // Marked handled at once because the delayed block below runs too late
                            // to stop the key going on. It is not marked while a text box has
                            // focus, so cutting text still works.
                            e.Handled = true;
                        }
                        // Shortcuts run 100 ms later, and msg.active and the focused element are
                        // checked at that point, not when the key was pressed.
                        TimerHelper.Deley(100, delegate
                        {
                            //是当前vm，正在输入文字时只响应保存
                            if (!msg.active) return;
                            // While a text box has focus only Ctrl+S gets through, so Ctrl+A,
                            // Delete or arrows act on the text rather than on shapes.
                            if (Keyboard.FocusedElement is TextBoxBase && !(e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.S)) return;

                            //ctrl A全选
                            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.A)
                            {
                                //全选
                                SelectShapeVMManager.SelectAll();
                            }
                            //ctrl C 复制
                            else if (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.C)
                            {
                                //复制页面的图形
                                ShapeOrSlideCopyManager.Copy(false);
                            }
                            //Delete 删除选中的图形
                            else if (e.KeyboardDevice.Modifiers == ModifierKeys.None && e.Key == Key.Delete)
                            {
                                //删除页面的图形
                                ShapeOrSlideCopyManager.DeleteShape();
                            }
                            //ctrl s  增加保存快捷键
                            else if (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.S)
                            {
                                PrepareVM.Instance.PresentationSave(true);
                            }
                            //ctrl x 剪切
                            else if (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.X)
                            {
                                //执行拷贝操作
                                ShapeOrSlideCopyManager.Copy(false);
                                //执行删除操作
                                ShapeOrSlideCopyManager.DeleteShape();
                            }
                            //ctrl v 粘贴
                            else if (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.V)
                            {
                                //执行粘贴操作
                                ShapeOrSlideCopyManager.Paste();
                            }
                            //ctrl z 回退
                            else if (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.Z)
                            {
                                //执行回退操作
                                ActionManager.BackAction();
                            }
                            //ctrl shift Z 和 ctrl y前进
                            else if ((e.KeyboardDevice.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift) && e.Key == Key.Z) || (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.Y))
                            {
                                //执行前进操作
                                ActionManager.ForwardAction();
                            }
                            //ctrl shift L  图块解锁
                            else if (e.KeyboardDevice.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift) && e.Key == Key.L)
                            {
                                //解锁图块
                                ShapeStyleChangeManager.SetLock(false);
                            }
                            //ctrl l图块锁定
                            else if (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.L)
                            {
                                //锁定图块
                                ShapeStyleChangeManager.SetLock(true);
                            }
                            //←
                            else if (e.KeyboardDevice.Modifiers == ModifierKeys.None && e.Key == Key.Left)
                            {
                                // Arrow keys nudge the selection by one unit per press.
                                ShapeStyleChangeManager.SetLocation(-1, 0);
                            }
                            //→
                            else if (e.KeyboardDevice.Modifiers == ModifierKeys.None && e.Key == Key.Right)
                            {
                                ShapeStyleChangeManager.SetLocation(1, 0);
                            }
                            //↑
                            else if (e.KeyboardDevice.Modifiers == ModifierKeys.None && e.Key == Key.Up)
                            {
                                ShapeStyleChangeManager.SetLocation(0, -1);
                            }
                            //↓
                            else if (e.KeyboardDevice.Modifiers == ModifierKeys.None && e.Key == Key.Down)
                            {
                                ShapeStyleChangeManager.SetLocation(0, 1);
                            }
                            //F5   从第一页开始放
                            else if (e.KeyboardDevice.Modifiers == ModifierKeys.None && e.Key == Key.F5)
                            {
                                // F5 starts the class from the first page; Ctrl+F5 below starts
                                // from the current page.
                                SlideListVM.Instance.CurrentIndex = 0;
                                MainWindowVM.Instance.CurrentPage = PageType.PlayPage;
                            }
                            //ctrl F5  打开播放课件
                            else if (e.KeyboardDevice.Modifiers == (ModifierKeys.Control) && e.Key == Key.F5)
                            {
                                //播放课件
                                MainWindowVM.Instance.CurrentPage = PageType.PlayPage;
                            }
                        });
                    }
                    //上课界面：翻页，Esc回到编辑
                    else if (MainWindowVM.Instance.CurrentPage == PageType.PlayPage)
                    {
                        // In playback keys act at once, with no delay and no focus check.
                        if (e.Key == Key.Right || e.Key == Key.Down || e.Key == Key.PageDown || e.Key == Key.Space || e.Key == Key.Enter)
                        {
                            PlayNext();
                        }
                        else if (e.Key == Key.Left || e.Key == Key.Up || e.Key == Key.PageUp)
                        {
                            PlayPrevious();
                        }
                        //Esc先关闭手机发来的图片
                        else if (e.Key == Key.Escape && PlayRemoteVM.Instance.PictureUrl != null)
                        {
                            // Escape closes a picture sent from the phone first; only a second
                            // Escape returns to editing.
                            PlayRemoteVM.Instance.PictureUrl = null;
                        }
                        else if (e.Key == Key.Escape)
                        {
                            MainWindowVM.Instance.CurrentPage = PageType.PreparePage;
                        }
                    }
                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// 重置编辑界面布局
        /// </summary>
        public void FitSize()
        {
            // Re-layout that keeps the current zoom, used when the editor area is resized.
            FitSize(Scale);
        }
        /// <summary>
        /// 重置编辑界面布局
        /// </summary>
        /// <param name="scaleValue">缩放比</param>
        public void FitSize(float scaleValue)
        {
            //除开编辑界面外，其他的界面编辑区域再显示的时候需要全铺
            float margin = 0.98f;
            // Editing leaves a 2% margin around the canvas; playback fills the area.
            if (MainWindowVM.Instance.CurrentPage == PageType.PlayPage)
            {
                margin = 1;
            }

            // Fits the canvas to the presentation's width-to-height ratio inside the editor area.
            // In a 1600 by 800 area with ratio 16/9, 800 times 1.78 is about 1422, under 1600, so
            // height limits it: Height 784, Width about 1394. A 1000 by 800 area is width-limited:
            // Width 980, Height about 551.
            if (editorBackWidth > editorBackHeight * PrepareVM.Instance.Presentation.ratio)
            {
                Height = editorBackHeight * margin;
                Width = Height * PrepareVM.Instance.Presentation.ratio;
            }
            else
            {
                Width = editorBackWidth * margin;
                Height = Width / PrepareVM.Instance.Presentation.ratio;
            }

            //最后重置缩放比例
            Scale = scaleValue;

            // These two have no setter and are computed from PrepareVM, so their change is raised
            // by name here.
            RaisePropertyChanged("ContentWidth");
            RaisePropertyChanged("ContentHeight");
        }

        /// <summary>
        /// 添加一个外部插入元素到画布上
        /// </summary>
        /// <param name="shape">支持图元对象</param>
        public ShapeBaseVM AddNewShape(Shape shape, int index = -1, bool ifRecord = true)
        {
            // A null shape returns null and changes nothing.
            if (shape == null)
            {
                return null;
            }

            //当前图形id是否已经存在
            bool ifExist = false;
            // One pass finds the largest id and whether the new id is taken; a clash gets maxId +
            // 1, so ids 1, 3, 5 and a new id 3 give 6. A free id is kept even if below the
            // maximum.
            int maxId = 0;
            for (int i = 0; i < slide.shapes.Count; i++)
            {
                if (maxId < slide.shapes[i].id)
                {
                    maxId = slide.shapes[i].id;
                }
                if (slide.shapes[i].id == shape.id)
                {
                    ifExist = true;
                }
            }

            if (ifExist)
            {
                shape.id = maxId + 1;
            }

            //如果最后一个插入的对象和当前插入的对象是一个类型的对象，则在上个图形的基础上进行偏移（撤销、恢复放回的不偏移）
            if (ifRecord && this.Slide != null && this.Slide.shapes.Count > 0)
            {
                var lastShape = this.Slide.shapes.Last();

                //在空白处双击新添加文本框与最后一个相似文本框在居中对其时，在上一个插入图元上执行偏移操作
                if (lastShape.shapeType == shape.shapeType && shape.shapeType != ShapeType.msoPicture)
                {
                    // The offset applies only when the last shape has the same non-picture type
                    // and its center lies on a 20-unit grid on both axes, truncated to int. Last X
                    // 100 and Width 200 give center 200, so the new shape goes to X 120 and Y plus
                    // 20. It is skipped when ifRecord is false, so undo and redo restore shapes in
                    // place.
                    if ((int)(lastShape.shapeStyle.X + lastShape.shapeStyle.Width / 2) % 20 == 0 && (int)(lastShape.shapeStyle.Y + lastShape.shapeStyle.Height / 2) % 20 == 0)
                    {
                        shape.shapeStyle.X = lastShape.shapeStyle.X + 20;
                        shape.shapeStyle.Y = lastShape.shapeStyle.Y + 20;
                    }
                }
            }

            // An index outside 0 to Count-1, including the default -1, appends to the end.
            if (index >= 0 && index < slide.shapes.Count)
            {
                slide.shapes.Insert(index, shape);
            }
            else
            {
                slide.shapes.Add(shape);
            }

            //图形显示
            ShapeBaseVM shapeBaseVM = ShapeVMPoolManager.ShowOneShapeVM(shape);

            //重置图形顺序
            ShapeSortIndexManager.ResetShapeVMSort();

            //记录操作
            if (ifRecord)
            {
                // Recorded after insertion so the stored index is the shape's final position.
                ActionManager.AddAction(ActionType.ShapeAdd, new List<Shape>() { shape }, new List<int> { this.slide.shapes.IndexOf(shape) });
            }

            //通知外部图元发生了变化
            Send(MsgID.EditingShapeUpdate, shape.id);

            return shapeBaseVM;
        }

        //桌面右键执行的命令
        RelayCommand rightMenu;
        public RelayCommand RightMenu
        {
            // Created on first access and reused afterwards.
            get { return rightMenu ?? (rightMenu = new RelayCommand(RightMenuEvent)); }
        }


        /// <summary>
        /// 桌面右键菜单
        /// </summary>
        void RightMenuEvent()
        {
            // The canvas menu is suppressed in playback; it has only Paste, so the callback
            // ignores select.
            if (MainWindowVM.Instance.CurrentPage == PageType.PlayPage)
            {
                return;
            }

            //弹窗
            RightMenuManager.Show(new List<ListAlertItem> { ListAlertItem.Paste }, delegate (int select)
            {
                //粘贴
                Send(MsgID.EditorDoPaste);
            });
        }

        /// <summary>
        /// 形状右键菜单：复制、剪切、粘贴、删除和层级
        /// </summary>
        public void ShapeRightMenuEvent()
        {
            // The shape menu opens only while editing.
            if (MainWindowVM.Instance.CurrentPage != PageType.PreparePage)
            {
                return;
            }
            RightMenuManager.Show(new List<ListAlertItem>
            {
                ListAlertItem.Copy,
                ListAlertItem.Cut,
                ListAlertItem.Paste,
                ListAlertItem.Delete.SetSeperate(true),
                ListAlertItem.Common("上移一层"),
                ListAlertItem.Common("下移一层"),
                ListAlertItem.Common("置于顶层"),
                ListAlertItem.Common("置于底层")
            }, delegate (int select)
            {
                // Indices follow the item order above; Cut sends copy then delete, both handled by
                // the EditorDo cases this class registered for.
                switch (select)
                {
                    case 0:
                        Send(MsgID.EditorDoCopy);
                        break;
                    case 1:
                        Send(MsgID.EditorDoCopy);
                        Send(MsgID.EditorDoDelete);
                        break;
                    case 2:
                        Send(MsgID.EditorDoPaste);
                        break;
                    case 3:
                        Send(MsgID.EditorDoDelete);
                        break;
                    case 4:
                        Send(MsgID.EditorDoMoveUp);
                        break;
                    case 5:
                        Send(MsgID.EditorDoMoveDown);
                        break;
                    case 6:
                        Send(MsgID.EditorDoMoveTop);
                        break;
                    case 7:
                        Send(MsgID.EditorDoMoveBottom);
                        break;
                }
            });
        }

        /// <summary>
        /// 根据id获取对应的图块ViewModel
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ShapeBaseVM GetShapeVMById(int id)
        {
            // Returns the first usable view model with the id. Entries with IfCanUse false remain
            // in ShapeVMList but are skipped, so null means the shape is not on the canvas.
            foreach (var vm in ShapeVMList)
            {
                if (vm.IfCanUse && vm.Shape.id == id)
                {
                    return vm;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取当前正在显示的vm列表
        /// </summary>
        /// <returns></returns>
        public List<ShapeBaseVM> GetCurrentShapeList()
        {
            // Builds a new list on each call holding only usable view models, in ShapeVMList
            // order.
            List<ShapeBaseVM> list = new List<ShapeBaseVM>();
            foreach (var vm in ShapeVMList)
            {
                if (vm.IfCanUse)
                {
                    list.Add(vm);
                }
            }
            return list;
        }
    }
}
