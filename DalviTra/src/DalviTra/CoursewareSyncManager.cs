/*
 * Keeps local courseware items and their folder groups in step with the server. Each public method
 * posts one kind of change through HttpHelper: add, edit, move, recycle or rename. It then reports
 * the outcome through a callback. Move, recycle and rename change the in-memory models first and
 * write them to the local database only after the server accepts, putting the previous values back
 * on error. Adding or editing an item first uploads its resource files that have no url, then
 * rewrites and uploads its "resource" index file, and only then posts the record. Concurrent adds
 * and edits for the same sid are merged through two static pending lists.
 */
using fastJSON;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.IO;

namespace DalviTra
{
    public class CoursewareSyncManager
    {
        //////////////////////////////////////组

        //改课件组
        public static void SyncChange(PresentationGroupDbModel group, Action<bool> finish)
        {
            // Posts the single group as a one-element list. Success is judged only by the server
            // returning a non-empty list, and the local database row is written only in that case.
            // A network error and an empty reply both report false without touching the group.
            InfoCollectManager.Instance.AddEvent(EventType.SYNC_COURSEWARE, "同步文件夹", group.id.ToString());
            HttpHelper.Post(HttpParam.SubmitUserCoursewareGroupsChange(new List<PresentationGroupDbModel>() { group }), (str, res) =>
            {
                List<PresentationGroupDbModel> list = res.GetListData<PresentationGroupDbModel>();
                if (list != null && list.Count > 0)
                {
                    PresentationDbCommand.UpdatePresentaionGroupToDb(group, true, true);
                    finish(true);
                }
                else
                {
                    finish(false);
                }
            }, (err) =>
            {
                finish(false);
            });
        }

        /// <summary>
        /// Pushes edits of one courseware item to the server, merging with a sync already running
        /// for the same sid. updateAction runs only on the path where the newer server copy is
        /// pulled down through CoursewareUpdateManager.
        /// </summary>
        public static void SyncChange(PresentationDbModel model, Action<bool> finish, Action updateAction = null)
        {

            InfoCollectManager.Instance.AddEvent(EventType.SYNC_COURSEWARE, "课件同步", model.sid);
            PresentationDbModel dbModel = PresentationDbCommand.QueryPresentationById(model.sid, 0, true);
            // The stored copy wins for version and is_synchro, so a stale in-memory model is
            // corrected before the decisions below. The two notifications let bound views refresh
            // their sync state.
            if (dbModel != null && dbModel.sid == model.sid)
            {
                model.version = dbModel.version;
                model.is_synchro = dbModel.is_synchro;


                model.RaisePropertyChanged(nameof(model.IsNeedSync));
                model.RaisePropertyChanged(nameof(model.is_recycle));


            }
            // Offline calls fail at once, before the pending list is touched.
            if (!HttpHelper.IfNetworkReachable())
            {
                finish(false);
                return;
            }
            // A version of 1 or less means the server has never accepted the item, so it is
            // uploaded as new instead of being compared. For example, an item with version 1 goes
            // to SyncAdd and never reaches SyncChangeOne.
            if (model.version <= 1)
            {
                SyncAdd(model, (success) => { finish(success); });
                return;
            }
            // If a sync for the same sid is already running, the new caller's callbacks replace
            // the stored ones and no second request starts. The earlier caller's finish is then
            // not called by this class; only the last registered callbacks receive the outcome.
            foreach (var item in SyncChangeItems)
            {
                if (item.model.sid.Equals(model.sid))
                {
                    item.finish = finish;
                    item.updateAction = updateAction;
                    return;
                }
            }
            // The item leaves the pending list before its finish runs, so a handler that calls
            // SyncChange again for the same sid starts a fresh sync instead of being merged into
            // the finished one. The update lambda reads changeItem.updateAction at call time, so a
            // replacement registered mid-sync is the one invoked.
            SyncItem changeItem = new SyncItem() { model = model, finish = finish, updateAction = updateAction };
            SyncChangeItems.Add(changeItem);
            SyncChangeOne(changeItem, success =>
            {
                SyncChangeItems.Remove(changeItem);
                changeItem.finish?.Invoke(success);
                LogHelper.Log("提交课件修改完成" + success.ToString());
            }, () => { changeItem.updateAction?.Invoke(); });
        }
        /// <summary>
        /// Syncs in progress for edited items, matched by sid. Entries are added in SyncChange and
        /// removed when SyncChangeOne reports.
        /// </summary>
        static List<SyncItem> SyncChangeItems = new List<SyncItem>();

