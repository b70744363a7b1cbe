/*
 * Drives a folder-style list of the user's coursewares and courseware groups, backed by a local
 * database and synchronised with a server. Assigning CurrentPresentationGroup reloads ItemList
 * from PresentationDbCommand and sorts it with groups first. That reload can also pull updates
 * through CoursewareUpdateManager, while a stack of opened groups feeds the breadcrumb list.
 * Single-item and multi-select commands check network reachability, call CoursewareSyncManager and
 * remove rows from ItemList only in its success callbacks. Imports unzip a package or parse a PPT,
 * write the model to the database, insert it into the list and sync it.
 */
using fastJSON;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using QRCoder;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Threading;

namespace DalviTra
{
    public class UserCoursewareVM : BaseVM
    {

        /// <summary>
        /// Context-menu labels in display order. MenuCommand dispatches on these exact strings, and
        /// SetMenuList uses each label's index here to put a hidden entry back in place.
        /// </summary>
        static readonly List<string> MENULIST = new List<string>() { "打开", "创建副本", "重命名", "复制", "移动", "删除", "导出课件" };
        /// <summary>
        /// Column header labels. Their positions 0, 1 and 2 are the indices that SortCommand parses
        /// and that ReSortList maps to name, update time and size.
        /// </summary>
        static readonly List<string> COLUMHEADERLSIT = new List<string>() { "课件名", "更新时间", "大小" };
        /// <summary>
        /// Labels for the per-item "more" popup; the constructor gives them 1-based string ids in
        /// this order.
        /// </summary>
        static readonly List<string> MORELIST = new List<string>() { "同步到学校公共库", "上传到公共课件库" };

        /// <summary>
        /// Points at whichever instance was constructed most recently, so other code can reach this
        /// view model without holding a reference.
        /// </summary>
        public static UserCoursewareVM Instance;
        /// <summary>
        /// Time and row index of the previous single click, which OnSingleClick compares against to
        /// detect a double click; lastIndex -1 means no click is pending.
        /// </summary>
        long lastClickTime = 0;
        int lastIndex = -1; 
        /// <summary>
        /// While true, setting IsCheckedAll only mirrors the current checks, and OnCheckAllChanged
        /// leaves every item's IsSelect untouched.
        /// </summary>
        bool isManualCheck = false;//是否手动勾选

        /// <summary>
        /// Builds the menu, "more" and header lists from the static labels, each header 200 wide
        /// and descending, then subscribes to the four message ids that ProcessEvent handles.
        /// </summary>
        public UserCoursewareVM()
        {
            Instance = this;
            // ItemList is created here and never replaced by this class; reloads clear and refill
            // the same collection.
            ItemList = new ObservableCollection<PresentitionItemBaseModel>();
            RightMenuList = new ObservableCollection<RightMenuItemModel>();
            ColumHeaderList = new List<ColumnHeaderData>();
            MoreList = new List<ComboxItemModel>();
            for (int i = 0; i < MENULIST.Count; i++)
            {
                RightMenuList.Add(new RightMenuItemModel() { Id = (i + 1).ToString(), Name = MENULIST[i] });
            }
            for (int i = 0; i < MORELIST.Count; i++)
            {
                MoreList.Add(new ComboxItemModel() { Id = (i + 1).ToString(), Name = MORELIST[i] });
            }
            for (int i = 0; i < COLUMHEADERLSIT.Count; i++)
            {
                ColumHeaderList.Add(new ColumnHeaderData() { Name = COLUMHEADERLSIT[i], Width = 200, OrderMode = SortEnum.DESC });
            }

            Register(new List<ushort>()
            {
                MessageIds.UIEVENT_USERCOURSEWARE_HIDE_RIGHTMEU,
                MessageIds.UIEVENT_USERCOURSEWARE_RESZIE_HEADLIST,
                MessageIds.UIEVENT_USERCOURSEWARE_ADD_FROM_OUTSIDE_PATH,
                MessageIds.UIEVENT_IMPORT_PPT_FILE_SUCEED
            });
        }


