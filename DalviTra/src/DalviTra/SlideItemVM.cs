/*
 * View model for one slide in the slide list. Its Sort is its position in
 * SlideListVM.SlideItemVMs, which must stay in step with the presentation's slides list. Setting
 * Sort moves the Slide and this item together in both lists, then sends Slide_SlideRefresh so
 * every item re-raises Sort. The right-click menu turns copy, cut, delete and paste into messages
 * that SlideListVM handles.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DalviTra
{
    public class SlideItemVM : BaseVM
    {
        public Slide Slide { get; set; }
        public SlideItemVM(Slide slide, int sort = -1)
        {
            Register();
            Slide = slide;
            // The default of -1 leaves the item detached; any other value inserts it straight away
            // at that position through the Sort setter.
            if (sort != -1)
            {
                Sort = sort;
            }

        }
        public SlideItemVM()
        {
            Register();
        }

        public void Register()
        {
            List<ushort> msgIds = new List<ushort>();
            msgIds.Add(MessageId.Slide_SlideRefresh);
            Register(msgIds);
        }
        public override void ProcessEvent(MsgBase msg)
        {
            base.ProcessEvent(msg);
            // Detached items (no slide, or not in the list, where Sort reads -1) ignore the
            // refresh.
            if (Slide == null) return;
            if (Sort == -1) return;
            ushort msgId = msg.msgId;

            switch (msgId)
            {
                case MessageId.Slide_SlideRefresh:
                    RaisePropertyChanged("Sort");
                    break;
            }
        }
        public int Sort
        {
            get
            {
                // Derived from list position by a linear search, so it is -1 when the item is not
                // in the list.
                return SlideListVM.Instance.SlideItemVMs.IndexOf(this);

            }
            // Removes from both lists first and then reinserts, so value is checked against the
            // shortened count. For example, with 3 items, moving index 0 to 2 removes it (count 2)
            // and inserts at 2, the end. Out-of-range values such as -1 leave it removed from
            // both.
            set
            {
                if (PrepareVM.Instance.Presentation != null && Slide != null)
                {
                    PrepareVM.Instance.Presentation.slides.Remove(Slide);
                    SlideListVM.Instance.SlideItemVMs.Remove(this);
                    if (value > -1 && value <= SlideListVM.Instance.SlideItemVMs.Count)
                    {
                        PrepareVM.Instance.Presentation.slides.Insert(value, Slide);
                        SlideListVM.Instance.SlideItemVMs.Insert(value, this);
                    }
                    Send(MessageId.Slide_SlideRefresh);
                }
            }
        }
        /// <summary>
        /// The getter decodes the base64 thumbnail on every read and returns a white placeholder
        /// when there is none. The setter accepts only a BitmapImage and stores it re-encoded.
        /// </summary>
        public ImageSource ThumbnailImage
        {
            get
            {
                if (Slide == null || string.IsNullOrEmpty(Slide.thumbnailBase64))
                {
                    return ImageUtils.WhiteBitmapImage;
                }
                return ImageConvertHelper.Base64ToBitmapImage(Slide.thumbnailBase64);
            }
            set
            {
                if (value != null && Slide != null && value is BitmapImage image)
                {
                    Slide.thumbnailBase64 = ImageConvertHelper.BitmapImageToBase64(image);
                    RaisePropertyChanged("ThumbnailImage");
                }
            }
        }
        private RelayCommand rightMenu;
        public RelayCommand RightMenu
        {
            get
            {
                return rightMenu ?? (rightMenu = new RelayCommand(RightMenuEvent));
            }
        }
        private void RightMenuEvent()
        {
            //右键按下时列表不选中页面：菜单作用于右键的页面
            SlideListVM.Instance.CurrentIndex = Sort;
            RightMenuManager.Show(new List<ListAlertItem>
            {
                ListAlertItem.Copy,
                ListAlertItem.Cut,
                ListAlertItem.Delete.SetSeperate(false),
                ListAlertItem.Paste
            },
            index =>
            {
                // Indices follow the menu list order: 0 copy, 1 cut (sent as copy followed by
                // delete), 2 delete, 3 paste.
                if (index == 0)
                {
                    Send(MessageId.Slide_CopySlide);

                }
                else if (index == 1)
                {
                    Send(MessageId.Slide_CopySlide);
                    Send(MessageId.Slide_DeleteSlide);
                }
                else if (index == 2)
                {
                    Send(MessageId.Slide_DeleteSlide);
                }
                else if (index == 3)
                {
                    Send(MessageId.Slide_PasteSlide);
                }

            });
        }
        /// <summary>
        /// Setting Sort to -1 falls outside the insert range, so the item and its slide are dropped
        /// from both lists and refresh is broadcast.
        /// </summary>
        public void Remove()
        {
            Sort = -1;
        }
    }
}
