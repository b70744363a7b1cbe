/*
 * Holds the ordered slide item list and the current selection for the preparation editor. Setting
 * CurrentIndex hands the selected Slide to PrepareEditorVM and sends Prepare_TopToolbarShow, which
 * BottomToolBarVM uses to refresh its page counter. Slide messages for drag reordering, copy,
 * paste, delete and add are dispatched here, either to ShapeOrSlideCopyManager or to this class's
 * own methods. Moves and additions are recorded with ActionManager.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DalviTra
{
    public class SlideListVM : BaseVM
    {
        /// <summary>
        /// Assigned by each constructor call, so it refers to the most recently created list.
        /// </summary>
        public static SlideListVM Instance;
       
        private int currentIndex = -1;
        

        public SlideListVM()
        {
            Instance = this;
            Register(new List<ushort> { MessageId.Prepare_Draging, MessageId.Slide_CopySlide, MessageId.Slide_PasteSlide, MessageId.Slide_DeleteSlide, MessageId.Slide_AddSlide });
        }

        public override  void ProcessEvent(MsgBase msg)
        {
            base.ProcessEvent(msg);
            ushort msgId = msg.msgId;
            switch (msgId)
            {
                case MessageId.Prepare_Draging:
                    // Data is expected as "from,to", for example "0,3"; a missing comma or
                    // non-numeric part throws from the indexing or int.Parse.
                    string data = msg.data as string;
                    string[] slideMove = data.Split(',');
                    int dragFromIndex = int.Parse(slideMove[0]);
                    int dragToIndex = int.Parse(slideMove[1]);
                    DragChange(dragFromIndex, dragToIndex, true);
                    break;
                case MessageId.Slide_CopySlide:
                    ShapeOrSlideCopyManager.Copy(true);
                    break;
                case MessageId.Slide_PasteSlide:
                    ShapeOrSlideCopyManager.Paste();
                    break;
                case MessageId.Slide_AddSlide:
                    AddSlide();
                    break;
                case MessageId.Slide_DeleteSlide:
                    ShapeOrSlideCopyManager.DeleteSlide();
                    break;
    
            }

        }

        /// <summary>
        /// The Sort setter performs the actual move in both lists; the destination is then
        /// selected. Only when ifAddAction is true is the move recorded, with the new and old
        /// indexes.
        /// </summary>
        public void DragChange(int fromIndex,int toIndex,bool ifAddAction = false)
        {
           
            var slideVM = SlideItemVMs[fromIndex];

            slideVM.Sort = toIndex;
            CurrentIndex = toIndex;
            if (ifAddAction)
            {
                ActionManager.AddAction(ActionType.SlideIndexChange, slideVM, toIndex, fromIndex);
            }

        }
        public int CurrentIndex
        {
            get
            {
                return currentIndex;
            }
            // There is no equality check, so every assignment notifies and resends the toolbar
            // message. An index outside the list, such as -1 for an empty list, clears the
            // editor's slide.
            set
            {
                currentIndex = value;
                RaisePropertyChanged("CurrentIndex");
                MessengerHelper.Send(MessageId.Prepare_TopToolbarShow, currentIndex);
                if (SlideItemVMs != null && CurrentIndex >= 0 && CurrentIndex < SlideItemVMs.Count)
                {
                    PrepareEditorVM.Instance.Slide = SlideItemVMs[currentIndex].Slide;
                }
                else
                {
                    PrepareEditorVM.Instance.Slide = null;
                }
            }
        }

        private ObservableCollection<SlideItemVM> slideItemVMs = new ObservableCollection<SlideItemVM>();
        public ObservableCollection<SlideItemVM> SlideItemVMs
        {
            get
            {
                return slideItemVMs;
            }
            // Replacing the whole collection resets the selection: the first slide, or -1 when the
            // list is null or empty.
            set
            {
                slideItemVMs = value;
                RaisePropertyChanged("SlideItemVMs");

                if (slideItemVMs != null && slideItemVMs.Count > 0)
                {
                    CurrentIndex = 0;
                }
                else
                {
                    CurrentIndex = -1;
                }

            }
        }
        /// <summary>
        /// Items are built without a sort argument, so the presentation's slides list is not
        /// touched. Assigning SlideItemVMs then selects the first slide; a null argument produces
        /// an empty list and selection -1.
        /// </summary>
        public void ShowSlides(ObservableCollection<Slide> slides = null)
        {
            ObservableCollection<SlideItemVM> slideItemVMs = new ObservableCollection<SlideItemVM>();
            if (slides != null)
            {
                foreach(var slide in slides)
                {
                    slideItemVMs.Add(new SlideItemVM(slide));
                }
            }
            SlideItemVMs = slideItemVMs;
        }

        /// <summary>
        /// Clears the items in place; CurrentIndex and the presentation's slides are left
        /// unchanged.
        /// </summary>
        public void ClearSlides()
        {
            SlideItemVMs.Clear();
        }

        /// <summary>
        /// Passing CurrentIndex + 1 as the sort inserts the new slide right after the selection, or
        /// at 0 when nothing is selected (−1 + 1). Incrementing CurrentIndex then selects the new
        /// slide. For example, with selection 2 the slide lands at 3 and becomes the selection.
        /// </summary>
        public void AddSlide(Slide defaultSlide = null)
        {
            Slide blankSlide = defaultSlide != null? defaultSlide : SlideFactory.BlankSlide();
            SlideItemVM slideItemVM = new SlideItemVM(blankSlide, CurrentIndex + 1);
            CurrentIndex++;
            ActionManager.AddAction(ActionType.SlideAdd, CurrentIndex, slideItemVM);
        }

        private RelayCommand deleteCommand;
        public RelayCommand DeleteCommand
        {
            get
            {
                return deleteCommand ?? (deleteCommand = new RelayCommand(() =>
                {
                     Send(MessageId.Slide_DeleteSlide);
                }));
            }
        }
    }
}
