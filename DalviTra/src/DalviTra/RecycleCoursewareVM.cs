/*
 * Backs the recycle-bin view of presentations. Show makes the view visible and reloads ItemList
 * from the recycled entries in the database. Clicks on an item or on the background open context
 * menus whose choices delete or restore items. Each choice acts on storage (files, database, a
 * sync call) and on ItemList, removing the matching entry by sid so the list stays in step with
 * what is still recycled. Restoring a single item needs network access, asks CopyOrMoveVM for a
 * target group, and puts the old group and recycle flag back if the sync fails.
 */
namespace DalviTra
{
    using GalaSoft.MvvmLight.Command;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;


    public class RecycleCoursewareVM : BaseVM
    {
        /// <summary>
        /// Set by the constructor, so it refers to the most recently constructed instance.
        /// </summary>
        public static RecycleCoursewareVM Instance;
        public RecycleCoursewareVM()
        {
            Instance = this;
        }
        /// <summary>
        /// Time and model of the previous click; ItemDoubleClick compares both to pair two clicks
        /// on the same item.
        /// </summary>
        private long lastClickTime;
        private PresentitionItemBaseModel lastModel;
        private RelayCommand<PresentitionItemBaseModel> itemDoubleClick;
        public RelayCommand<PresentitionItemBaseModel> ItemDoubleClick
        {
            get
            {
                return itemDoubleClick ?? (itemDoubleClick = new RelayCommand<PresentitionItemBaseModel>((model) =>
                {
                    long time = TimeHelper.GetTimeStamp(false);
                    // A second click on the same model within 300 timestamp units counts as a
                    // double click. Clicks at T and T+200 open the menu; clicks at T and T+400
                    // just start a new pair with lastClickTime = T+400.
                    if (time <= lastClickTime + 300 && lastModel == model)
                    {
                        RightMenuClickEvent(model);
                        // Resetting to 0 makes a third quick click start a new pair instead of
                        // reopening the menu.
                        lastClickTime = 0;
                    }
                    else
                    {
                        lastClickTime = time;
                    }
                    lastModel = model;
                }));
            }
        }

        private RelayCommand<PresentitionItemBaseModel> rightMenuClick;
        public RelayCommand<PresentitionItemBaseModel> RightMenuClick
        {
            get
            {
                return rightMenuClick ?? (rightMenuClick = new RelayCommand<PresentitionItemBaseModel>(RightMenuClickEvent));
            }
        }

        private void RightMenuClickEvent(PresentitionItemBaseModel model)
        {
            // The callback receives the index of the chosen entry: 0 deletes the item permanently,
            // 1 restores it.
            RightMenuManager.Show(new List<ListAlertItem> { ListAlertItem.Common("彻底删除         "), ListAlertItem.Common("还原") }, (select) =>
            {
                switch (select)
                {
                    case 0:
                        // The as cast yields null for items that are not PresentationDbModel, and
                        // both handlers return early on null.
                        ClearPresentaion(model as PresentationDbModel);
                        break;
                    case 1:
                        ReductionPresentation(model as PresentationDbModel);
                        break;
                }
            });
        }

        private RelayCommand recycelRightMenuClick;
        public RelayCommand RecycelRightMenuClick
        {
            get
            {
                return recycelRightMenuClick ?? (recycelRightMenuClick = new RelayCommand(RecycelRightMenuClickEvent));
            }
        }
        private void RecycelRightMenuClickEvent()
        {
            RightMenuManager.Show(new List<ListAlertItem> { ListAlertItem.Common("清空回收站         ") }, (select) =>
            {
                switch (select)
                {
                    case 0:
                        ClearAllPresentaions();
                        break;
                    case 1:
                        ReductionAllPresentations();
                        break;
                }
            });
        }

        /// <summary>
        /// Hidden until Show is called.
        /// </summary>
        Visibility isShow = Visibility.Hidden;
        public Visibility IsShow
        {
            get
            {
                return isShow;
            }
            set
            {
                isShow = value;
                RaisePropertyChanged("IsShow");
            }
        }

        ObservableCollection<PresentitionItemBaseModel> itemList = new ObservableCollection<PresentitionItemBaseModel>();
        public ObservableCollection<PresentitionItemBaseModel> ItemList
        {
            get
            {
                return itemList;
            }
            set
            {
                itemList = value;
                RaisePropertyChanged("ItemList");
            }
        }