        /// <summary>
        /// Chooses between pushing, pulling, duplicating or re-adding by comparing the local item
        /// with the server's copy fetched by sid.
        /// </summary>
        private static void SyncChangeOne(SyncItem item, Action<bool> finish, Action updateAction = null)
        {
            PresentationDbModel model = item.model;
            HttpHelper.Post(HttpParam.UserCoursewareResourceById(model.sid), (str, res) =>
            {
                PresentationDbModel serverModel = res.GetData<PresentationDbModel>();
                if (serverModel != null)
                {
                    //服务器存在课件并相等
                    if (model.version == serverModel.version)
                    {
                        // Equal versions: an item already marked synced needs nothing. Otherwise
                        // its local edits are uploaded over the same server record via
                        // SyncChangeWithResource.
                        if (model.is_synchro == (int)PresentationSynchroEnum.IsSync)
                        {
                            finish(true);
                        }
                        else
                        {
                            SyncChangeWithResource(model, ifSuccess =>
                            {
                                finish(ifSuccess);
                            });
                        }
                    }
                    else
                    {
                        // Different versions while the local copy has unsynced edits form a
                        // conflict, so the user chooses. Yes overwrites the server copy, No saves
                        // the local edits as a separate new item, and any other choice reports
                        // false and changes nothing.
                        if (model.is_synchro == (int)PresentationSynchroEnum.NoSync)
                        {
                            DialogManager.Show("线上已有更新版本是否覆盖？", "覆盖", "保存为副本", "取消", (ClickResult select) =>
                            {
                                if (select == ClickResult.Yes)
                                {
                                    SyncChangeWithResource(model, ifSuccess =>
                                    {
                                        finish(ifSuccess);
                                        LogHelper.Log("课件覆盖完成" + ifSuccess.ToString());
                                    });
                                }
                                else if (select == ClickResult.No)
                                {
                                    // Saving as a copy: the old row is deleted first because the
                                    // sid changes below, and the name gets a time-stamp suffix.
                                    // Version 1 plus a time-stamp sid make SyncAdd treat the model
                                    // as a brand new item. The server record under the old sid is
                                    // left as it is.
                                    PresentationDbCommand.DeletePresentaionFromDb(model);
                                    model.name += "_副本" + TimeHelper.GetTimeFormatString();
                                    model.version = 1;
                                    model.sid = TimeHelper.GetTimeStamp(false).ToString();
                                    PresentationDbCommand.AddPresentationToDb(model, true, true);
                                    SyncAdd(model, ifSuccess =>
                                    {
                                        finish(ifSuccess);
                                    });
                                }
                                else
                                {
                                    finish(false);
                                }
                            });
                        }
                        else
                        {
                            // Different versions with no local unsynced edits means the server
                            // copy is simply newer. The item is refreshed through
                            // CoursewareUpdateManager, and updateAction lets the caller react
                            // before finish(true).
                            CoursewareUpdateManager.Update(model, ifSuccess => {
                                if (ifSuccess)
                                {
                                    updateAction?.Invoke();
                                    finish(true);
                                }
                                else
                                {
                                    finish(false);
                                }
                            });
                        }
                    }
                }
                else
                {//服务器不存在课件
                    // With no server copy under this sid, the local item is uploaded again as new.
                    SyncAdd(model, ifSuccess =>
                    {
                        finish(ifSuccess);
                    });
                }
            }, (err) =>
            {
                finish(false);
            });
        }



        ///////////////////////////////////////////单独的课件

