/*
 * Backs the animation order list. It shows the current slide's timeline, tracks the selected row,
 * previews an entry on request, and opens a context menu that changes an entry's trigger
 * condition, deletes it, or moves it one place up or down. RaiseProperty must run before the list
 * is used, because it points TimeLine at the slide's own collection, so list edits change the
 * slide's data directly.
 */
using System;
using System.Collections.Generic;

namespace DalviTra
{
    public class AnimateOrderVM : EditorBaseVM
    {
        public static AnimateOrderVM Instance;
        public AnimateOrderVM()
        {
            Instance = this;
        }

        private System.Collections.ObjectModel.ObservableCollection<ZAnimation> timeLine = 
            new System.Collections.ObjectModel.ObservableCollection<ZAnimation>();
        public      System.Collections.ObjectModel.ObservableCollection<ZAnimation> TimeLine
        {
            set
            {
                timeLine = value;
                this.RaisePropertyChanged("TimeLine");
            }
            get { return timeLine; }
        }

        /// <summary>
        /// A value of -1 means no row is selected. The setter also sends AnimateIndexChange with
        /// the value plus one, so -1 sends 0 and row 2 sends 3.
        /// </summary>
        int currentSelect = -1;
        public int CurrentSelect
        {
            set
            {
                currentSelect = value;
                this.RaisePropertyChanged("CurrentSelect");
                Send((int)MessageENUM.AnimateIndexChange, currentSelect + 1);
            }
            get { return currentSelect; }
        }

        /// <summary>
        /// Shares the slide's collection rather than copying it, creating it first if it is
        /// missing, and resets the selection.
        /// </summary>
        public override void RaiseProperty()
        {
            base.RaiseProperty();
            if (PrepareEditorVM.Instance.Slide.timeLine == null)
            {
                PrepareEditorVM.Instance.Slide.timeLine = new System.Collections.ObjectModel.ObservableCollection<ZAnimation>();
            }
            TimeLine = PrepareEditorVM.Instance.Slide.timeLine;
            CurrentSelect = -1;
        }

        GalaSoft.MvvmLight.Command.RelayCommand<ZAnimation> playClick;
        public GalaSoft.MvvmLight.Command.RelayCommand<ZAnimation> PlayClick
        {
            get
            {
                if (playClick == null)
                {
                    playClick = new GalaSoft.MvvmLight.Command.RelayCommand<ZAnimation>(PlayClickEvent);
                }
                return playClick;
            }
        }
        private void PlayClickEvent(ZAnimation z)
        {
            Send((int)MessageENUM.ShapeAnimator, z, null, null);
        }

        GalaSoft.MvvmLight.Command.RelayCommand<ZAnimation> moreClick;
        public GalaSoft.MvvmLight.Command.RelayCommand<ZAnimation> MoreClick
        {
            get
            {
                if (moreClick == null)
                {
                    moreClick = new GalaSoft.MvvmLight.Command.RelayCommand<ZAnimation>(MoreClickEvent);
                }
                return moreClick;
            }
        }
        /// <summary>
        /// Builds a six-item menu, marks the item that matches the entry's current condition, and
        /// places the menu near the cursor.
        /// </summary>
        private void MoreClickEvent(ZAnimation z)
        {
            string blankIcon = "/DalviTra;component/Resource/Image/Common/Tool/Opacity.png";
            string checkedIcon = "/DalviTra;component/Resource/Image/Common/RightMenuCheckIcon.png";
            List<ListAlertItem> itemSource = new List<ListAlertItem>()
            {
                 ListAlertItem.Common("点击下一页触发").ChangeIcon(blankIcon),
                 ListAlertItem.Common("与上一个动画同时      ").ChangeIcon(blankIcon),
                 ListAlertItem.Common("上一个动画之后").ChangeIcon(blankIcon).SetSeperate(true),
                 ListAlertItem.Common("删除").ChangeIcon(blankIcon),
                 ListAlertItem.Common("上移").ChangeIcon(blankIcon),
                 ListAlertItem.Common("下移").ChangeIcon(blankIcon)
            };
            if (z.animationCondition == AnimationCondition.Click)
            {
                itemSource[0].ChangeIcon(checkedIcon);
            }
            else if (z.animationCondition == AnimationCondition.SameLastOne)
            {
                itemSource[1].ChangeIcon(checkedIcon);
            }
            else if (z.animationCondition == AnimationCondition.AfterLastOne)
            {
                itemSource[2].ChangeIcon(checkedIcon);
            }
            System.Windows.Point p = PositionHelper.MousePoint();
            var size = PositionHelper.WindowSize();
            // The menu sits 180 units from the right window edge and 15 below the cursor, then is
            // moved up if needed so its 220-unit height fits in the window. With height 600 and
            // cursor Y 500, p.Y becomes 515; since 515 + 220 > 600, it is clamped to 380.
            p.X = size.Width - 180;
            p.Y = p.Y + 15;
            if (p.Y + 220 > size.Height)
            {
                p.Y = size.Height - 220;
            }
            RightMenuManager.Show(itemSource, (select) =>
            {
                // Choices 0 to 2 set the trigger condition directly on the entry, without going
                // through ActionManager.
                if (select == 0)
                {
                    z.animationCondition = AnimationCondition.Click;
                }
                else if (select == 1)
                {
                    z.animationCondition = AnimationCondition.SameLastOne;
                }
                else if (select == 2)
                {
                    z.animationCondition = AnimationCondition.AfterLastOne;
                }
                else if (select  == 3)
                {
                    ActionManager.AddSlideTimelineAction(() =>
                    {
                        TimeLine.Remove(z);
                    });
                    Send((int)MessageENUM.AnimatorChange);
                }
                else if (select == 4)
                {
                    // Moving up removes the previous entry and reinserts it at z's old index,
                    // which swaps the two: [A, B, C] with z = C at index 2 becomes [A, C, B].
                    // IndexOf returns -1 for an entry not in the list, and the index > 0 test
                    // rejects that too.
                    int index = TimeLine.IndexOf(z);
                    if(index > 0)
                    {
                        ActionManager.AddSlideTimelineAction(() =>
                        {
                            var temp = TimeLine[index - 1];
                            TimeLine.Remove(temp);
                            TimeLine.Insert(index, temp);
                        });
                        // The selection follows the moved entry to its new row.
                        CurrentSelect = index - 1;
                        Send((int)MessageENUM.AnimatorChange);
                    }
                }
                else if (select == 5)
                {
                    // Moving down removes z and reinserts it one place later: [A, B, C] with z = A
                    // becomes [B, A, C]. The bounds test skips the last entry and any entry that
                    // is not found.
                    int index = TimeLine.IndexOf(z);
                    if(index < TimeLine.Count - 1 && index >= 0)
                    {
                        ActionManager.AddSlideTimelineAction(() =>
                        {
                            TimeLine.Remove(z);
                            TimeLine.Insert(index + 1, z);
                        });
                        CurrentSelect = index + 1;
                        Send((int)MessageENUM.AnimatorChange);
                    }
                }
            }, p);
        }
    }
}