        PresentitionItemBaseModel selectPresententionItem = new PresentitionItemBaseModel();
        public PresentitionItemBaseModel SelectPresententionItem
        {
            get
            {
                return selectPresententionItem;
            }
            set
            {
                selectPresententionItem = value;
                RaisePropertyChanged("SelectPresententionItem");
            }
        }

        public void ReductionPresentation(PresentationDbModel model)
        {
            if (model == null) return;
            // The network is checked before the folder dialog opens, so no group is picked for a
            // restore that cannot sync.
            if (!HttpHelper.IfNetworkReachable())
            {
                TipManager.Tips( "还原失败，请检查网络后重试");
                return;
            }
            //选择文件夹
            CopyOrMoveVM.Instance.Show(CopyOrMoveVM.DialogActionType.UnRecycle, (group) =>
            {
                //还原操作
                var oldGroupId = model.group_id;
                // The model is changed before the sync so the request carries the target group and
                // the not-recycled flag. oldGroupId is kept for rollback.
                model.group_id = group.id;
                model.is_recycle = (int)RecycleEnum.No;
                CoursewareSyncManager.SyncUnRecycle(model, (success, msg) =>
                {
                    if (success)
                    {
                        // Matching by sid finds the list entry even when it is a different object
                        // from model.
                        var item = ItemList.ToList().Find(p => p is PresentationDbModel && (p as PresentationDbModel).sid == model.sid);
                        if (item != null)
                            ItemList.Remove(item);
                        TipManager.Tips("已还原到指定目录");

                    }
                    else
                    {
                        // Rollback: the previous group and recycled flag are restored and written
                        // back to the database, so the item stays in the bin.
                        model.group_id = oldGroupId;
                        model.is_recycle = (int)RecycleEnum.Yes;
                        PresentationDbCommand.UpdatePresentaionToDb(model, false, false);
                        TipManager.Tips($"还原失败,{msg}");
                    }
                });
            }, null);
        }

        public void ReductionAllPresentations()
        {
            // Restores every recycled presentation in the database in one call, with no folder
            // choice, and then empties the list.
            PresentationDbCommand.UnRecycleAllPresentation();
            ItemList.Clear();
        }

        public void ClearPresentaion(PresentationDbModel model)
        {
            if (model == null) return;
            // The files are removed first, then the database row, then the entry with the same sid
            // in ItemList.
            FileManager.DeletePresentation(model);
            PresentationDbCommand.DeletePresentaionFromDb(model);
            var item = ItemList.ToList().Find(p => p is PresentationDbModel && (p as PresentationDbModel).sid == model.sid);
            if (item != null)
                ItemList.Remove(item);
        }



        public void ClearAllPresentaions()
        {
            if (ItemList != null && ItemList.Count > 0)
            {
                LoadingManager.Show("正在清空回收站...", false, 15);
                // The first delegate deletes each item's files and then all recycled rows. The
                // second delegate clears ItemList and replaces the loading message.
                AsynHelper.AsynDo(() =>
                {
                    for (int i = 0; i < ItemList.Count; i++)
                    {
                        // Entries are cast with as, so an entry that is not a PresentationDbModel
                        // passes null to DeletePresentation.
                        FileManager.DeletePresentation(ItemList[i] as PresentationDbModel);
                    }
                    PresentationDbCommand.DeleteAllPresentationFromRecycle();
                }, () =>
                {
                    ItemList.Clear();
                    LoadingManager.HideDelay("回收站清理完成");
                });
            }
        }

        public void Show()
        {
            IsShow = Visibility.Visible;
            // The list is reloaded every time the view is shown.
            RefreshPresentationItemList();
        }
        public void Hide()
        {
            IsShow = Visibility.Hidden;
        }
        private void RefreshPresentationItemList()
        {
            // After a 50-unit delay the list is cleared and refilled, so entries from an earlier
            // showing are not duplicated.
            TimerHelper.Deley(50, () =>
            {
                ItemList.Clear();
                //查询数据库，放入回收站列表中
                var list = PresentationDbCommand.QueryRecyclePresentations();
                // A null query result leaves the list empty.
                if (list != null)
                {
                    foreach (var item in list)
                    {
                        ItemList.Add(item);
                    }
                }
            });
        }
    }
}