        public static void SyncAdd(PresentationGroupDbModel group, Action<bool> finish, bool ifShowLoading = true)
        {
            // Creates a folder group on the server. The loading overlay is shown and hidden only
            // when ifShowLoading is true, and a null reply and a network error show the same
            // failure message.
            InfoCollectManager.Instance.AddEvent(EventType.SYNC_COURSEWARE, "添加文件夹", group.id.ToString());
            if (ifShowLoading)
            {
                LoadingManager.Show("正在创建课件组");
            }
            HttpHelper.Post(HttpParam.SubmitUserCoursewareGroupAdd(group), (str, res) =>
            {
                if (ifShowLoading)
                {
                    LoadingManager.Hide();
                }
                PresentationGroupDbModel serverGroup = res.GetData<PresentationGroupDbModel>();
                if (serverGroup == null)
                {
                    if (ifShowLoading)
                    {
                        LoadingManager.HideDelay("新建课件组失败，请检查网络后重试");
                    }
                    finish?.Invoke(false);
                    return;
                }
                // The server-assigned id overwrites group.id before the lookup. The lookup by that
                // id then decides between update and insert, so a repeated add that the server
                // maps to the same id does not insert a second row.
                group.id = serverGroup.id;
                PresentationGroupDbModel dbModel = PresentationDbCommand.QueryPresentationGroupById(group.id, -1, true);
                if (dbModel != null && dbModel.id == group.id)
                {
                    PresentationDbCommand.UpdatePresentaionGroupToDb(group, false, false);
                }
                else
                {
                    PresentationDbCommand.AddPresentationGroupToDb(group, false, false);

                }
                finish?.Invoke(true);
            }, (err) =>
            {
                if (ifShowLoading)
                {
                    LoadingManager.HideDelay("新建课件组失败，请检查网络后重试");
                }
                finish?.Invoke(false);
            });
        }


        /// <summary>
        /// Uploads in progress for new items, matched by sid. An add for a sid already listed only
        /// replaces the stored finish callback.
        /// </summary>
        static List<SyncItem> SyncAddItems = new List<SyncItem>();
        //上传或者绑定课件
        public static void SyncAdd(PresentationDbModel model, Action<bool> finish = null)
        {
            // Uploads or binds one item as new, and finish may be null here. Offline calls fail
            // before the event is logged or the pending list is touched.
            if (!HttpHelper.IfNetworkReachable())
            {
                finish?.Invoke(false);
                return;
            }
            InfoCollectManager.Instance.AddEvent(EventType.SYNC_COURSEWARE, "添加课件", model.sid);
            // Merging works as in SyncChange: the newest finish replaces the previous one and only
            // it receives the result. The item leaves the list before its callback runs.
            foreach (var item in SyncAddItems)
            {
                if (item.model.sid.Equals(model.sid))
                {
                    item.finish = finish;
                    return;
                }
            }
            SyncItem addItem = new SyncItem() { model = model, finish = finish };
            SyncAddItems.Add(addItem);
            SyncAddOne(addItem, success =>
            {
                SyncAddItems.Remove(addItem);
                addItem.finish?.Invoke(success);
                LogHelper.Log("提交课件添加完成" + success.ToString());
            });
        }

        //上传或者绑定课件
        private static void SyncAddOne(SyncItem item, Action<bool> finish = null)
        {
            // Resource files are uploaded first, so the record is posted only after the pending
            // files and the index file have gone up. The version is set to 1 before posting as a
            // new record.
            PresentationDbModel model = item.model;
            UploadResources(model, ifSuccess =>
            {
                if (ifSuccess)
                {
                    model.version = 1;
                    HttpHelper.Post(HttpParam.SubmitUserCoursewareAdd(model), (str, res) =>
                    {
                        PresentationDbModel serverModel = res.GetData<PresentationDbModel>();
                        if (serverModel != null)
                        {
                            // The server reply sets the version and marks the item synced.
                            model.version = serverModel.version;
                            model.is_synchro = (int)PresentationSynchroEnum.IsSync;

                            model.RaisePropertyChanged(nameof(model.IsNeedSync));
                            model.RaisePropertyChanged(nameof(model.is_recycle));

                            // When the server answers with a different sid, the row under the
                            // local sid is deleted and the model takes the server sid. The row
                            // under the new sid is then updated if it exists, or inserted, so the
                            // item is not stored under both ids.
                            if (model.sid.Equals(serverModel.sid))
                            {
                                PresentationDbCommand.UpdatePresentaionToDb(model, false, false);
                            }
                            else
                            {
                                PresentationDbCommand.DeletePresentaionFromDb(model);
                                model.sid = serverModel.sid;
                                PresentationDbModel dbModel = PresentationDbCommand.QueryPresentationById(model.sid, -1, true);
                                if (dbModel != null && dbModel.sid == model.sid)
                                {
                                    PresentationDbCommand.UpdatePresentaionToDb(model, false, false);
                                }
                                else
                                {
                                    PresentationDbCommand.AddPresentationToDb(model, false, false);
                                }
                            }
                            finish?.Invoke(true);
                        }
                        else
                        {
                            finish?.Invoke(false);
                        }


                        // Raised again after both outcomes, so views also refresh after a null
                        // reply.
                        model.RaisePropertyChanged(nameof(model.IsNeedSync));
                        model.RaisePropertyChanged(nameof(model.is_recycle));
                    }, (err) =>
                    {
                        LogHelper.Log(err);
                        finish?.Invoke(false);
                    });
                }
                else
                {
                    finish.Invoke(false);
                }
            });
        }


