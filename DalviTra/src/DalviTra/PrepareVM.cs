/*
 * Owns the presentation being edited. Assigning PresentationDbModel loads its Presentation from
 * unzip_path, clears undo history, fills the slide list and restores the last viewed page, while
 * assigning null clears the slides. Page-change messages drive that lifecycle, logging events on
 * entering and leaving editing and connecting the phone remote on entering playback. Saving,
 * closing, syncing and the top menu chain through PresentationSave, whose finish callback lets
 * opening, exporting or syncing run after the current work is written; oldName and
 * isBackHomeSyncing carry state between those steps.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;

namespace DalviTra
{
    /// <summary>
    /// 课件编辑界面的viewmodel
    /// </summary>
    public class PrepareVM : BaseVM
    {
        //便于编辑界面的类相互访问而定的静态变量
        public static PrepareVM Instance;

        //最近一次同步的课件的名称，用于查看是否更改了课件名称
        string oldName;

        //是否正在关闭课件前同步课件到网络
        bool isBackHomeSyncing;

        public PrepareVM()
        {
            // Each construction replaces the static Instance that PrepareEditorVM and others read.
            Instance = this;

            //注册消息接受
            Register(new List<ushort>
            {
                MsgID.ChangePage,
                MsgID.PageClose
            });
        }

        //接受消息
        public override void ProcessEvent(MsgBase msg)
        {
            //父类先做一个过滤
            base.ProcessEvent(msg);

            switch (msg.msgId)
            {
                //界面变换
                case MsgID.ChangePage:
                    // OldPage is checked first: leaving editing for anything but playback ends the
                    // session and drops the model, while a trip to playback keeps it loaded.
                    PageChangeMessage message = (PageChangeMessage)msg.data;
                    
                    //编辑界面切换回去
                    if (message.OldPage == PageType.PreparePage && message.NewPage != PageType.PlayPage)
                    {
                        //统计埋点  课件编辑结束
                        InfoCollectManager.Instance.AddEvent(EventType.LESSION_PREPARATION_END, "", PresentationDbModel.sid);
                        // Setting null through the property also clears the slide list.
                        PresentationDbModel = null;
                    }
                    //进入编辑界面
                    else if (message.NewPage == PageType.PreparePage)
                    {
                        //统计埋点  课件编辑开始
                        InfoCollectManager.Instance.AddEvent(EventType.LESSION_PREPARATION, "", PresentationDbModel.sid);

                        //隐藏同步课件到网络的提示窗口
                        SyncCoursewareDialogVM.Instance.Hide();

                        //重置isBackHomeSyncing
                        isBackHomeSyncing = false;
                    }
                    //进入播放界面，连接手机遥控
                    else if (message.NewPage == PageType.PlayPage)
                    {
                        // Only entering playback starts the remote connection.
                        CommunicationManager.StartConnect();
                    }
                    break;
                    //关闭
                case MsgID.PageClose:
                    PresentationClose();
                    break;

                default:
                    break;
            }
        }

        PresentationDbModel presentationDbModel;
        /// <summary>
        /// 要编辑的课件
        /// </summary>
        public PresentationDbModel PresentationDbModel
        {
            get { return presentationDbModel; }
            set
            {
                presentationDbModel = value;
                RaisePropertyChanged("PresentationDbModel");

                //装载数据
                if (presentationDbModel != null)
                {
                    // The loaded name becomes the baseline that PresentationClose compares against
                    // to detect a rename.
                    oldName = presentationDbModel.name;
                    Presentation = OpenPresentationManager.Instance.GetPresentationFromPath(presentationDbModel.unzip_path);
                    // Undo history belongs to one presentation, so it is cleared on every load.
                    ActionManager.ClearAction();

                    SlideListVM.Instance.ShowSlides(Presentation.slides);

                    //恢复到关闭前的最后一个荧幕界面
                    if (presentation.lastPageIndex < presentation.slides.Count && presentation.lastPageIndex > 0)
                    {
                        // Only an index above 0 and below the slide count is restored; 0 or a
                        // stale index leaves whatever selection ShowSlides set.
                        SlideListVM.Instance.CurrentIndex = presentation.lastPageIndex;
                    }

                    //更新底部工具条
                    BottomToolBarVM.Instance.UpdateShow();
                }
                //清空数据
                else
                {
                    SlideListVM.Instance.ClearSlides();
                }
            }
        }

        Presentation presentation;
        /// <summary>
        /// 当前要编辑的在内容数据
        /// </summary>
        public Presentation Presentation
        {
            get { return presentation; }
            set
            {
                presentation = value;
                RaisePropertyChanged("Presentation");
            }
        }
        /// <summary>
        /// 顶部的菜单栏按钮
        /// </summary>
        RelayCommand topDrop;
        /// <summary>
        /// Created on first access and reused.
        /// </summary>
        public RelayCommand TopDrop { get { return topDrop ?? (topDrop = new RelayCommand(TopDropEvent)); } }

        private void TopDropEvent()
        {
            List<ListAlertItem> menuItems = new List<ListAlertItem>
            {
                ListAlertItem.PrepareCreate,
                ListAlertItem.PrepareImport,
                ListAlertItem.PrepareExport,
                ListAlertItem.PrepareClose
            };

            // Item 4 exists only when this flag is set, so select 4 can arrive only then.
            if (GlobalConfig.IfCanMakeDaMei)
            {
                menuItems.Add(ListAlertItem.Common("导出大美课件"));
            }

            RightMenuManager.Show(menuItems, delegate (int select)
            {
                //新建
                if (select == 0)
                {
                    // The new presentation goes into the currently open group when one is known,
                    // otherwise group 0.
                    int gid = 0;
                    if (UserCoursewareVM.Instance != null && UserCoursewareVM.Instance.CurrentPresentationGroup != null)
                    {
                        gid = UserCoursewareVM.Instance.CurrentPresentationGroup.id;
                    }
                    var newDbModel = PresentationDbModel.GetDefaultPresentationDbModel(gid);

                    if (newDbModel == null)
                    {
                        TipManager.Tips("当前无法新建课件");
                        return;
                    }

                    // The current work is saved before the model is replaced; the callback
                    // replaces it whatever success value it receives.
                    PresentationSave(false, delegate (bool success)
                    {
                        PresentationDbModel = newDbModel;
                        TipManager.Tips("新建课件成功");
                    });
                }
                //导入
                else if (select == 1)
                {
                    // Runs on a later dispatcher pass. A Dalvitra file goes to OpenQj and a PPT to
                    // OpenPPT, each after the current presentation is saved; an empty path or any
                    // other type does nothing.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate
                    {
                        string path = FileManager.ImportFileByType(FileManager.LocalFileType.DalvitraOrPPT);

                        if (!string.IsNullOrEmpty(path))
                        {
                            if (FileManager.GetFileType(path) == FileManager.LocalFileType.Dalvitra)
                            {
                                LoadingManager.Show("课件导入中...");

                                PresentationSave(false, delegate (bool success)
                                {
                                    OpenPresentationManager.Instance.OpenQj(path, true);
                                });

                            }
                            else if (FileManager.GetFileType(path) == FileManager.LocalFileType.PPT)
                            {
                                PresentationSave(false, delegate (bool success)
                                {
                                    OpenPresentationManager.Instance.OpenPPT(path);
                                });
                            }
                        }
                    }));
                }
                //导出
                else if (select == 2)
                {
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate
                    {
                        PresentationSave(false, delegate (bool success)
                        {
                            PresentationSaveManager.ExportPresentation(PresentationDbModel);
                        });
                    }));
                }
                //关闭
                else if (select == 3)
                {
                    PresentationClose();
                }
                //导出大美课件
                else if (select == 4)
                {
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate
                    {
                        // The type is set to DaMei only for the export. The sequence is save,
                        // export, restore the old type, then save once more with the old type.
                        var oldType = Presentation.SpecialType;
                        Presentation.SpecialType = PresentationType.DaMei;
                        PresentationSave(false, delegate (bool success)
                        {
                            PresentationSaveManager.ExportPresentation(PresentationDbModel);
                            Presentation.SpecialType = oldType;
                            PresentationSave(false);
                        });
                    }));
                }
            }, new System.Windows.Point(5, 30));
        }
        //关闭课件操作
        public void PresentationClose()
        {
            //在等待同步中
            if (isBackHomeSyncing)
            {
                // A sync started by an earlier close is still pending, so this close only shows
                // the sync dialog, whose callback hides tips and loading and leaves for the home
                // or login page.
                SyncCoursewareDialogVM.Instance.Show(delegate
                {
                    TipManager.Hide();
                    LoadingManager.Hide();
                    //返回
                    if (UserInfo.IfLogin)
                    {
                        MainWindowVM.Instance.CurrentPage = PageType.HomePage;
                    }
                    else
                    {
                        MainWindowVM.Instance.CurrentPage = PageType.LoginPage;
                    }
                });
                return;
            }

            //导入是临时编辑课件
            bool ifTempEdit = PresentationDbModel.IsOutFile();

            //非导入进来的课件
            if (!ifTempEdit)
            {
                //如果课件源自网络获取的，拿到课件信息
                var info = PresentationDbCommand.QueryPresentationById(PresentationDbModel.sid);
                // For presentations in the local database, version and sync state are refreshed
                // before deciding what to ask.
                if (info != null && PresentationDbModel.sid == info.sid)
                {
                    PresentationDbModel.version = info.version;
                    PresentationDbModel.is_synchro = info.is_synchro;
                }
            }

            //检查是否还有没保存的内容或者没更新到网络的内容
            string content = "";

            // Unsaved changes come first: a content MD5 differing from the stored one, or a name
            // differing from oldName. Only without them is the unsynced question asked, and an
            // imported file is never asked about sync.
            if (presentation.contentMd5 != presentation.GetNewContentMd5() || oldName != PresentationDbModel.name)
                content = "是否保存对\"" + PresentationDbModel.name + "\"的更改";
            else if (PresentationDbModel.is_synchro == (int)PresentationSynchroEnum.NoSync && !ifTempEdit)
                content = "课件\"" + PresentationDbModel.name + "\"未同步到网络，是否立即同步？";

            if (!string.IsNullOrEmpty(content))
            {
                DialogManager.Show(content, "是", "否", delegate (ClickResult select)
                {
                    //保存  或者  同步
                    if (select == ClickResult.Yes)
                    {
                        PresentationSave(true, delegate (bool a)
                        {
                            //是网络的课件同步到网络
                            if (!ifTempEdit)
                            {
                                // Set before syncing so that closing again while the sync runs
                                // goes to the dialog branch at the top.
                                isBackHomeSyncing = true;

                                var oldPresentation = Presentation;
                                PresentationSync(true, delegate (bool b)
                                {
                                    // After the sync the page is left only if the user is still
                                    // editing the same Presentation object; if another was opened
                                    // meanwhile, nothing changes.
                                    if (MainWindowVM.Instance.CurrentPage == PageType.PreparePage && oldPresentation == Presentation)
                                    {
                                        SyncCoursewareDialogVM.Instance.Hide();

                                        MainWindowVM.Instance.CurrentPage = UserInfo.IfLogin ? PageType.HomePage : PageType.LoginPage;
                                    }
                                });
                            }
                            //本地的课件直接关闭
                            else
                            {
                                MainWindowVM.Instance.CurrentPage = UserInfo.IfLogin ? PageType.HomePage : PageType.LoginPage;
                            }
                        });
                    }
                    //关闭
                    else
                    {
                        // Answering no closes without saving.
                        MainWindowVM.Instance.CurrentPage = UserInfo.IfLogin ? PageType.HomePage : PageType.LoginPage;
                    }
                });
            }
            //直接关闭
            else
            {
                MainWindowVM.Instance.CurrentPage = UserInfo.IfLogin ? PageType.HomePage : PageType.LoginPage;
            }
        }

        //保存当前正在编辑的课件操作
        public void PresentationSave(bool ifShowLoading, Action<bool> finish = null)
        {
            if (ifShowLoading)
            {
                LoadingManager.Show("课件保存中...", false);
            }

            // The work runs after a 100 ms delay, so callers learn the outcome only through
            // finish.
            TimerHelper.Deley(100, delegate
            {
                if (!PresentationDbModel.IsOutFile())
                {
                    var info = PresentationDbCommand.QueryPresentationById(PresentationDbModel.sid);
                    if (info != null && PresentationDbModel.sid == info.sid)
                    {
                        PresentationDbModel.version = info.version;
                        PresentationDbModel.is_synchro = info.is_synchro;
                    }
                }

                //如果内容没有改变不保存
                var oldMd5 = presentation.contentMd5;
                var newMd5 = presentation.GetNewContentMd5();
                // An unchanged MD5 skips writing for ordinary presentations, while imported files
                // are written on every save.
                if (oldMd5 == newMd5 && !PresentationDbModel.IsOutFile())
                {
                    if (ifShowLoading)
                    {
                        LoadingManager.HideDelay("已保存");
                    }

                    if (finish != null)
                    {
                        finish(true);
                    }
                    return;
                }
                //课件无法保存
                if (string.IsNullOrEmpty(PresentationDbModel.unzip_path))
                {
                    // Without an unzip path nothing can be written, so finish gets false.
                    if (ifShowLoading)
                    {
                        LoadingManager.HideDelay("保存失败");
                    }

                    if (finish != null)
                    {
                        finish(false);
                    }
                    return;
                }

                //记录当前正在编辑的页面和它的缩略图
                PrepareEditorVM.Instance.UpdateThumbnail();
                // The current page's thumbnail and index are stored before writing, which is how
                // the next load restores the last page.
                presentation.lastPageIndex = SlideListVM.Instance.CurrentIndex;

                // After writing to the database and disk the name baseline is reset, so a rename
                // no longer counts as unsaved.
                PresentationSaveManager.SavePresentationToDbAndDist(PresentationDbModel, presentation);

                //记录最近一次的课件名称
                oldName = PresentationDbModel.name;

                //非导入的课件，保存完毕 ,完结       
                if (!PresentationDbModel.IsOutFile())
                {
                    if (ifShowLoading)
                    {
                        LoadingManager.HideDelay("课件保存成功");
                    }

                    if (finish != null)
                    {
                        finish(true);
                    }
                    return;

                }
                //导入的课件  且没有保存为趣教课件
                else if (string.IsNullOrEmpty(PresentationDbModel.zip_path))
                {
                    if (ifShowLoading) LoadingManager.Hide();

                    // A PPT conversion with no saved archive asks whether to export one. Finish
                    // gets true whether or not the user agrees, and an exported path becomes
                    // zip_path so later saves take the next branch.
                    DialogManager.Show("已编辑课件是由PPT临时转换生成的，是否要保存成趣教课件", "是", "否", delegate (ClickResult select)
                    {
                        if (select == ClickResult.Yes)
                        {
                            string path = PresentationSaveManager.ExportPresentation(PresentationDbModel);

                            PresentationDbModel.zip_path = path;
                        }
                        if (finish != null)
                        {
                            finish(true);
                        }
                    });
                    return;
                }
                //导入的课件  已经保存为了趣教课件
                else
                {
                    if (!string.IsNullOrEmpty(PresentationDbModel.zip_path) && FileManager.IsFileExist(presentationDbModel.zip_path))
                    {
                        // The archive is rewritten at its existing path and OutMessage reports the
                        // result, while finish(true) is called right after the export call.
                        PresentationSaveManager.ExportQjFileToZip(PresentationDbModel, PresentationDbModel.zip_path, OutMessage);

                        if (finish != null)
                        {
                            finish(true);
                        }
                    }
                    //保存的课件文件已不在
                    else
                    {
                        // The archive path no longer exists on disk, so the save reports false.
                        if (ifShowLoading)
                        {
                            LoadingManager.HideDelay("保存失败");
                        }

                        if (finish != null)
                        {
                            finish(false);
                        }
                    }
                    return;
                }
            });
        }

        void OutMessage(bool result, string message)
        {
            if (result)
            {
                LoadingManager.HideDelay("课件保存成功");
            }
            else
            {
                // This text is the system message for a file held by another process; it is
                // replaced with a tip that the courseware file is in use, and any other message is
                // shown as is.
                if (message == "另一个进程正在使用此文件，因此该进程无法访问此文件。")
                {
                    LoadingManager.HideDelay("课件文件被其它程序占用，课件保存失败");
                }
                else
                {
                    LoadingManager.HideDelay(message);
                }
            }
        }

        //同步正在编辑的课件操作
        public void PresentationSync(bool ifShowLoading, Action<bool> finish = null, Action update = null)
        {
            if (ifShowLoading)
            {
                LoadingManager.Show("课件同步中...", false);
            }
            // The loading tip closes with a success or retry message before finish receives the
            // result; update is forwarded as SyncChange's second callback.
            CoursewareSyncManager.SyncChange(PresentationDbModel, delegate (bool success)
             {
                 if (ifShowLoading)
                 {
                     LoadingManager.HideDelay(success ? "同步完成" : "同步失败，请重试");
                 }
                 if (finish != null)
                 {
                     finish(success);
                 }
             }, delegate
             {
                 if (update != null)
                 {
                     update();
                 }
             });
        }
    }
}