        /// <summary>
        /// Runs after the base handler. It hides the menu, resizes the columns, or imports a
        /// package or a parsed PPT into the current group; both imports are skipped while no group
        /// is set.
        /// </summary>
        public override void ProcessEvent(MsgBase msg)
        {
            base.ProcessEvent(msg);
            switch (msg.msgId)
            {
                case MessageIds.UIEVENT_USERCOURSEWARE_HIDE_RIGHTMEU:
                    IsShowMenu = false;
                    break;
                case MessageIds.UIEVENT_USERCOURSEWARE_RESZIE_HEADLIST:
                    // msg.data must be a boxed Size; any other type makes this cast throw.
                    Size size = (Size)msg.data;
                    // Widths are split 65/25/10 percent only when exactly three headers exist, so
                    // a width of 1000 gives 650, 250 and 100. The changes are made in place on the
                    // existing header objects, then the whole list property is announced again.
                    if (ColumHeaderList?.Count == 3)
                    {
                        ColumHeaderList[0].Width = size.Width * 0.65;
                        ColumHeaderList[1].Width = size.Width * 0.25;
                        ColumHeaderList[2].Width = size.Width * 0.1;
                        RaisePropertyChanged(() => ColumHeaderList);
                    }
                    break;
                case MessageIds.UIEVENT_USERCOURSEWARE_ADD_FROM_OUTSIDE_PATH:
                    string path = msg.data as string;
                    if (CurrentPresentationGroup != null)
                    {
                        // The file name without its extension becomes the courseware name, so
                        // "lesson.zip" is listed as "lesson".
                        AddPresentationFromOutside(path, CurrentPresentationGroup, Path.GetFileNameWithoutExtension(path));
                    }
                    break;
                case MessageIds.UIEVENT_IMPORT_PPT_FILE_SUCEED:

                    string pptPath = msg.data as string;
                    if (CurrentPresentationGroup != null)
                    {
                        // Each PPT import gets a fresh folder, which AddPresentationFromPPT stores
                        // as the model's unzip_path.
                        string unzipPath = FileManager.CreateNewPresentationPath();
                        AddPresentationFromPPT(pptPath, unzipPath);
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Inserts the model just before the first non-group entry, making it the first courseware
        /// after all groups. With [G1, G2, P1] it lands at index 2; with only groups or an empty
        /// list it is appended.
        /// </summary>
        public void InsertNewPresentation(PresentationDbModel model)
        {
            for(int i = 0; i < ItemList.Count; i++)
            {
                if (!ItemList[i].IfGroup)
                {
                    ItemList.Insert(i, model);
                    return;
                }
            }
            ItemList.Add(model);
        }

        Visibility isShow = Visibility.Hidden;
        public Visibility IsShow
        {
            get { return isShow; }
            set
            {
                isShow = value;
                RaisePropertyChanged(() => IsShow);
            }
        }
        /// <summary>
        /// Index into ColumHeaderList of the column ReSortList sorts by; 1 is the update-time
        /// column.
        /// </summary>
        int currentHeaderIndex = 1;
        /// <summary>
        /// Makes the view visible and resets sorting to update time, newest first. With no current
        /// group, assigning the root model triggers the setter's reload. Otherwise the reload with
        /// a web update is started here, because the setter would not react to the same object.
        /// </summary>
        public void Show()
        {
            IsShow = Visibility.Visible;
            currentHeaderIndex = 1;
            // Only column 1 is marked IsSort here; the flags on the other columns keep whatever
            // they held.
            ColumHeaderList[currentHeaderIndex].IsSort = true;
            ColumHeaderList[currentHeaderIndex].OrderMode = SortEnum.DESC;
            if (CurrentPresentationGroup == null)
            {
                // The root is represented by a model with id 0 whose parent is
                // WebConfig.INVALID_INDEX; it is built fresh each time and not read from the
                // database.
                CurrentPresentationGroup = new PresentationGroupDbModel() { id = 0, parent_id = WebConfig.INVALID_INDEX };
            }
            else
            {
                RefreshPresentationItemList(true);
            }
        }

        public void Hide()
        {
            IsShow = Visibility.Hidden;
        }


        PresentationGroupDbModel currentPresentationGroup;
        /// <summary>
        /// Assigning a different group object reloads the list and requests a web update. The value
        /// must not be null, because its id is read. The comparison is by reference, so a freshly
        /// queried copy of the current group still triggers a reload.
        /// </summary>
        public PresentationGroupDbModel CurrentPresentationGroup
        {
            get { return currentPresentationGroup; }
            set
            {
                if (currentPresentationGroup != value)
                {
                    currentPresentationGroup = value;
                    RaisePropertyChanged(() => CurrentPresentationGroup);
                    // After the first assignment, Back is enabled exactly when the group is not
                    // the root (id 0); before that, isCanBack starts as true.
                    IsCanBack = currentPresentationGroup.id != 0;
                    RefreshPresentationItemList(true);
                }
            }
        }

        ObservableCollection<PresentitionItemBaseModel> itemList;
        public ObservableCollection<PresentitionItemBaseModel> ItemList
        {
            get { return itemList; }
            set
            {
                itemList = value;
                RaisePropertyChanged(() => ItemList);
            }
        }


        /// <summary>
        /// Shows or hides one context-menu entry for the selected item, which must be non-null. A
        /// group loses the entry, while a courseware gets it back at its MENULIST index, clamped to
        /// the last position. After a group hid 创建副本, 复制 and 导出课件, the list is 打开, 重命名, 移动, 删除.
        /// Restoring puts 创建副本 at 1 and 复制 at 3, and clamps 导出课件 (index 6) to 5, just before 删除.
        /// </summary>
        private void SetMenuList(string name)
        {
            if (SelectPresententionItem.IfGroup)
            {
                var item = RightMenuList.FirstOrDefault(p => p.Name.Equals(name));
                if (item != null)
                {
                    RightMenuList.Remove(item);
                }
            }
            else
            {
                var item = RightMenuList.FirstOrDefault(p => p.Name.Equals(name));
                if (item == null)
                {
                    int index = MENULIST.IndexOf(name);
                    if (index > RightMenuList.Count - 1)
                    {
                        index = RightMenuList.Count - 1;
                    }
                    if (index < 0)
                    {
                        return;
                    }
                    // Reinserted entries carry only a Name and no Id; MenuCommand dispatches on
                    // Name, so the action chosen does not depend on the Id.
                    RightMenuList.Insert(index, new RightMenuItemModel() { Name = name });
                }
            }
        }

        //更新列表
        public void RefreshPresentationItemList(bool ifNeedUpdateFromWeb = false)
        {
            // Clearing SearchText first leaves search mode, and if it held text, its setter starts
            // a second reload without the web flag. The rebuild below runs only after a 50 delay
            // through TimerHelper.Deley, so the list still shows the old rows when this method
            // returns.
            SearchText = string.Empty;
            TimerHelper.Deley(50, () =>
            {
                // Groups are added before coursewares; ReSortList then sorts each kind and puts
                // the groups first again.
                ItemList.Clear();
                var groupList = PresentationDbCommand.QueryPresentationGroupByParentId(CurrentPresentationGroup.id);
                if (groupList != null)
                {
                    foreach (var model in groupList)
                    {
                        ItemList.Add(model);
                    }
                }

                var presentationList = PresentationDbCommand.QueryPresentationByGroupId(CurrentPresentationGroup.id);
                if (presentationList != null)
                {
                    foreach (var model in presentationList)
                    {
                        // A stored size of 0 means the folder has not been measured yet. Its byte
                        // length is converted to whole kilobytes, with a minimum of 1, and written
                        // back to the database. For example, 5000 bytes give 5000 / 1024 = 4, and
                        // anything up to 1024 bytes gives 1.
                        if (model.size == 0)
                        {
                            long size = FileManager.GetDirectoryLength(model.unzip_path);
                            if (size <= 1024)
                            {
                                model.size = 1;
                            }
                            else
                            {
                                model.size = (int)(size / 1024);
                            }
                            PresentationDbCommand.UpdatePresentaionToDb(model, false);
                        }
                        ItemList.Add(model);
                    }
                }
                // The reload replaces the row objects, so the previous single selection is
                // cleared.
                SelectPresententionItem = null;
                ReSortList();
                if (ifNeedUpdateFromWeb)
                {
                    // Web updates are throttled: one starts only when more than 2 units of
                    // TimeHelper.GetTimeStamp(true) have passed since the last. A successful
                    // update reloads once more without the web flag, so that reload cannot start
                    // another fetch.
                    long time = TimeHelper.GetTimeStamp(true);
                    if (time - lastRefreshTime > 2)
                    {
                        lastRefreshTime = time;
                        CoursewareUpdateManager.UpdateListInfo(CurrentPresentationGroup.id, (ifSuccess) =>
                        {
                            if (ifSuccess)
                            {
                                RefreshPresentationItemList();
                            }
                        });
                    }
                }

            });

        }
        /// <summary>
        /// Time of the last web update started by RefreshPresentationItemList, in
        /// GetTimeStamp(true) units; 0 lets the first request through.
        /// </summary>
        long lastRefreshTime = 0;
        public RelayCommand BackCommand
        {
            get
            {
                return backCommand ?? (backCommand = new RelayCommand(BackToParentGroup));
            }
        }

        /// <summary>
        /// Goes up one level and does nothing at the root. It pops the breadcrumb, then either
        /// builds the root model when the parent id is 0 or loads the parent group by id. If that
        /// query returns null, the current group is kept.
        /// </summary>
        void BackToParentGroup()
        {
            if (CurrentPresentationGroup.id == 0)
            {
                return;
            }
            PopPath();
            if (CurrentPresentationGroup.parent_id == 0)
            {
                CurrentPresentationGroup = new PresentationGroupDbModel() { id = 0, parent_id = WebConfig.INVALID_INDEX };
            }
            else
            {
                var model = PresentationDbCommand.QueryPresentationGroupById(CurrentPresentationGroup.parent_id);

                if (model != null)
                {
                    CurrentPresentationGroup = model;
                }
            }

        }

        RelayCommand backCommand;

        RelayCommand refreshCommand;
        public RelayCommand RefreshCommand
        {
            get
            {
                // Empties the list at once, then after a further 100 delay reloads with a web
                // update; the throttle in RefreshPresentationItemList still applies.
                return refreshCommand ?? (refreshCommand = new RelayCommand(() =>
                {
                    ItemList.Clear();
                    TimerHelper.Deley(100, () =>
                    {
                        RefreshPresentationItemList(true);
                    });

                }));
            }
        }

        bool isCanBack = true;
        public bool IsCanBack
        {
            get
            {
                return isCanBack;
            }
            set
            {
                if (isCanBack != value)
                {
                    isCanBack = value;
                    RaisePropertyChanged(() => IsCanBack);
                }
            }
        }

        /// <summary>
        /// Groups entered through OnOpen, with the root excluded and the current group on top.
        /// PushPath, PopPath and PeekPath each rebuild PathNaviList after changing it.
        /// </summary>
        readonly Stack<PresentationGroupDbModel> pathstack = new Stack<PresentationGroupDbModel>();
        private ObservableCollection<PresentationGroupDbModel> pathNaviList = new ObservableCollection<PresentationGroupDbModel>();
        public ObservableCollection<PresentationGroupDbModel> PathNaviList
        {
            get { return pathNaviList; }
            set
            {
                pathNaviList = value;
                RaisePropertyChanged(() => PathNaviList);
            }
        }
        RelayCommand<PresentationGroupDbModel> naviCommand;
        public RelayCommand<PresentationGroupDbModel> NaviCommand
        {
            get
            {
                // Breadcrumb click: trims the stack down to the clicked group and makes that group
                // current, which reloads the list.
                return naviCommand ?? (naviCommand = new RelayCommand<PresentationGroupDbModel>((path) =>
                {
                    CurrentPresentationGroup = PeekPath(path);
                }));
            }
        }

        private void PushPath(PresentationGroupDbModel db)
        {
            pathstack.Push(db);

            // A Stack enumerates from the top, so Reverse yields the outermost group first: after
            // pushing A, B and C, the breadcrumb reads A, B, C.
            PathNaviList = new ObservableCollection<PresentationGroupDbModel>(pathstack.Reverse().ToArray());
        }

        private PresentationGroupDbModel PopPath()
        {
            // With nothing pushed, null is returned and the breadcrumb is left unchanged.
            if (pathstack.Count == 0)
            {
                return null;
            }
            PresentationGroupDbModel db = pathstack.Pop();

            PathNaviList = new ObservableCollection<PresentationGroupDbModel>(pathstack.Reverse().ToArray());

            return db;
        }

        /// <summary>
        /// Pops entries until the group whose id matches db's id is on top, then returns it while
        /// leaving it on the stack. Matching is by id, not by reference. With A, B, C and db = A,
        /// both C and B are popped. db must be on the stack, because Peek on an emptied stack
        /// throws.
        /// </summary>
        private PresentationGroupDbModel PeekPath(PresentationGroupDbModel db)
        {
            if (pathstack.Count == 0)
            {
                return null;
            }
            while (pathstack.Peek().id != db.id)
            {
                pathstack.Pop();
            }

            PathNaviList = new ObservableCollection<PresentationGroupDbModel>(pathstack.Reverse().ToArray());
            return pathstack.Peek();
        }
        #region 右边弹出菜单

        /// <summary>
        /// The item that single-item actions and the context menu act on. Each reload and each
        /// switch of edit mode sets it to null.
        /// </summary>
        PresentitionItemBaseModel selectPresententionItem;
        public PresentitionItemBaseModel SelectPresententionItem
        {
            get { return selectPresententionItem; }
            set
            {
                selectPresententionItem = value;
                RaisePropertyChanged(() => SelectPresententionItem);
            }
        }

        /// <summary>
        /// Detects a double click: a second click on the same row, less than 300
        /// GetTimeStamp(false) units after the first, opens it and resets the pending state. Any
        /// other click only records its time and row. OnOpen acts on SelectPresententionItem, not
        /// on the item passed in here.
        /// </summary>
        void OnSingleClick(PresentitionItemBaseModel item)
        {
            long timestamp = TimeHelper.GetTimeStamp(false);
            int index = ItemList.IndexOf(item);
            if (index < 0)
            {
                return;
            }
            long time = timestamp - lastClickTime;
            // The time > 0 test also rejects a clock that has not advanced between the two clicks.
            if (time > 0 && time < 300 && lastIndex == index)
            {
                lastIndex = -1;
                lastClickTime = 0;
                OnOpen();
            }
            else
            {
                lastClickTime = timestamp;
                lastIndex = index;
            }
        }

        /// <summary>
        /// Plays coursewares only; groups are ignored. Passing true for ifPlayModel makes
        /// OpenPresentation switch to the play page instead of the prepare page.
        /// </summary>
        void OnPlay()
        {
            if (!SelectPresententionItem.IfGroup)
            {
                OpenPresentation(SelectPresententionItem as PresentationDbModel, true, LoadingDialogVM.LoadingType.Open);
            }
        }


        /// <summary>
        /// A group is entered: it becomes current, which reloads the list, and is then pushed onto
        /// the breadcrumb stack. A courseware is first brought up to date and then opened on the
        /// prepare page.
        /// </summary>
        void OnOpen()
        {
            if (SelectPresententionItem == null)
                return;
            if (SelectPresententionItem.IfGroup)
            {
                CurrentPresentationGroup = SelectPresententionItem as PresentationGroupDbModel;
                PushPath(CurrentPresentationGroup);
            }
            else
            {
                OpenPresentation(SelectPresententionItem as PresentationDbModel, false, LoadingDialogVM.LoadingType.Open);
            }
        }

        /// <summary>
        /// Opens the row's "more" popup; OnSyncMore is what closes it again.
        /// </summary>
        void OnMore()
        {
            if (!SelectPresententionItem.IsShowMorePopup)
            {
                SelectPresententionItem.IsShowMorePopup = true;
            }
        }

        void OnSyncMore(string id)
        {
            SelectPresententionItem.IsShowMorePopup = false;
        }




        /// <summary>
        /// Moves one item after the user picks a target group. The dialog receives a one-element id
        /// list: the selected group's own id, or the current group's id for a courseware.
        /// </summary>
        void OnMoveEvent()
        {
            if (SelectPresententionItem == null)
            {
                Console.WriteLine("当前未选中课件");
                return;
            }
            int index = ItemList.IndexOf(SelectPresententionItem);
            if (index < 0)
            {
                return;
            }
            int groupId = ItemList[index].IfGroup ? (ItemList[index] as PresentationGroupDbModel).id : CurrentPresentationGroup.id;
            PresentitionItemBaseModel moveItem = SelectPresententionItem;
            CopyOrMoveVM.Instance.Show(CopyOrMoveVM.DialogActionType.Move, (group) =>
            {
                if (moveItem.IfGroup)
                {
                    // The item is looked up again by id (or by sid below), so the lookup finds the
                    // current row object even after a reload. If the item is no longer listed,
                    // nothing is moved.
                    var item = ItemList.FirstOrDefault(p => p is PresentationGroupDbModel && (p as PresentationGroupDbModel).id == (moveItem as PresentationGroupDbModel).id);
                    if (item != null)
                    {
                        MovePresentationGroup(item as PresentationGroupDbModel, group);
                    }
                }
                else
                {
                    var item = ItemList.FirstOrDefault(p => p is PresentationDbModel && (p as PresentationDbModel).sid == (moveItem as PresentationDbModel).sid);
                    if (item != null)
                    {
                        MovePresentation((item as PresentationDbModel), group);
                    }
                }
            }, new List<int>() { groupId });
        }

        /// <summary>
        /// Copies one courseware into a chosen group after first bringing it up to date. Groups are
        /// refused with a console message. The dialog opens whenever a local unzip_path exists
        /// after the update, regardless of the update's success flag.
        /// </summary>
        void OnCopyEvent()
        {
            if (SelectPresententionItem == null)
            {
                Console.WriteLine("当前未选中课件");
                return;
            }
            int index = ItemList.IndexOf(SelectPresententionItem);
            if (index < 0)
            {
                return;
            }

            PresentitionItemBaseModel copyItem = SelectPresententionItem;
            if (copyItem.IfGroup)
            {
                Console.WriteLine("课件组无法复制");
                return;
            }
            PresentationDbModel dbModel = copyItem as PresentationDbModel;
            if (dbModel != null)
            {
                //先获取最新版本
                CheckIfHaveNew(dbModel, LoadingDialogVM.LoadingType.Copy, (success) =>
                {
                    if (!string.IsNullOrEmpty(dbModel.unzip_path))
                    {
                        //目前只能复制课件，暂时没有复制课件组需求
                        CopyOrMoveVM.Instance.Show(CopyOrMoveVM.DialogActionType.Copy, (group) =>
                        {
                            // CopyToPresentation signals failure by returning false, in which case
                            // no tip is shown.
                            if (CopyToPresentation(dbModel, group))
                            {
                                TipManager.Tips("复制课件成功");
                            }
                        }, null);
                    }
                });
            }

        }

        /// <summary>
        /// Exports the selected courseware. SetMenuList hides this entry while a group is selected.
        /// After the update, the package is exported only if a local folder exists; otherwise a tip
        /// reports that it is missing.
        /// </summary>
        void OnExportCourse()
        {
            PresentationDbModel model = SelectPresententionItem as PresentationDbModel;
            CheckIfHaveNew(model, LoadingDialogVM.LoadingType.Export, (success) =>
            {
                if (!string.IsNullOrEmpty(model.unzip_path))
                {
                    PresentationSaveManager.ExportPresentation(model);
                }
                else
                {
                    TipManager.Tips("导出失败，本地不存在");
                }

            });
        }


        /// <summary>
        /// Asks for confirmation, then deletes the captured row as a group or a courseware. The row
        /// is captured before the dialog opens, so a later change of selection does not change what
        /// is deleted.
        /// </summary>
        void OnDelete()
        {
            int index = ItemList.IndexOf(SelectPresententionItem);
            if (index < 0)
            {
                return;
            }
            PresentitionItemBaseModel deleteItem = ItemList[index];
            ConfirmDialogVM.Instance.Show(this, "确认删除所选文件/文件夹吗？", (obj, res) =>
              {
                  // The callback acts only when its first argument has this class's exact type,
                  // matching the owner passed to Show above.
                  if (obj.GetType() == this.GetType())
                  {
                      if (res)
                      {
                          if (deleteItem.IfGroup)
                          {
                              DeletePresentationGroup(deleteItem as PresentationGroupDbModel);
                          }
                          else
                          {
                              DeletePresentation(deleteItem as PresentationDbModel);
                          }

                      }
                  }
              });
        }

        void OnRename()
        {
            if (SelectPresententionItem != null)
            {
                int index = ItemList.IndexOf(SelectPresententionItem);
                if (index < 0)
                {
                    return;
                }
                // Puts the row into its new-name state. SaveCommand leaves that state by syncing
                // the typed name, or by restoring the row when the name is left empty.
                ItemList[index].IsNew = true;
            }
        }

        /// <summary>
        /// Duplicates the selected courseware in the current group after updating it. The row index
        /// is captured first. The copy is then inserted at that index on the dispatcher, which
        /// pushes the original down one row, and is selected in its new-name state, as after a
        /// rename.
        /// </summary>
        void CreateCopyFile()
        {
            if (SelectPresententionItem != null)
            {
                int index = ItemList.IndexOf(SelectPresententionItem);
                PresentationDbModel model = SelectPresententionItem as PresentationDbModel;
                if (model != null)
                {
                    CheckIfHaveNew(model, LoadingDialogVM.LoadingType.Copy, (success) =>
                    {
                        if (!string.IsNullOrEmpty(model.unzip_path))
                        {
                            AsynHelper.AsynDo(() =>
                            {
                                // CopyPresentation saves the new model to the database and queues
                                // the folder copy on the dispatcher; if that copy fails, it
                                // removes the model from the list and the database again.
                                PresentationDbModel newModel = CopyPresentation(model);
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                                {
                                    ItemList.Insert(index, newModel);
                                    ItemList[index].IsNew = true;
                                    SelectPresententionItem = ItemList[index];
                                }));
                            });
                        }
                    });
                }
            }
        }
        #endregion

        #region 搜索


        string searchText;
        /// <summary>
        /// A non-empty value replaces the list with name matches, and clearing it reloads the
        /// current group. Only a real change acts, so assigning the same text twice searches once.
        /// </summary>
        public string SearchText
        {
            get
            {
                return searchText;
            }
            set
            {
                if (searchText != value)
                {
                    searchText = value;
                    RaisePropertyChanged(() => SearchText);
                    if (!string.IsNullOrEmpty(searchText))
                    {
                        OnSearchChanged(searchText);
                    }
                    else
                    {
                        RefreshPresentationItemList();
                    }

                }
            }
        }

        /// <summary>
        /// The query receives only the filter text, with no group id, and the results are added in
        /// query order without ReSortList.
        /// </summary>
        void OnSearchChanged(string filterString)
        {
            if (!string.IsNullOrEmpty(filterString))
            {
                var list = PresentationDbCommand.QueryPresentationByName(filterString);
                ItemList.Clear();
                foreach (var model in list)
                {
                    ItemList.Add(model);
                }
            }
        }
        #endregion

        #region 多选

        bool isEdit;
        /// <summary>
        /// Entering or leaving multi-select clears every check, except that the currently selected
        /// row becomes checked; the single selection is then cleared. With P2 selected, turning
        /// edit mode on leaves only P2 checked.
        /// </summary>
        public bool IsEdit
        {
            get { return isEdit; }
            set
            {
                if (isEdit != value)
                {
                    isEdit = value;
                    RaisePropertyChanged(() => IsEdit);
                    foreach (var item in ItemList)
                    {
                        item.IsSelect = false;
                        if (item == SelectPresententionItem)
                        {
                            item.IsSelect = true;
                        }
                    }
                    SelectPresententionItem = null;
                }
            }
        }

        bool isCheckedAll;

        public bool IsCheckedAll
        {
            get { return isCheckedAll; }
            // A real change runs OnCheckAllChanged, which does nothing while isManualCheck is set.
            set
            {
                if (isCheckedAll != value)
                {
                    isCheckedAll = value;
                    RaisePropertyChanged(() => IsCheckedAll);
                    OnCheckAllChanged();
                }
            }
        }

        /// <summary>
        /// A new list is built from the IsSelect flags on every read, so each access reflects the
        /// checks at that moment.
        /// </summary>
        public List<PresentitionItemBaseModel> MultiList
        {
            get
            {
                var list = ItemList.Where(p => p.IsSelect);
                if (list == null)
                {
                    return null;
                }
                return list.ToList();
            }
        }

        /// <summary>
        /// Applies the select-all box to the rows unless the change came from a manual check.
        /// Checking marks every unchecked row. Unchecking clears all checks, and when no row was
        /// checked it also clears the single selection.
        /// </summary>
        void OnCheckAllChanged()
        {
            if (!isManualCheck)
            {
                if (IsCheckedAll == true)
                {
                    // With 3 rows and 1 checked, count is 1, which differs from 3, so the other 2
                    // rows become checked.
                    int count = ItemList.Count(p => p.IsSelect);
                    if (count != ItemList.Count)
                    {
                        foreach (var item in ItemList)
                        {
                            if (!item.IsSelect)
                            {
                                item.IsSelect = true;
                            }
                        }
                    }
                }
                else
                {
                    // Here count is the number of unchecked rows: with 3 rows and 2 checked it is
                    // 1, so the checked rows are cleared.
                    int count = ItemList.Count(p => !p.IsSelect);
                    if (count != ItemList.Count)
                    {
                        foreach (var item in ItemList)
                        {
                            if (item.IsSelect)
                            {
                                item.IsSelect = false;
                            }
                        }
                    }
                    //防止先都选中，然后反选
                    if (count == ItemList.Count)
                    {
                        SelectPresententionItem = null;
                    }
                }
            }
        }


        /// <summary>
        /// Bulk delete after confirmation. Checked rows are read again through MultiList inside the
        /// callback and split by kind. Coursewares and groups go out in separate SyncRecycle calls,
        /// and each call's success removes only its own rows, so one kind can be deleted while the
        /// other fails. Reachability is checked only after the user confirms.
        /// </summary>
        void OnMulitDelete()
        {
            if (MultiList != null && MultiList.Count > 0)
            {
                ConfirmDialogVM.Instance.Show(this, "确认删除所选文件/文件夹吗？", (obj, res) =>
                {
                    if (obj.GetType() == this.GetType())
                    {
                        if (res)
                        {
                            //要区分课件和课件组
                            List<PresentationDbModel> modelList = new List<PresentationDbModel>();
                            List<PresentationGroupDbModel> groupList = new List<PresentationGroupDbModel>();
                            MultiList.ForEach(item =>
                            {
                                if (item.IfGroup)
                                {
                                    groupList.Add(item as PresentationGroupDbModel);
                                }
                                else
                                {
                                    modelList.Add(item as PresentationDbModel);
                                }
                            });
                            if (!HttpHelper.IfNetworkReachable())
                            {
                                TipManager.Tips("删除失败，请检查网络后重试");
                                return;
                            }
                            if (modelList.Count > 0)
                            {
                                CoursewareSyncManager.SyncRecycle(modelList, (success, msg) =>
                                {
                                    if (success)
                                    {
                                        foreach (var model in modelList)
                                        {
                                            // Coursewares are matched by sid and groups by id, so
                                            // rows are found even if a reload has replaced the
                                            // objects in ItemList.
                                            var listItem = ItemList.FirstOrDefault(p => p is PresentationDbModel && (p as PresentationDbModel).sid == model.sid);
                                            if (listItem != null)
                                            {
                                                ItemList.Remove(listItem);
                                            }
                                            else
                                            {
                                                Console.WriteLine("UI上未找到此课件，删除失败");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        TipManager.Tips($"删除失败，{msg}");
                                    }
                                }, 1);
                            }
                            if (groupList.Count > 0)
                            {
                                CoursewareSyncManager.SyncRecycle(groupList, (success, msg) =>
                                {
                                    if (success)
                                    {
                                        foreach (var groupModel in groupList)
                                        {
                                            var listItem = ItemList.FirstOrDefault(p => p is PresentationGroupDbModel && (p as PresentationGroupDbModel).id == groupModel.id);
                                            if (listItem != null)
                                            {
                                                ItemList.Remove(listItem);
                                            }
                                            else
                                            {
                                                Console.WriteLine("UI上未找到此课件组，删除失败");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        TipManager.Tips($"删除失败，{msg}");
                                    }
                                }, 1);
                            }
                        }
                    }
                });
            }
            else
            {
                TipManager.Tips("请勾选要删除的课件");
            }
        }

        /// <summary>
        /// Bulk move. Checked rows are copied before the dialog opens, so checks changed while it
        /// is open do not alter the move. The ids of the checked groups are passed to the dialog.
        /// Coursewares and groups are then sent in separate SyncMove calls to the chosen group, and
        /// each call's success removes its own rows.
        /// </summary>
        void OnMulitMove()
        {
            List<PresentitionItemBaseModel> list = new List<PresentitionItemBaseModel>();
            list.AddRange(MultiList?.ToList());
            if (list != null && list.Count > 0)
            {
                List<int> groupIdList = new List<int>();
                foreach (var item in list)
                {
                    if (item.IfGroup)
                    {
                        //只有课件组才可能为自身目录，所以groupIdList里放入的id不可能为课件id
                        groupIdList.Add((item as PresentationGroupDbModel).id);
                    }
                }
                CopyOrMoveVM.Instance.Show(CopyOrMoveVM.DialogActionType.Move, (group) =>
                {
                    //要区分课件和课件组
                    List<PresentationDbModel> modelList = new List<PresentationDbModel>();
                    List<PresentationGroupDbModel> groupList = new List<PresentationGroupDbModel>();
                    list.ForEach(item =>
                    {
                        if (item.IfGroup)
                        {
                            groupList.Add(item as PresentationGroupDbModel);
                        }
                        else
                        {
                            modelList.Add(item as PresentationDbModel);
                        }
                    });
                    if (!HttpHelper.IfNetworkReachable())
                    {
                        TipManager.Tips("移动失败，请检查网络后重试");
                        return;
                    }
                    if (modelList.Count > 0)
                    {
                        CoursewareSyncManager.SyncMove(modelList, group.id, (success) =>
                        {
                            if (success)
                            {
                                foreach (var model in modelList)
                                {
                                    var listItem = ItemList.FirstOrDefault(p => p is PresentationDbModel && (p as PresentationDbModel).sid == model.sid);
                                    if (listItem != null)
                                    {
                                        ItemList.Remove(listItem);
                                    }
                                    else
                                    {
                                        Console.WriteLine("UI上未找到此课件，移动失败");
                                    }
                                }
                            }
                            else
                            {
                                TipManager.Tips("课件移动失败");
                            }
                        });
                    }
                    if (groupList.Count > 0)
                    {
                        CoursewareSyncManager.SyncMove(groupList, group.id, (success) =>
                        {
                            if (success)
                            {
                                foreach (var model in groupList)
                                {
                                    var listItem = ItemList.FirstOrDefault(p => p is PresentationGroupDbModel && (p as PresentationGroupDbModel).id == model.id);
                                    if (listItem != null)
                                    {
                                        ItemList.Remove(listItem);
                                    }
                                    else
                                    {
                                        Console.WriteLine("UI上未找到此课件组，移动失败");
                                    }
                                }
                            }
                            else
                            {
                                TipManager.Tips("课件组移动失败");
                            }
                        });
                    }
                    
                }, groupIdList);

            }
            else
            {
                TipManager.Tips("请勾选要移动的课件");
            }
        }

        #endregion

        RelayCommand newFileCommand;
        public RelayCommand NewFileCommand
        {
            get
            {
                // Creates the courseware in the current group, or in group 0 when none is set. The
                // previous selection leaves its new-name state, the new model becomes the
                // selection, and its index is sent so the view can scroll to it.
                return newFileCommand ?? (newFileCommand = new RelayCommand(() =>
                {
                    int groupId = 0;
                    if (CurrentPresentationGroup != null)
                    {
                        groupId = CurrentPresentationGroup.id;
                    }
                    if (SelectPresententionItem != null)
                    {
                        SelectPresententionItem.IsNew = false;
                    }
                    SelectPresententionItem = CreateNewPresentation(groupId);
                    MessengerHelper.Send(MessageIds.UIEVENT_USERCOURSEWARE_BRINGINTOVIEW, ItemList.IndexOf(SelectPresententionItem));
                }));
            }
        }
        RelayCommand newFolderCommand;
        public RelayCommand NewFolderCommand
        {
            get
            {
                // The folder is created through CreateNewPresentationGroup, which adds it to the
                // list only after the server accepts it.
                return newFolderCommand ?? (newFolderCommand = new RelayCommand(() =>
                {
                    int groupId = 0;
                    if (CurrentPresentationGroup != null)
                    {
                        groupId = CurrentPresentationGroup.id;
                    }
                    CreateNewPresentationGroup(groupId);

                }));
            }
        }

        RelayCommand deleteCommand;
        public RelayCommand DeleteCommand
        {
            get
            {
                return deleteCommand ?? (deleteCommand = new RelayCommand(() =>
                {
                    OnDelete();
                }));
            }
        }



        RelayCommand<object> saveCommand;
        public RelayCommand<object> SaveCommand
        {
            get
            {
                // Ends a rename for the given row; rows no longer in the list are ignored. An
                // empty name restores the row from the database by id or sid. A non-empty name
                // clears the new-name state and syncs the name.
                return saveCommand ?? (saveCommand = new RelayCommand<object>((obj) =>
                {
                    if (obj != null)
                    {
                        var model = obj as PresentitionItemBaseModel;
                        int index = ItemList.IndexOf(model);
                        if (index < 0)
                        {
                            return;
                        }
                        if (string.IsNullOrEmpty(ItemList[index].NameText))
                        {
                            var item = ItemList[index];
                            if (item.IfGroup)
                            {
                                item = PresentationDbCommand.QueryPresentationGroupById((item as PresentationGroupDbModel).id);
                                // The database copy replaces the row object itself, so any other
                                // reference to the old object no longer matches the row.
                                ItemList[index] = item;
                            }
                            else
                            {
                                item = PresentationDbCommand.QueryPresentationById((item as PresentationDbModel).sid);
                                ItemList[index] = item;
                            }
                        }
                        else
                        {
                            ItemList[index].IsNew = false;
                            ChangeItemName(ItemList[index]);
                        }

                    }
                }));
            }
        }

        RelayCommand<object> leftClickCommand;
        public RelayCommand<object> LeftClickCommand
        {
            get
            {
                // In edit mode a click toggles the row's check and clears the single selection.
                // Outside edit mode it hides the context menu and feeds double-click detection.
                return leftClickCommand ?? (leftClickCommand = new RelayCommand<object>((obj) =>
                {
                    if (obj != null)
                    {
                        var model = obj as PresentitionItemBaseModel;
                        if (IsEdit)
                        {
                            int index = ItemList.IndexOf(model);
                            if (index > -1)
                            {
                                // isManualCheck brackets the IsCheckedAll update, so the box only
                                // mirrors the counts. For example, with 4 rows, checking the last
                                // unchecked one makes count 4 and ticks the box without touching
                                // other rows.
                                ItemList[index].IsSelect = !ItemList[index].IsSelect;
                                isManualCheck = true;
                                int count = ItemList.Count(p => p.IsSelect);
                                IsCheckedAll = count == ItemList.Count;
                                isManualCheck = false;
                            }
                            SelectPresententionItem = null;
                        }
                        else
                        {
                            IsShowMenu = false;//单击时隐藏右键菜单
                            OnSingleClick(model);
                        }

                    }
                }));
            }
        }



        RelayCommand<object> rightClickCommand;
        public RelayCommand<object> RightClickCommand
        {
            get
            {
                // Ignored in edit mode. The menu flag is set to false before the row is selected
                // and back to true after. Setting it to true makes the setter adjust the entries
                // via SetMenuList for the new row and raise the change again, so the menu reopens.
                return rightClickCommand ?? (rightClickCommand = new RelayCommand<object>((obj) =>
                {
                    if (IsEdit == true)
                    {
                        return;
                    }
                    IsShowMenu = false;//右键时先隐藏右键菜单
                    if (obj != null)
                    {
                        var model = obj as PresentitionItemBaseModel;
                        SelectPresententionItem = model;
                        IsShowMenu = true;
                    }
                }));
            }
        }

        RelayCommand editCommand;
        public RelayCommand EditCommand
        {
            get
            {
                return editCommand ?? (editCommand = new RelayCommand(() =>
                {
                    IsEdit = true;
                }));
            }
        }



        RelayCommand cancelCommand;
        public RelayCommand CancelCommand
        {
            get
            {
                // Leaves edit mode first, whose setter clears the checks. It then unchecks the
                // select-all box, which clears any remaining checks if the box was ticked.
                return cancelCommand ?? (cancelCommand = new RelayCommand(() =>
                {
                    IsEdit = false;
                    IsCheckedAll = false;
                }));
            }
        }

        RelayCommand<object> editDetailCommand;
        public RelayCommand<object> EditDetailCommand
        {
            get
            {
                // Selects the row and opens it, which enters a group or opens a courseware on the
                // prepare page.
                return editDetailCommand ?? (editDetailCommand = new RelayCommand<object>(obj =>
                {
                    var model = obj as PresentitionItemBaseModel;
                    if (model == null)
                    {
                        return;
                    }
                    SelectPresententionItem = model;
                    OnOpen();
                }));
            }
        }

        RelayCommand<object> playDetailCommand;
        public RelayCommand<object> PlayDetailCommand
        {
            get
            {
                // Selects the row and plays it; OnPlay ignores groups.
                return playDetailCommand ?? (playDetailCommand = new RelayCommand<object>(obj =>
                {
                    var model = obj as PresentitionItemBaseModel;
                    if (model == null)
                    {
                        return;
                    }
                    SelectPresententionItem = model;
                    OnPlay();
                }));
            }
        }

        RelayCommand<object> syncCommand;
        public RelayCommand<object> SyncCommand
        {
            get
            {
                // A sync starts only while the row's sync icon is not playing, so clicks made
                // during a running sync are ignored.
                return syncCommand ?? (syncCommand = new RelayCommand<object>(obj =>
                {
                    var model = obj as PresentitionItemBaseModel;
                    if (model == null)
                    {
                        return;
                    }
                    SelectPresententionItem = model;
                    if (selectPresententionItem.PlaySyncIcon == false)
                    {
                        OnSync();
                    }
                }));
            }
        }

        RelayCommand<object> moreCommand;
        public RelayCommand<object> MoreCommand
        {
            get
            {
                // Selects the row and opens its "more" popup.
                return moreCommand ?? (moreCommand = new RelayCommand<object>(obj =>
                {
                    var model = obj as PresentitionItemBaseModel;
                    if (model == null)
                    {
                        return;
                    }
                    SelectPresententionItem = model;
                    OnMore();
                }));
            }
        }

        RelayCommand<object> syncMoreCommand;
        public RelayCommand<object> SyncMoreCommand
        {
            get
            {
                // Expects an entry of MoreList; anything else is ignored.
                return syncMoreCommand ?? (syncMoreCommand = new RelayCommand<object>(obj =>
                {
                    var model = obj as ComboxItemModel;
                    if (model == null)
                    {
                        return;
                    }
                    OnSyncMore(model.Id);
                }));
            }
        }

        RelayCommand<object> menuCommand;
        public RelayCommand<object> MenuCommand
        {
            get
            {
                // Hides the menu, then runs the action whose label matches the clicked entry
                // exactly; any other label does nothing. "创建副本" and "重命名" run after a 300 delay
                // through TimerHelper.Deley, and the other actions run at once.
                return menuCommand ?? (menuCommand = new RelayCommand<object>(obj =>
                {
                    var model = obj as RightMenuItemModel;
                    if (model == null)
                    {
                        return;
                    }
                    IsShowMenu = false;
                    switch (model.Name)
                    {
                        case "打开":
                            OnOpen();
                            break;
                        case "创建副本":
                            TimerHelper.Deley(300, () =>
                             {
                                 CreateCopyFile();
                             });
                            break;
                        case "重命名":
                            TimerHelper.Deley(300, () =>
                            {
                                OnRename();
                            });
                            break;
                        case "复制":
                            OnCopyEvent();
                            break;
                        case "移动":
                            OnMoveEvent();
                            break;
                        case "删除":
                            OnDelete();
                            break;
                        case "导出课件":
                            OnExportCourse();
                            break;
                    }
                }));
            }
        }

        RelayCommand multiMoveCommand;
        public RelayCommand MultiMoveCommand
        {
            get
            {
                return multiMoveCommand ?? (multiMoveCommand = new RelayCommand(() =>
                {
                    OnMulitMove();
                }));
            }
        }

        RelayCommand multiDeleteCommand;
        public RelayCommand MultiDeleteCommand
        {
            get
            {
                return multiDeleteCommand ?? (multiDeleteCommand = new RelayCommand(() =>
                {
                    OnMulitDelete();
                }));
            }
        }

        RelayCommand<object> checkCommand;
        public RelayCommand<object> CheckCommand
        {
            get
            {
                // Runs after a check box changes in edit mode. It sets IsCheckedAll to whether
                // every row is checked, without letting OnCheckAllChanged alter other rows.
                return checkCommand ?? (checkCommand = new RelayCommand<object>(obj =>
                {
                    if (!IsEdit)
                    {
                        return;
                    }
                    isManualCheck = true;
                    int count = ItemList.Count(p => p.IsSelect);
                    IsCheckedAll = count == ItemList.Count;
                    isManualCheck = false;
                }));
            }
        }

        bool isShowMenu = false;
        public bool IsShowMenu
        {
            get { return isShowMenu; }
            // Every time true is assigned, even when unchanged, the duplicate, copy and export
            // entries are shown or hidden for the current selection. That selection must then be
            // non-null.
            set
            {
                if (isShowMenu != value)
                {
                    isShowMenu = value;
                    RaisePropertyChanged(() => IsShowMenu);
                }
                if (IsShowMenu)
                {
                    SetMenuList("创建副本");
                    SetMenuList("复制");
                    SetMenuList("导出课件");
                }
            }
        }

        ObservableCollection<RightMenuItemModel> rightMenuList;
        public ObservableCollection<RightMenuItemModel> RightMenuList
        {
            get { return rightMenuList; }
            set
            {
                if (rightMenuList != value)
                {
                    rightMenuList = value;
                    RaisePropertyChanged(() => RightMenuList);
                }
            }
        }

        List<ColumnHeaderData> columHeaderList;

        /// <summary>
        /// Widths and sort flags are changed in place on these three objects. ProcessEvent
        /// announces the list again after resizing.
        /// </summary>
        public List<ColumnHeaderData> ColumHeaderList
        {
            get { return columHeaderList; }
            set
            {
                if (columHeaderList != value)
                {
                    columHeaderList = value;
                    RaisePropertyChanged(() => ColumHeaderList);
                }
            }
        }


        List<ComboxItemModel> moreList;
        public List<ComboxItemModel> MoreList
        {
            get { return moreList; }
            set
            {
                if (moreList != value)
                {
                    moreList = value;
                    RaisePropertyChanged(() => MoreList);
                }
            }
        }


        RelayCommand<string> sortCommand;
        public RelayCommand<string> SortCommand
        {
            get
            {
                // The parameter is a column index as text. Clicking the sorted column flips its
                // direction; another column becomes sorted ascending, and the others lose IsSort,
                // compared by Name. For example, "2" on an unsorted size column sorts by size
                // ascending. Bad text or an out-of-range index is caught and written to the
                // console.
                return sortCommand ?? (sortCommand = new RelayCommand<string>((obj) =>
                {
                    try
                    {
                        currentHeaderIndex = int.Parse(obj);
                        if (ColumHeaderList[currentHeaderIndex].IsSort)
                        {
                            if (ColumHeaderList[currentHeaderIndex].OrderMode == SortEnum.ASC)
                            {
                                ColumHeaderList[currentHeaderIndex].OrderMode = SortEnum.DESC;
                            }
                            else
                            {
                                ColumHeaderList[currentHeaderIndex].OrderMode = SortEnum.ASC;
                            }
                        }
                        else
                        {
                            // Because Show marks only column 1, other columns can still carry
                            // IsSort; the loop below clears them once a new column is chosen.
                            ColumHeaderList[currentHeaderIndex].IsSort = true;
                            ColumHeaderList[currentHeaderIndex].OrderMode = SortEnum.ASC;
                            foreach (var item in ColumHeaderList)
                            {
                                if (item.Name != ColumHeaderList[currentHeaderIndex].Name)
                                {
                                    item.IsSort = false;
                                }
                            }
                        }
                        ReSortList();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }
                }));
            }
        }
        RelayCommand importCommand;
        public RelayCommand ImportCommand
        {
            get
            {
                // The file picker runs through the dispatcher, and an empty or null path does
                // nothing. A package file is added to the current group and opened with the import
                // loading type. A PPT is parsed into a freshly created folder.
                return importCommand ?? (importCommand = new RelayCommand(() => {

                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        string path = FileManager.ImportFileByType(FileManager.LocalFileType.DalvitraOrPPT);
                        if (!string.IsNullOrEmpty(path))
                        {
                            if (CurrentPresentationGroup != null)
                            {
                                if (FileManager.GetFileType(path) == FileManager.LocalFileType.Dalvitra)
                                {
                                    PresentationDbModel model = AddPresentationFromOutside(path, CurrentPresentationGroup, Path.GetFileNameWithoutExtension(path));
                                    if (model != null)
                                    {
                                        LoadingManager.Hide();
                                        OpenPresentation(model, false, LoadingDialogVM.LoadingType.Inport);
                                    }
                                }
                                else if (FileManager.GetFileType(path) == FileManager.LocalFileType.PPT)
                                {
                                    string unzipPath = FileManager.CreateNewPresentationPath();
                                    AddPresentationFromPPT(path, unzipPath);
                                }
                            }
                        }
                    }));

                }));
            }
        }





        /// <summary>
        /// Rebuilds ItemList with groups first, each kind sorted by the current column and
        /// direction. The size column sorts only coursewares, and groups keep their order. For
        /// example, ascending by name, [P:b, G:y, P:a, G:x] becomes [G:x, G:y, P:a, P:b].
        /// Exceptions are written to the console.
        /// </summary>
        void ReSortList()
        {
            try
            {
                // Rows are split by IfGroup and cast with as, so a row whose flag does not match
                // its runtime type becomes null in its list.
                List<PresentationDbModel> presentationList = ItemList.Where(p => !p.IfGroup).Select(p=>p as PresentationDbModel).ToList();
                List<PresentationGroupDbModel> groupList = ItemList.Where(p => p.IfGroup).Select(p => p as PresentationGroupDbModel).ToList();

                if (ColumHeaderList[currentHeaderIndex].OrderMode == SortEnum.ASC)
                {   
                    if (currentHeaderIndex == 0)
                    {
                        // 按照文件名字排序
                        presentationList = presentationList.OrderBy(p => p.NameText).ToList();
                        groupList = groupList?.OrderBy(p => p.NameText).ToList();
                    }
                    else if (currentHeaderIndex == 1)
                    {
                        // 按照更新时间排序
                        presentationList = presentationList.OrderBy(p => p.update_time).ToList();
                        groupList = groupList?.OrderBy(p => p.update_time).ToList();
                    }
                    else if (currentHeaderIndex == 2)
                    {
                        // 按照文件大小排序
                        presentationList = presentationList.OrderBy(p => p.size).ToList();
                    }
                }
                else
                {
                    if (currentHeaderIndex == 0)
                    {
                        // 按照文件名字排序
                        presentationList = presentationList?.OrderByDescending(p => p.NameText).ToList();
                        groupList = groupList?.OrderByDescending(p => p.NameText).ToList();
                    }
                    else if (currentHeaderIndex == 1)
                    {
                        // 按照更新时间排序
                        presentationList = presentationList?.OrderByDescending(p => p.update_time).ToList();
                        groupList = groupList?.OrderByDescending(p => p.update_time).ToList();
                    }
                    else if (currentHeaderIndex == 2)
                    {
                        // 按照文件大小排序
                        presentationList = presentationList?.OrderByDescending(p => p.size).ToList();
                    }
                }
                ItemList.Clear();
                // Groups are added before coursewares, which keeps the groups-first order that
                // InsertNewPresentation relies on.
                groupList?.ForEach(item => ItemList.Add(item));
                presentationList?.ForEach(item => ItemList.Add(item));
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
        /// <summary>
        /// 同步
        /// </summary>
        void OnSync()
        {
            // Syncs one courseware's changes; groups are skipped. The row is captured, so the
            // callback updates that same row even if the selection changes. Its sync icon plays
            // until the result arrives, and IsSyncSucceed then holds the outcome.
            if (SelectPresententionItem != null)
            {
                if (!SelectPresententionItem.IfGroup)
                {
                    var tempInfoItem = selectPresententionItem;
                    tempInfoItem.PlaySyncIcon = true;
                    CoursewareSyncManager.SyncChange(tempInfoItem as PresentationDbModel, (success) =>
                    {
                        if (!success)
                        {
                            TipManager.Tips("同步失败，请检查网络后重试");
                        }
                        tempInfoItem.IsSyncSucceed = success;
                        tempInfoItem.PlaySyncIcon = false;
                    }, null);
                }
            }
        }


        /// <summary>
        /// Builds a default model for the group, places it after the groups and starts the server
        /// add without a callback, so the result of that add is not handled here.
        /// </summary>
        public PresentationDbModel CreateNewPresentation(int groupId)
        {
            PresentationDbModel model = PresentationDbModel.GetDefaultPresentationDbModel(groupId);
            InsertNewPresentation(model);
            CoursewareSyncManager.SyncAdd(model, null);
            return model;
        }

        /// <summary>
        /// Unlike a courseware, a new group requires network access and appears only after a
        /// successful add. It is inserted at the top, selected and scrolled into view, and the
        /// previous selection leaves its new-name state.
        /// </summary>
        public void CreateNewPresentationGroup(int groupId)
        {
            if (!HttpHelper.IfNetworkReachable())
            {
                TipManager.Tips("新建失败，请检查网络后重试");
                return;
            }
            PresentationGroupDbModel group = PresentationGroupDbModel.GetDefaultPresentationGroupDbModel(groupId, false);
            CoursewareSyncManager.SyncAdd(group, success =>
            {
                if (success)
                {
                    ItemList.Insert(0, group);
                    if (SelectPresententionItem != null)
                    {
                        SelectPresententionItem.IsNew = false;
                    }
                    SelectPresententionItem = group;
                    MessengerHelper.Send(MessageIds.UIEVENT_USERCOURSEWARE_BRINGINTOVIEW, ItemList.IndexOf(SelectPresententionItem));
                }
            }, true);
        }

        /// <summary>
        /// Checks reachability, shows the loading indicator and asks the server to recycle the
        /// courseware. On success, the row with the same sid is removed and the indicator hidden;
        /// on failure, LoadingManager.HideDelay receives the error message.
        /// </summary>
        public void DeletePresentation(PresentationDbModel model)
        {
            if (!HttpHelper.IfNetworkReachable())
            {
                TipManager.Tips("删除失败，请检查网络后重试");
                return;
            }
            LoadingManager.Show("正在删除课件");
            CoursewareSyncManager.SyncRecycle(model, (success, msg) =>
            {
                if (success)
                {
                    var tempItem = ItemList.FirstOrDefault(p => p is PresentationDbModel && (p as PresentationDbModel).sid == model.sid);
                    if (tempItem != null)
                    {
                        ItemList.Remove(tempItem);
                    }
                    LoadingManager.Hide();
                }
                else
                {
                    LoadingManager.HideDelay($"删除失败,{msg}");
                }
            }, 1);
        }

        /// <summary>
        /// Same flow as DeletePresentation for a group, with the row matched by id.
        /// </summary>
        public void DeletePresentationGroup(PresentationGroupDbModel group)
        {
            if (!HttpHelper.IfNetworkReachable())
            {
                TipManager.Tips("删除失败，请检查网络后重试");
                return;
            }
            LoadingManager.Show("正在删除课件组");

            CoursewareSyncManager.SyncRecycle(group, (success, msg) =>
            {
                if (success)
                {
                    var tempItem = ItemList.FirstOrDefault(p => p is PresentationGroupDbModel && (p as PresentationGroupDbModel).id == group.id);
                    if (tempItem != null)
                    {
                        ItemList.Remove(tempItem);
                    }
                    LoadingManager.Hide();
                }
                else
                {
                    LoadingManager.HideDelay($"删除失败,{msg}");
                }
            }, 1);
        }

        /// <summary>
        /// A target equal to the courseware's group_id only shows a tip. Otherwise, after network
        /// and server checks, a successful move removes the row from this list.
        /// </summary>
        public void MovePresentation(PresentationDbModel model, PresentationGroupDbModel group)
        {
            if (model.group_id == group.id)
            {
                TipManager.Tips("位置没有移动");
                return;
            }
            if (!HttpHelper.IfNetworkReachable())
            {
                TipManager.Tips("移动失败，请检查网络后重试");
                return;
            }
            LoadingManager.Show("正在移动课件");

            CoursewareSyncManager.SyncMove(model, group.id, (ifSuccess) =>
            {
                if (ifSuccess)
                {
                    var tempItem = ItemList.FirstOrDefault(p => p is PresentationDbModel && (p as PresentationDbModel).sid == model.sid);
                    if (tempItem != null)
                    {
                        ItemList.Remove(tempItem);
                    }
                    LoadingManager.HideDelay("移动成功");

                }
                else
                {
                    LoadingManager.HideDelay("移动失败，请检查网络后重试");
                }
            });
        }


        /// <summary>
        /// Same flow for a group. The target's id is compared with the group's parent_id, and on
        /// success the row is matched by id for removal.
        /// </summary>
        public void MovePresentationGroup(PresentationGroupDbModel groupModel, PresentationGroupDbModel directorModel)
        {
            if (groupModel.parent_id == directorModel.id)
            {
                TipManager.Tips("位置没有移动");
                return;
            }
            if (!HttpHelper.IfNetworkReachable())
            {
                TipManager.Tips("移动失败，请检查网络后重试");
                return;
            }
            LoadingManager.Show("正在移动课件");

            CoursewareSyncManager.SyncMove(groupModel, directorModel.id, (ifSuccess) =>
            {
                if (ifSuccess)
                {
                    var tempItem = ItemList.FirstOrDefault(p => p is PresentationGroupDbModel && (p as PresentationGroupDbModel).id == groupModel.id);
                    if (tempItem != null)
                    {
                        ItemList.Remove(tempItem);
                    }
                    LoadingManager.HideDelay("移动成功");

                }
                else
                {
                    LoadingManager.HideDelay("移动失败，请检查网络后重试");
                }
            });
        }

        /// <summary>
        /// Creates the duplicate in the current group with the source's name, size and update time,
        /// then saves it to the database. The folder copy and the server add are queued on the
        /// dispatcher, so the model is returned before its files exist. A failed copy removes the
        /// model from the list and the database.
        /// </summary>
        public PresentationDbModel CopyPresentation(PresentationDbModel model)
        {
            PresentationDbModel newModel = PresentationDbModel.GetDefaultPresentationDbModel(CurrentPresentationGroup.id);
            newModel.name = model.name;
            newModel.size = model.size;
            newModel.update_time = model.update_time;
            newModel.IsSelect = false;
            PresentationDbCommand.UpdatePresentaionToDb(newModel, true);
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
            {
                try
                {
                    FileManager.CopyDirectoryTo(model.unzip_path, newModel.unzip_path);
                    CoursewareSyncManager.SyncAdd(newModel, null);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"复制文件本地内容失败:{ex}");
                    ItemList.Remove(newModel);
                    PresentationDbCommand.DeletePresentaionFromDb(newModel);
                }
            }));
            return newModel;
        }

        /// <summary>
        /// Copies synchronously into the chosen group. The row is added only when the target is the
        /// current group. The database write, folder copy and server add follow. An exception
        /// during the copy or the add removes the row and the database entry and returns false.
        /// </summary>
        public bool CopyToPresentation(PresentationDbModel model, PresentationGroupDbModel group)
        {
            /*
             * 目前 “复制到” 只支持课件，不支持课件组
             */
            PresentationDbModel copyModel = PresentationDbModel.GetDefaultPresentationDbModel(group.id);
            copyModel.name = model.name;
            copyModel.size = model.size;
            copyModel.update_time = model.update_time;
            copyModel.IsSelect = false;
            if (group.id == CurrentPresentationGroup.id)
            {
                ItemList.Add(copyModel);
            }
            PresentationDbCommand.UpdatePresentaionToDb(copyModel, true);
            try
            {
                FileManager.CopyDirectoryTo(model.unzip_path, copyModel.unzip_path);
                CoursewareSyncManager.SyncAdd(copyModel, null);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"复制课件失败:{ex}");
                ItemList.Remove(copyModel);
                PresentationDbCommand.DeletePresentaionFromDb(copyModel);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unpacks a package into a new folder and reads its ModelInfo JSON. The result is
        /// registered as a new courseware of the current user in the given group, with a new sid
        /// from the timestamp, version 1, the current time and the given name. Unzip runs before
        /// the try block, so its exceptions reach the caller. Failures inside the try block are
        /// logged and return null.
        /// </summary>
        public PresentationDbModel AddPresentationFromOutside(string path, PresentationGroupDbModel group, string name)
        {
            string unzipPath = FileManager.CreateNewPresentationPath();
            ZipUtil.Unzip(path, unzipPath);

            string modelInfoPath = unzipPath + "/ModelInfo";
            try
            {
                string txt = FileManager.ReadFile(modelInfoPath);
                // Text mentioning Assembly-CSharp has those names rewritten to DalviTra. They pass
                // the type check below only if DalviTra is the assembly that holds
                // PresentationDbModel.
                if (txt.Contains("Assembly-CSharp"))
                {
                    txt = txt.Replace("PresentationDbModel", "DalviTra.PresentationDbModel");
                    txt = txt.Replace("Assembly-CSharp", "DalviTra");
                }
                // The parsed tree is checked before ToObject. Any type name from another assembly
                // throws here and ends in the catch block, so no model is created.
                if (HasForeignTypeNames(JSON.Parse(txt)))
                {
                    throw new InvalidDataException("课件信息包含无法识别的类型");
                }
                var model = JSON.ToObject<PresentationDbModel>(txt);
                model.sid = TimeHelper.GetTimeStamp(false).ToString();    // 生成新的sid库中有一个与sid对应
                model.unzip_path = unzipPath;
                model.user_id = UserInfo.User.user_id;       //默认为当前用户ID
                model.author = UserInfo.User.real_name;
                model.group_id = group.id;
                model.version = 1;
                // update_time is stored as an int of the GetTimeStamp(true) value, the same units
                // as the refresh throttle.
                model.update_time = Convert.ToInt32(TimeHelper.GetTimeStamp(true));    //导入时间更新为当前时间戳
                model.name = name;
                PresentationDbCommand.AddPresentationToDb(model, true, true);

                // The row appears at once only when the target group is the one on screen; the
                // reload after a successful sync repeats the same check.
                if (model.group_id == CurrentPresentationGroup.id)    //若导入对象对应于当前课件组，在当前ui也更新
                {
                    InsertNewPresentation(model);
                }

                //导入的课件可能没有resource文件,检查后创建
                CheckResourceFile(model);

                CoursewareSyncManager.SyncAdd(model, (success) =>     //本地生成后，网络端也更新
                {
                    if (success)
                    {
                        if (model.group_id == CurrentPresentationGroup.id)    //重新加载刷新
                        {
                            RefreshPresentationItemList();
                        }
                    }
                });
                return model;
            }
            catch (Exception ex)
            {
                LogHelper.Log("导入外部课件失败，课件已损坏");
                LogHelper.Log(ex);
                LoadingManager.HideDelay($"课件已经损坏！");
                return null;
            }

        }

        /// <summary>
        /// Walks the parsed JSON depth first. A "$types" entry must be a map whose keys are all
        /// names from this assembly. A "$type" value must be a string that is either all digits or
        /// such a name. Other values are searched recursively through maps and lists, and scalars
        /// return false.
        /// </summary>
        private static bool HasForeignTypeNames(object node)
        {
            var dict = node as Dictionary<string, object>;
            if (dict != null)
            {
                foreach (var pair in dict)
                {
                    if (pair.Key == "$types")
                    {
                        var types = pair.Value as Dictionary<string, object>;
                        if (types == null || types.Keys.Any(name => !IsOwnTypeName(name)))
                        {
                            return true;
                        }
                    }
                    else if (pair.Key == "$type")
                    {
                        string name = pair.Value as string;
                        if (name == null || (!name.All(char.IsDigit) && !IsOwnTypeName(name)))
                        {
                            return true;
                        }
                    }
                    else if (HasForeignTypeNames(pair.Value))
                    {
                        return true;
                    }
                }
                return false;
            }
            var list = node as List<object>;
            // Lists count as foreign when any element does; any other value, such as a string or
            // number, is not.
            return list != null && list.Any(HasForeignTypeNames);
        }

        /// <summary>
        /// Accepts a name only if it contains a comma and no '['. The part between the first and
        /// second commas, trimmed, must equal the name of the assembly holding PresentationDbModel.
        /// For "Foo.Bar, OtherLib, Culture=neutral" that part is "OtherLib", so the name is
        /// rejected; generic names fail on the '['.
        /// </summary>
        private static bool IsOwnTypeName(string name)
        {
            int comma = name.IndexOf(',');
            if (comma < 0 || name.IndexOf('[') >= 0)
            {
                return false;
            }
            string assemblyName = name.Substring(comma + 1).Split(',')[0].Trim();
            return assemblyName == typeof(PresentationDbModel).Assembly.GetName().Name;
        }

        /// <summary>
        /// After a successful parse into unzipPath, registers a courseware named after the PPT file
        /// in the current group. It inserts the courseware, writes a resource listing if none
        /// exists and syncs it; a failed parse does nothing here.
        /// </summary>
        public void AddPresentationFromPPT(string pptPath, string unzipPath)
        {
            PPTParseVM.Instance.ParsePPT(pptPath, unzipPath, (ifSuccess) =>
            {
                if (ifSuccess)
                {
                    PresentationDbModel pdm = new PresentationDbModel();
                    pdm.sid = TimeHelper.GetTimeStamp(false).ToString();    // 生成新的sid库中有一个与sid对应
                    pdm.name = Path.GetFileNameWithoutExtension(pptPath);
                    pdm.user_id = UserInfo.User.user_id;       //默认为当前用户ID
                    pdm.unzip_path = unzipPath;
                    pdm.author = UserInfo.User.real_name;
                    pdm.group_id = CurrentPresentationGroup.id;
                    pdm.version = 1;
                    PresentationDbCommand.AddPresentationToDb(pdm, true, true);
                    // The row is inserted regardless of which group is shown, unlike the package
                    // import, which checks the group id first.
                    InsertNewPresentation(pdm);

                    //导入的课件可能没有resource文件,检查后创建
                    CheckResourceFile(pdm);

                    CoursewareSyncManager.SyncAdd(pdm, (success) =>     //网络端更新课件
                    {
                        if (success)
                        {
                            if (pdm.group_id == CurrentPresentationGroup.id)    //重新加载刷新
                            {
                                RefreshPresentationItemList();
                            }
                        }
                    });
                }
            });
        }

        /// <summary>
        /// When the resource file is missing, writes a JSON list of the folder's entries. Files get
        /// type "" and directories get type "directory", with names trimmed of '/'. A final entry
        /// names "resource" itself.
        /// </summary>
        private void CheckResourceFile(PresentationDbModel model)
        {
            //导入的课件可能没有resource文件,检查后创建
            string resourcePath = Path.Combine(model.unzip_path, ConstDefine.RESOURCE_DIR_NAME);
            if (!FileManager.IsFileExist(resourcePath))
            {
                List<string> fileList = FileManager.GetFileListFromDirectory(model.unzip_path);
                List<string> dirList = FileManager.GetDirectoryListFromDirectory(model.unzip_path);
                List<PresentationResource> list = new List<PresentationResource>();
                foreach (var str in fileList)
                {
                    list.Add(new PresentationResource() { name = str.Trim(new char[] { '/' }), type = "" });
                }
                foreach (var str in dirList)
                {
                    list.Add(new PresentationResource() { name = str.Trim(new char[] { '/' }), type = "directory" });
                }
                list.Add(new PresentationResource() { name = "resource", type = "" });
                if (list.Count > 0)
                {
                    FileManager.CreatFile(DataHelper.StringToBytes(JSON.ToJSON(list)), resourcePath);
                }
            }
        }


        /// <summary>
        /// Sends the renamed group or courseware to the server without a callback; the local row
        /// already holds the new name.
        /// </summary>
        public void ChangeItemName(PresentitionItemBaseModel item)
        {
            if (item.IfGroup)
            {
                CoursewareSyncManager.SyncNameChange(item as PresentationGroupDbModel, null, true);
            }
            else
            {
                CoursewareSyncManager.SyncNameChange(item as PresentationDbModel, null, true);
            }
        }

        /// <summary>
        /// Whatever the update's result, hands the model to PrepareVM and switches to the play page
        /// or the prepare page.
        /// </summary>
        void OpenPresentation(PresentationDbModel model, bool ifPlayModel = false, LoadingDialogVM.LoadingType loadingType = LoadingDialogVM.LoadingType.Inport)
        {
            CheckIfHaveNew(model, loadingType, (success) =>
            {
                PrepareVM.Instance.PresentationDbModel = model;
                MainWindowVM.Instance.CurrentPage = ifPlayModel ? PageType.PlayPage : PageType.PreparePage;
            });
        }

        /// <summary>
        /// Shows the loading dialog of the given type and lets CoursewareUpdateManager bring the
        /// model up to date. The dialog is hidden before finish is called with the result.
        /// </summary>
        void CheckIfHaveNew(PresentationDbModel model, LoadingDialogVM.LoadingType loadingType, Action<bool> finish)
        {
            LoadingDialogVM.Instance.Start(loadingType);
            CoursewareUpdateManager.Update(model, (success) =>
            {
                LoadingDialogVM.Instance.Hide();
                finish?.Invoke(success);
            }, progress =>
            {
                // Progress is multiplied by 100 and truncated, so 0.425 is shown as 42.
                LoadingDialogVM.Instance.Progress((int)(progress * 100));
            }
            );
        }
     }

}