        /////////////////////////////////组 文件夹

        //移动一个课件文件夹
        public static void SyncMove(List<PresentationGroupDbModel> groups, int toParentId, Action<bool> finish)
        {
            // Moves folder groups under toParentId. parent_id and update_time change in memory
            // before the request, with the old values kept in lists aligned by index. The database
            // is written only on success, and any HTTP success counts because the reply body is
            // not inspected.
            InfoCollectManager.Instance.AddEvent(EventType.SYNC_COURSEWARE, "文件夹移动(多ID)", "0");
            List<int> oldTimes = new List<int>();
            List<int> oldParentIds = new List<int>();
            foreach (var group in groups)
            {
                oldTimes.Add(group.update_time);
                oldParentIds.Add(group.parent_id);
                group.parent_id = toParentId;
                group.update_time = Convert.ToInt32(TimeHelper.GetTimeStamp(true));
            }

            HttpHelper.Post(HttpParam.SubmitUserCoursewareGroupsMove(groups), (str, res) =>
            {
                foreach (var model in groups)
                {
                    PresentationDbCommand.UpdatePresentaionGroupToDb(model, false, false);
                }
                finish.Invoke(true);
            }, (err) =>
            {
                LogHelper.Log(err);
                // On error the saved values are put back by each group's position in the list.
                // This method leaves the database untouched on this path.
                foreach (var group in groups)
                {
                    group.parent_id = oldParentIds[groups.IndexOf(group)];
                    group.update_time = oldTimes[groups.IndexOf(group)];
                }
                finish.Invoke(false);
            });
        }

        //移动一个课件文件夹
        public static void SyncMove(PresentationGroupDbModel group, int toParentId, Action<bool> finish)
        {
            // Single-group form, wrapping the group in a one-item list.
            SyncMove(new List<PresentationGroupDbModel>() { group }, toParentId, finish);
        }


        ////////////////////////////////////课件



        //移动一个课件文件
        public static void SyncMove(List<PresentationDbModel> models, int toParentId, Action<bool> finish)
        {
            // Same move for items, where group_id holds the parent folder. On success each item
            // takes its version from the server entry with the same sid, if the reply has one,
            // before its row is written.
            InfoCollectManager.Instance.AddEvent(EventType.SYNC_COURSEWARE, "课件移动(多ID)", "0");
            List<int> oldTimes = new List<int>();
            List<int> oldParentIds = new List<int>();
            foreach (var model in models)
            {
                oldTimes.Add(model.update_time);
                oldParentIds.Add(model.group_id);
                model.group_id = toParentId;
                model.update_time = Convert.ToInt32(TimeHelper.GetTimeStamp(true));
            }
            HttpHelper.Post(HttpParam.SubmitUserCoursewaresMove(models), (str, res) =>
            {
                List<PresentationDbModel> serverModels = res.GetListData<PresentationDbModel>();
                foreach (var model in models)
                {
                    // A null reply or a missing sid gives index -1, so the local version is kept
                    // and the row is still saved. For example, a reply listing only "a" updates
                    // the version of "a" but leaves "b" with its own.
                    int index = serverModels != null ? serverModels.FindIndex(p => p.sid == model.sid) : -1;
                    if (index >= 0 && serverModels.Count > index)
                    {
                        model.version = serverModels[index].version;
                    }
                    PresentationDbCommand.UpdatePresentaionToDb(model, false, false);
                }
                finish.Invoke(true);
            }, (err) =>
            {
                LogHelper.Log(err);
                foreach (var model in models)
                {
                    model.group_id = oldParentIds[models.IndexOf(model)];
                    model.update_time = oldTimes[models.IndexOf(model)];
                }
                finish.Invoke(false);
            });
        }

