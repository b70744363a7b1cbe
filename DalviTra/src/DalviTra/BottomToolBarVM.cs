/*
 * View model for the bottom toolbar of the preparation screen. It shows a page counter computed
 * from the presentation's slide count and SlideListVM's selection, and offers a 16:9 or 4:3 page
 * ratio choice that writes the ratio into the presentation and refits the editor. It also has a
 * command that switches to the play page, and a save-then-sync command that drives the sync icon
 * flags. Incoming messages keep it current: a page change toggles IfShow, and
 * Prepare_TopToolbarShow refreshes the counter. UpdateShow and UpdateScale read
 * PrepareVM.Instance.Presentation directly, so they need a loaded presentation.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;

namespace DalviTra
{
    public class BottomToolBarVM : BaseVM
    {
        /// <summary>
        /// Static initializers run in declaration order, so _instance is still null here and
        /// Instance is built once at type initialization. Later constructions overwrite _instance
        /// but leave Instance pointing at that first object.
        /// </summary>
        public static BottomToolBarVM Instance = _instance ?? (_instance = new BottomToolBarVM());
        private static BottomToolBarVM _instance;

        #region set get
        private bool ifShow = false;
        private bool isSyncSucceed = false;
        private bool playSyncIcon = false;

        public bool IfShow
        {
            get
            {
                return ifShow;
            }
            set
            {
                ifShow = value;
                RaisePropertyChanged("IfShow");
            }
        }

        /// <summary>
        /// Falls back to 1 while there is no presentation or slide list, but a loaded presentation
        /// with an empty slide list yields 0.
        /// </summary>
        public int TotalPage
        {
            get
            {
                if (PrepareVM.Instance.Presentation != null)
                {
                    if (PrepareVM.Instance.Presentation?.slides != null)
                    {
                        return PrepareVM.Instance.Presentation.slides.Count;
                    }
                }
                return 1;
            }
        }
        /// <summary>
        /// Converts the zero-based selection to a one-based page number, so a CurrentIndex of -1
        /// (nothing selected) shows 0.
        /// </summary>
        public int CurrentPage
        {
            get
            {
                // SlideListVM.Instance stays null until a SlideListVM has been constructed.
                if (SlideListVM.Instance != null)
                {
                    return SlideListVM.Instance.CurrentIndex + 1;
                }
                return 1;
            }
        }

        public bool IsSyncSucceed
        {
            get { return isSyncSucceed; }
            set
            {
                if (isSyncSucceed != value)
                {
                    isSyncSucceed = value;
                    RaisePropertyChanged("IsSyncSucceed");
                }
            }
        }

        public bool PlaySyncIcon
        {
            get { return playSyncIcon; }
            set
            {
                if (playSyncIcon != value)
                {
                    playSyncIcon = value;
                    RaisePropertyChanged("PlaySyncIcon");
                }
            }
        }

        // 页面比例
        public enum PageRatioType { S16V9, S4V3 }
        /// <summary>
        /// Each item's Id is the enum member name, which the setters compare against. UpdateScale
        /// relies on this order: index 0 is 16:9 and index 1 is 4:3.
        /// </summary>
        private List<ComboxItemModel> pageScaleList = new List<ComboxItemModel>() {
            new ComboxItemModel() { Id = Enum.GetName(typeof(PageRatioType), PageRatioType.S16V9), Name = "16:9" },
            new ComboxItemModel() { Id = Enum.GetName(typeof(PageRatioType), PageRatioType.S4V3), Name = "4:3" },
        };
        public List<ComboxItemModel> PageScaleList
        {
            get
            {
                return pageScaleList;
            }
            set
            {
                pageScaleList = value;
                RaisePropertyChanged("PageScaleList");
            }
        }

        private ComboxItemModel currentPageScale = null;
        public ComboxItemModel CurrentPageScale
        {
            get
            {
                return currentPageScale;
            }
            // The value must not be null and a presentation must be loaded, because Id and
            // Presentation.ratio are read unconditionally. Any Id other than the 4:3 name takes
            // the 16:9 branch.
            set
            {
                currentPageScale = value;

                RaisePropertyChanged("CurrentPageScale");
                // The 0.1 tolerance separates the two ratios (4/3 ≈ 1.333, 16/9 ≈ 1.778). The
                // early return skips FitSize when the ratio already matches, which happens
                // whenever UpdateScale or SetPageScale selects the item that fits the stored
                // ratio.
                if (currentPageScale.Id == Enum.GetName(typeof(PageRatioType), PageRatioType.S4V3))
                {
                    if(Math.Abs(PrepareVM.Instance.Presentation.ratio - (4 / 3f)) < 0.1)
                    {
                        return;
                    }
                    PrepareVM.Instance.Presentation.ratio = 4 / 3f;
                    PrepareEditorVM.Instance.FitSize();
                }
                else
                {
                    if (Math.Abs(PrepareVM.Instance.Presentation.ratio - (16 / 9f)) < 0.1)
                    {
                        return;
                    }
                    PrepareVM.Instance.Presentation.ratio = 16 / 9f;
                    PrepareEditorVM.Instance.FitSize();
                }
            }
        }



        private RelayCommand toPlayPage;
        public RelayCommand ToPlayPage
        {
            get
            {
                return toPlayPage ?? (toPlayPage = new RelayCommand(ToPlayPageEvent));
            }
        }

        private void ToPlayPageEvent()
        {
            MainWindowVM.Instance.CurrentPage = PageType.PlayPage;
        }


        #region 保存
        private RelayCommand syncCommand;
        public RelayCommand SyncCommand
        {
            get
            {
                // Sets PlaySyncIcon first, then saves. A failed save marks failure. A successful
                // save of a presentation for which IsOutFile is true counts as success without
                // syncing. Otherwise the presentation is synced, and the third callback reloads
                // PresentationDbModel from the database by sid. Each shown completion branch
                // clears PlaySyncIcon.
                return syncCommand ??
                        (
                            syncCommand = new RelayCommand(() =>
                            {
                                PlaySyncIcon = true;
                                PrepareVM.Instance.PresentationSave(false, success =>
                                {
                                    if (success)
                                    {
                                        if (PrepareVM.Instance.PresentationDbModel.IsOutFile())
                                        {
                                            IsSyncSucceed = true;
                                            PlaySyncIcon = false;
                                        }
                                        else
                                        {
                                            PrepareVM.Instance.PresentationSync(false, suc =>
                                            {
                                                IsSyncSucceed = suc;
                                                PlaySyncIcon = false;
                                            }, () =>
                                            {
                                                PrepareVM.Instance.PresentationDbModel
                                                = PresentationDbCommand.QueryPresentationById(PrepareVM.Instance.PresentationDbModel.sid);
                                            });
                                        }
                                    }
                                    else
                                    {
                                        IsSyncSucceed = false;
                                        PlaySyncIcon = false;
                                    }

                                });
                               

                            })
                        );
            }
        }

        #endregion
        #endregion

        public BottomToolBarVM()
        {
            // Page changes drive visibility and toolbar-show messages drive the page counter; see
            // ProcessEvent.
            Register(new List<ushort> { MessageId.Main_PageChanged, MessageId.Prepare_TopToolbarShow });
            _instance = this;
        }

        public override void ProcessEvent(MsgBase msg)
        {
            base.ProcessEvent(msg);
            ushort msgId = msg.msgId;
            switch (msgId)
            {
                case MessageId.Prepare_TopToolbarShow:
                    UpdatePageNum();
                    break;
                case MessageId.Main_PageChanged:
                    // The toolbar is visible only while the main window is on the preparation
                    // page.
                    IfShow = MainWindowVM.Instance.CurrentPage == PageType.PreparePage;
                    break;
            }
        }

        public void UpdateShow()
        {
            UpdateScale();
            UpdatePageNum();
        }

        public void UpdateScale()
        {
            // The tolerance here is much tighter than the setter's, so any ratio not essentially
            // 16:9 selects the 4:3 item. For example, a ratio of 1.5 selects 4:3; the setter then
            // finds 1.5 − 1.333 ≈ 0.167 > 0.1, rewrites the ratio to 4/3 and refits.
            bool isS16V9 = (Math.Abs(PrepareVM.Instance.Presentation.ratio - (16 / 9f)) < 0.00001);
            CurrentPageScale = isS16V9? PageScaleList[0] : PageScaleList[1];   
        }

        public void UpdatePageNum()
        {
            // TotalPage and CurrentPage are computed on read, so bindings only update when these
            // notifications are raised.
            RaisePropertyChanged("TotalPage");
            RaisePropertyChanged("CurrentPage");
        }

        /// <summary>
        /// Writes the ratio and refits first, then selects the matching list item by enum name.
        /// Because the ratio already matches, the CurrentPageScale setter returns early and FitSize
        /// runs only once.
        /// </summary>
        public void SetPageScale(PageRatioType pageScale)
        {
            switch (pageScale)
            {
                case PageRatioType.S16V9:
                    PrepareVM.Instance.Presentation.ratio = (float)16 / 9;
                    PrepareEditorVM.Instance.FitSize();
                    break;
                case PageRatioType.S4V3:
                    PrepareVM.Instance.Presentation.ratio = (float)4 / 3;
                    PrepareEditorVM.Instance.FitSize();
                    break;
                default:
                    break;
                   
            }
            CurrentPageScale = PageScaleList.Find(t => t.Id == Enum.GetName(typeof(PageRatioType), pageScale));
        }
    }
}