        //移动一个课件文件
        public static void SyncMove(PresentationDbModel model, int toParentId, Action<bool> finish)
        {
            // Single-item form.
            SyncMove(new List<PresentationDbModel>() { model }, toParentId, finish);
        }

        //文件夹回收站
        public static void SyncRecycle(List<PresentationGroupDbModel> groups, Action<bool, string> finish, int is_recycle = (int)RecycleEnum.Yes)
        {
            // Moves folder groups into the recycle bin, or out of it when is_recycle is
            // RecycleEnum.No. The check below runs in both directions, for groups whose IsNeedSync
            // is false. If one of them still has child groups or items in the local database, the
            // whole batch is rejected with the message before any group is changed.
            InfoCollectManager.Instance.AddEvent(EventType.SYNC_COURSEWARE, "提交文件夹移入回收站或从回收站移出(多ID)", "0");
            foreach (var group in groups)
            {
                if (!group.IsNeedSync)
                {
                    // 如果该课件组有子课件和组的话 不能删除
                    if (PresentationDbCommand.QueryPresentationGroupByParentId(group.id, 0, 0)?.Count > 0)
                    {
                        finish(false, "请先清空课件组");
                        return;
                    }
                    if (PresentationDbCommand.QueryPresentationByGroupId(group.id, 0, 0)?.Count > 0)
                    {
                        finish(false, "请先清空课件组");
                        return;
                    }
                }
            }
            // Only update_time is stored. On error, is_recycle is set to the opposite of the
            // requested value, not to a stored one.
            List<int> oldTimes = new List<int>();
            foreach (var group in groups)
            {
                oldTimes.Add(group.update_time);
                group.is_recycle = is_recycle;
                group.update_time = Convert.ToInt32(TimeHelper.GetTimeStamp(true));
            }
            HttpHelper.Post(HttpParam.SubmitUserCoursewareGroupsRecycle(groups), (str, res) =>
            {

                foreach (var group in groups)
                {
                    PresentationDbCommand.UpdatePresentaionGroupToDb(group, false, false);
                }
                // Success reports an empty message; the error path passes the HTTP error text to
                // finish.
                finish(true, string.Empty);
            }, (err) =>
            {

                foreach (var group in groups)
                {
                    group.is_recycle = is_recycle == (int)RecycleEnum.Yes ? (int)RecycleEnum.No : (int)RecycleEnum.Yes;
                    group.update_time = oldTimes[groups.IndexOf(group)];
                }
                finish(false, err);
            });
        }

        //文件夹回收站
        public static void SyncRecycle(PresentationGroupDbModel group, Action<bool, string> finish, int is_recycle = (int)RecycleEnum.Yes)
        {
            // Single-group form.
            SyncRecycle(new List<PresentationGroupDbModel>() { group }, finish, is_recycle);
        }

        //从文件夹回收站移除
        public static void SyncUnRecycle(List<PresentationGroupDbModel> groups, Action<bool, string> finish)
        {
            // Unrecycling is the same call with RecycleEnum.No, so the emptiness check applies to
            // it too.
            SyncRecycle(groups, finish, (int)RecycleEnum.No);
        }

        //从文件夹回收站移除
        public static void SyncUnRecycle(PresentationGroupDbModel group, Action<bool, string> finish)
        {
            SyncRecycle(group, finish, (int)RecycleEnum.No);
        }



        //课件回收站
        public static void SyncRecycle(List<PresentationDbModel> models, Action<bool, string> finish, int is_recycle = (int)RecycleEnum.Yes)
        {
            // Item form of recycling. It has no emptiness check, and on success each item's
            // version comes from the server entry with the same sid, as in the item move.
            InfoCollectManager.Instance.AddEvent(EventType.SYNC_COURSEWARE, "提交课件移入回收站或从回收站移出(多ID)", "0");
            List<int> oldTimes = new List<int>();
            foreach (var model in models)
            {

                oldTimes.Add(model.update_time);
                model.is_recycle = is_recycle;
                model.update_time = Convert.ToInt32(TimeHelper.GetTimeStamp(true));
            }
            HttpHelper.Post(HttpParam.SubmitUserCoursewaresRecycle(models), (str, res) =>
            {
                List<PresentationDbModel> serverModels = res.GetListData<PresentationDbModel>();
                foreach (var model in models)
                {
                    int index = serverModels != null ? serverModels.FindIndex(p => p.sid == model.sid) : -1;
                    if (index >= 0 && serverModels.Count > index)
                    {
                        model.version = serverModels[index].version;
                    }
                    PresentationDbCommand.UpdatePresentaionToDb(model, false, false);
                }

                finish(true, string.Empty);
            }, (err) =>
            {

                foreach (var model in models)
                {
                    // As with groups, is_recycle gets the opposite of the requested value and
                    // update_time comes back from the list saved by index.
                    model.is_recycle = is_recycle == (int)RecycleEnum.Yes ? (int)RecycleEnum.No : (int)RecycleEnum.Yes;
                    model.update_time = oldTimes[models.IndexOf(model)];
                }
                finish(false, err);
            });
        }


        //课件回收站
        public static void SyncRecycle(PresentationDbModel model, Action<bool, string> finish, int is_recycle = (int)RecycleEnum.Yes)
        {
            // Single-item form.
            SyncRecycle(new List<PresentationDbModel>() { model }, finish, is_recycle);
        }

        //从课件回收站移除
        public static void SyncUnRecycle(List<PresentationDbModel> models, Action<bool, string> finish)
        {

            // Same call with RecycleEnum.No.
            SyncRecycle(models, finish, (int)RecycleEnum.No);

        }

        //从课件回收站移除
        public static void SyncUnRecycle(PresentationDbModel model, Action<bool, string> finish)
        {
            SyncRecycle(model, finish, (int)RecycleEnum.No);
        }




        //修改文件夹命名
        public static void SyncNameChange(PresentationGroupDbModel group, Action<bool> finish = null, bool ifShowAlert = true)
        {
            // Sends the group as it stands, so the new group_name must already be on the model.
            // update_time is bumped before posting and restored on error.
            InfoCollectManager.Instance.AddEvent(EventType.SYNC_COURSEWARE, "提交文件夹名称修改", group.id.ToString());

            int oldTime = group.update_time;

            group.update_time = Convert.ToInt32(TimeHelper.GetTimeStamp(true));

            HttpHelper.Post(HttpParam.SubmitUserCoursewareGroupsNameChange(group), (str, res) =>
            {

                PresentationDbCommand.UpdatePresentaionGroupToDb(group, false, false);

                group.RaisePropertyChanged(nameof(group.NameText));
                group.RaisePropertyChanged(nameof(group.TimeText));


                finish?.Invoke(true);
            }, (err) =>
            {
                if (ifShowAlert)
                {
                    TipManager.Tips("修改名称失败，请检查网络后重试");
                }

                group.update_time = oldTime;
                // The name is reverted from the database row, which this method writes only on
                // success. A row that matches the id therefore holds the name from before this
                // attempt. If no row matches, the model keeps the rejected name.
                PresentationGroupDbModel dbData = PresentationDbCommand.QueryPresentationGroupById(group.id, 0, true);
                if (dbData != null && dbData.id == group.id)
                {
                    group.group_name = dbData.group_name;
                }

                group.RaisePropertyChanged(nameof(group.NameText));
                group.RaisePropertyChanged(nameof(group.TimeText));


                finish?.Invoke(false);
            });
        }


        //修改课件命名
        public static void SyncNameChange(PresentationDbModel model, Action<bool> finish = null, bool ifShowAlert = true)
        {
            // Item rename works like the group rename, and also takes the version from the first
            // server entry returned, if any.
            InfoCollectManager.Instance.AddEvent(EventType.SYNC_COURSEWARE, "提交课件名称修改", model.sid);

            int oldTime = model.update_time;

            model.update_time = Convert.ToInt32(TimeHelper.GetTimeStamp(true));

            HttpHelper.Post(HttpParam.SubmitUserCoursewaresNameChange(model), (str, res) =>
            {
                List<PresentationDbModel> serverModels = res.GetListData<PresentationDbModel>();
                if (serverModels != null && serverModels.Count > 0)
                {
                    model.version = serverModels[0].version;
                }

                PresentationDbCommand.UpdatePresentaionToDb(model, false, false);

                model.RaisePropertyChanged(nameof(model.NameText));
                model.RaisePropertyChanged(nameof(model.TimeText));


                finish?.Invoke(true);
            }, (err) =>
            {
                if (ifShowAlert)
                {
                    TipManager.Tips("修改名称失败，请检查网络后重试");
                }

                model.update_time = oldTime;
                // As for groups, the database row still holds the last accepted name, which
                // replaces the rejected one when the sid matches.
                PresentationDbModel dbData = PresentationDbCommand.QueryPresentationById(model.sid, 0, true);
                if (dbData != null && model.sid == dbData.sid)
                {
                    model.name = dbData.name;
                }


                model.RaisePropertyChanged(nameof(model.NameText));
                model.RaisePropertyChanged(nameof(model.TimeText));


                finish?.Invoke(false);
            });
        }

        //////////////////////////////////辅助函数

        private static void SyncChangeWithResource(PresentationDbModel model, Action<bool> finish)
        {
            // Pushes a local edit over an existing server record: resources go first, then the
            // item is posted as a one-element change list with the flag true. Success needs a
            // non-empty reply, whose first entry supplies the new version. Only then is the item
            // marked synced and saved.
            UploadResources(model, ifSuccess =>
            {
                if (ifSuccess)
                {
                    HttpHelper.Post(HttpParam.SubmitUserCoursewaresChange(new List<PresentationDbModel>() { model }, true), (str, res) =>
                    {
                        List<PresentationDbModel> models = res.GetListData<PresentationDbModel>();
                        if (models != null && models.Count > 0)
                        {
                            model.version = models[0].version;
                            model.is_synchro = (int)PresentationSynchroEnum.IsSync;


                            model.RaisePropertyChanged(nameof(model.IsNeedSync));
                            model.RaisePropertyChanged(nameof(model.is_recycle));

                            PresentationDbCommand.UpdatePresentaionToDb(model, false, false);
                            finish(true);
                        }
                        else
                        {
                            finish(false);
                        }
                    }, (err) =>
                    {
                        finish(false);
                    });
                }
                else
                {
                    finish(false);
                }
            });
        }


        /// <summary>
        /// Uploads each resource entry that has no url, except the entry named "resource". That
        /// entry's file holds the JSON list of all entries and is handled last by
        /// ToUploadResourceFile. When nothing is pending this reports true at once and neither
        /// rewrites nor uploads the index file.
        /// </summary>
        private static void UploadResources(PresentationDbModel model, Action<bool> finish)
        {
            InfoCollectManager.Instance.AddEvent(EventType.SYNC_COURSEWARE, "上传一个课件的所有未上传资源", model.sid);
            model.ResetResourceInfo();
            List<PresentationResource> resourceList = model.resource;
            List<PresentationResource> needToUploadList = new List<PresentationResource>();
            foreach (var resource in resourceList)
            {
                if ((string.IsNullOrEmpty(resource.url)) && !resource.name.Equals("resource"))
                {
                    needToUploadList.Add(resource);
                }
            }
            if (needToUploadList.Count > 0)
            {
                ToUploadList(needToUploadList, model.unzip_path, (ifSuccess) =>
                {
                    // The index file is rewritten from the whole list after the batch ends,
                    // whether or not every upload succeeded. The index file itself is uploaded
                    // only on success.
                    FileManager.CreatFile(JSON.ToJSON(resourceList).StringToBytes(), Path.Combine(model.unzip_path, "resource"));
                    if (ifSuccess)
                    {
                        ToUploadResourceFile(model, success =>
                        {
                            finish.Invoke(success);
                        });
                    }
                    else
                    {
                        finish.Invoke(ifSuccess);
                    }
                });
            }
            else
            {
                finish.Invoke(true);
            }
        }


        /// <summary>
        /// Uploads the list one entry at a time, recursing from each upload's callback so uploads
        /// never overlap, and empties the list passed in. A failed entry moves to the end and is
        /// retried later. errorTimes counts failures across the whole list, not per entry, and the
        /// sixth failure stops the batch with false. For example, [A, B] where A fails once becomes
        /// [B, A] with 1 error. B then succeeds, A succeeds, and finish(true) runs.
        /// </summary>
        private static void ToUploadList(List<PresentationResource> resourceList, string unzip_path, Action<bool> finish, int errorTimes = 0)
        {
            if (resourceList.Count == 0)
            {
                finish(true);
            }
            else
            {
                if (errorTimes < 6)
                {
                    PresentationResource first = resourceList[0];
                    resourceList.RemoveAt(0);
                    ToUploadOne(first, unzip_path, ifSuccess =>
                    {

                        if (ifSuccess)
                        {
                            ToUploadList(resourceList, unzip_path, finish, errorTimes);
                        }
                        else
                        {
                            resourceList.Add(first);
                            ToUploadList(resourceList, unzip_path, finish, errorTimes + 1);
                        }
                    });
                }
                else
                {
                    finish(false);
                }

            }
        }


        /// <summary>
        /// Uploads one resource through BosHelper.Put and records its url, size and update_time on
        /// the entry. The path is the entry name with leading and trailing slashes trimmed, joined
        /// to unzip_path. urlFileName is set only when the entry already has a url; within this
        /// class that never happens, so it is passed empty.
        /// </summary>
        private static void ToUploadOne(PresentationResource resourceModel, string unzip_path, Action<bool> finish)
        {
            string name = resourceModel.name.Trim("/".ToCharArray());
            string path = Path.Combine(unzip_path, name);
            string urlFileName = "";

            if (!string.IsNullOrEmpty(resourceModel.url))
            {
                urlFileName = Path.GetFileName(resourceModel.url);//地址传进来就不需要后缀
            }

            resourceModel.update_time = (int)TimeHelper.GetTimeStamp(true);
            // A directory entry is zipped into a temporary file first, and its size is the zip's
            // size. The temporary zip is deleted after the upload, whether it succeeded or failed.
            // A failed zip reports false without uploading.
            if (resourceModel.type != null && resourceModel.type.Equals("directory"))
            {
                string tempZip = FileManager.GetTempPath(name + "_temp");
                if (ZipUtils.ZipDirectory(path, tempZip))
                {
                    resourceModel.size = FileManager.GetFileLength(tempZip);
                    BosHelper.Put(tempZip, (res, url) =>
                    {
                        if (res == false)
                        {
                            FileManager.DeleteFile(tempZip);
                            finish(false);
                        }
                        else
                        {
                            FileManager.DeleteFile(tempZip);
                            resourceModel.url = url;
                            finish(true);
                        }
                    }, urlFileName);
                }
                else
                {
                    finish(false);
                }
            }
            else
            {
                resourceModel.size = FileManager.GetFileLength(path);
                BosHelper.Put(path, (res, url) =>
                {
                    if (res == false)
                    {
                        finish(false);
                    }
                    else
                    {
                        resourceModel.url = url;
                        finish(true);
                    }
                }, urlFileName);
            }
        }


        /// <summary>
        /// Uploads the index file named "resource" only when its entry exists and has no url yet;
        /// otherwise it reports true. The url comes from BosHelper.GetOneUrl before the JSON list
        /// is written, so the uploaded file already lists its own url, and that url's file name is
        /// passed to Put. On failure the url is cleared and the file rewritten.
        /// </summary>
        private static void ToUploadResourceFile(PresentationDbModel model, Action<bool> finish)
        {
            List<PresentationResource> resourceList = model.resource;
            PresentationResource resourceFile = null;
            foreach (var resource in resourceList)
            {
                if (resource.name.Equals("resource"))
                {
                    if (string.IsNullOrEmpty(resource.url))
                    {
                        resourceFile = resource;
                    }
                    // The first entry named "resource" ends the search, even when it already has a
                    // url.
                    break;
                }
            }
            if (resourceFile != null)
            {
                string path = Path.Combine(model.unzip_path, resourceFile.name);
                resourceFile.url = BosHelper.GetOneUrl();
                resourceFile.update_time = (int)TimeHelper.GetTimeStamp(true);
                resourceFile.size = FileManager.GetFileLength(path);
                FileManager.CreatFile(JSON.ToJSON(resourceList).StringToBytes(), path);

                BosHelper.Put(path, (res, url) =>
                {
                    if (res == false)
                    {
                        resourceFile.url = "";
                        FileManager.CreatFile(JSON.ToJSON(resourceList).StringToBytes(), path);
                        finish(false);
                    }
                    else
                    {
                        finish(true);
                    }
                }, Path.GetFileName(resourceFile.url));
            }
            else
            {
                finish(true);
            }
        }
    }
}
