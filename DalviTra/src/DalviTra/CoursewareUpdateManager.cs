/*
 * Keeps the local courseware database in step with the server and downloads changed resource
 * files. UpdateListInfo fetches a group's courseware and folder lists over HTTP and reconciles
 * each list against the local rows. Server items missing locally are added, local items missing on
 * the server are moved to the recycle state, and matching items are updated when their version or
 * update time calls for it. Update handles a single courseware: it compares checksum and version,
 * rewrites the row, and downloads only the changed resources one at a time with a shared retry
 * budget. All results are reported through finish callbacks.
 */
using fastJSON;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DalviTra
{
    /// <summary>
    /// 用户课件更新管理器
    /// </summary>
    public class CoursewareUpdateManager
    {
        #region 事件
        /// <summary>
        /// 刷新列表数据
        /// </summary>
        /// <param name="finish">结束回调</param>
        public static void UpdateListInfo(int groupId, Action<bool> finish)
        {
            // finish receives true once both lists are reconciled, and false when the HTTP request
            // fails.
            RefreshPresentationList(groupId, (bool success) =>
            {
                finish(success);
                LogHelper.Log("刷新列表完成" + success.ToString());
            });
        }

        /// <summary>
        /// 从网络加载课件基础数据
        /// </summary>
        /// <param name="finish"></param>
        private static void RefreshPresentationList(int groupId, Action<bool> finish)
        {
            // A missing payload or missing lists are treated as empty. The reconcile then recycles
            // every synced local item of the group, since none of them is found on the server, and
            // still reports true.
            HttpHelper.Post(HttpParam.UserCoursewareListByGroupId(groupId), (str, res) =>
            {
                List<PresentationDbModel> courseList = null;
                List<PresentationGroupDbModel> folderList = null;
                WebPresentationModel model = res.GetData<WebPresentationModel>();
                if (model != null)
                {
                    courseList = model.course_ware_list;
                    folderList = model.folder_list;
                }
                if (courseList == null)
                {
                    courseList = new List<PresentationDbModel>();
                }
                if (folderList == null)
                {
                    folderList = new List<PresentationGroupDbModel>();
                }
                SetNewCourseListToLocal(groupId, courseList);
                SetNewFolderListToLocal(groupId, folderList);
                finish(true);
            }, res =>
            {
                finish(false);
            }, false);
        }

        /// <summary>
        /// Walks the local rows from the end and pairs each with the server item of the same sid,
        /// removing that item from newCourseList. Whatever remains afterwards exists only on the
        /// server and is inserted by the second loop. Example: local {A,B} and server {B,C}: A is
        /// recycled, B is refreshed, C is inserted. The caller's list is modified.
        /// </summary>
        private static void SetNewCourseListToLocal(int groupId, List<PresentationDbModel> newCourseList)
        {
            List<PresentationDbModel> oldList = PresentationDbCommand.QueryPresentationByGroupId(groupId, (int)DbInEnum.All, (int)DbOutEnum.PresentationAbstract);
            if (oldList == null)
            {
                oldList = new List<PresentationDbModel>();
            }
            for (int i = oldList.Count - 1; i >= 0; i--)
            {
                PresentationDbModel webModel = null;
                BaseModel foundModel = newCourseList.Find((p) => { return p.sid == oldList[i].sid; });
                if (foundModel != null && foundModel is PresentationDbModel)
                {
                    webModel = foundModel as PresentationDbModel;
                    newCourseList.Remove(webModel);
                }
                RefreshPresentationDbFromWeb(oldList[i], webModel);
            }
            foreach (PresentationDbModel model in newCourseList)
            {
                RefreshPresentationDbFromWeb(null, model);
            }
        }

        /// <summary>
        /// Same reconcile as for courseware, except that folders are matched by id and the local
        /// query is by parent id.
        /// </summary>
        private static void SetNewFolderListToLocal(int parentId, List<PresentationGroupDbModel> newList)
        {
            List<PresentationGroupDbModel> oldList = PresentationDbCommand.QueryPresentationGroupByParentId(parentId, (int)DbInEnum.All, (int)DbOutEnum.PresentationAbstract);
            if (oldList == null)
            {
                oldList = new List<PresentationGroupDbModel>();
            }
            for (int i = oldList.Count - 1; i >= 0; i--)
            {
                PresentationGroupDbModel webGroup = null;
                BaseModel foundModel = newList.Find((p) => { return p.id == oldList[i].id; });
                if (foundModel != null && foundModel is PresentationGroupDbModel)
                {
                    webGroup = foundModel as PresentationGroupDbModel;
                    newList.Remove(webGroup);
                }
                RefreshPresentationGroupDbFromWeb(oldList[i], webGroup);
            }
            foreach (PresentationGroupDbModel model in newList)
            {
                RefreshPresentationGroupDbFromWeb(null, model);
            }
        }

        /// <summary>
        /// With no server counterpart, a folder that is not yet recycled is recycled. Otherwise, a
        /// folder that was not passed in is looked up by id, and a row with id 0 counts as absent.
        /// Absent folders are inserted, and existing ones are overwritten only when update_time
        /// differs.
        /// </summary>
        private static void RefreshPresentationGroupDbFromWeb(PresentationGroupDbModel group, PresentationGroupDbModel webGroup)
        {
            if (webGroup == null)
            {
                if (group != null && group.is_recycle == (int)RecycleEnum.No)
                {
                    PresentationDbCommand.RecyclePresentationGroup(group);
                }
            }
            else
            {
                if (group == null)
                {
                    group = PresentationDbCommand.QueryPresentationGroupById(webGroup.id);
                    if (group != null && group.id == 0)
                    {
                        group = null;
                    }
                }
                if (group == null)
                {
                    PresentationDbCommand.AddPresentationGroupToDb(webGroup);
                }
                else if (group.id == webGroup.id)
                {
                    if (group.update_time != webGroup.update_time)
                    {
                        PresentationDbCommand.UpdatePresentaionGroupToDb(webGroup);
                    }
                }
            }
        }

        /// <summary>
        /// Rows marked NoSync are never touched, not even recycled. A new item gets the IsSync flag
        /// and a fresh unzip path before insertion. An existing one keeps its local unzip_path, so
        /// the row still points at the same folder.
        /// </summary>
        private static void RefreshPresentationDbFromWeb(PresentationDbModel model, PresentationDbModel webModel)
        {
            if (model != null && model.is_synchro == (int)PresentationSynchroEnum.NoSync)
            {
                return;
            }
            if (webModel == null)
            {
                if (model != null && model.is_recycle == (int)RecycleEnum.No)
                {
                    PresentationDbCommand.RecyclePresentation(model);
                }
            }
            else
            {
                if (model == null)
                {
                    // A server-only item may still have a local row that the group query did not
                    // return. A returned row with an empty sid counts as absent.
                    model = PresentationDbCommand.QueryPresentationById(webModel.sid);
                    if (model != null && string.IsNullOrEmpty(model.sid))
                    {
                        model = null;
                    }
                }
                if (model == null)
                {
                    webModel.is_synchro = (int)PresentationSynchroEnum.IsSync;
                    webModel.unzip_path = FileManager.CreateNewPresentationPath();
                    PresentationDbCommand.AddPresentationToDb(webModel);
                }
                else if (model.sid.Equals(webModel.sid))
                {
                    // Equal versions still overwrite, so metadata changed without a version bump
                    // is copied. A local version 3 against a server version 2 keeps the local row.
                    if (model.version <= webModel.version)
                    {
                        webModel.is_synchro = (int)PresentationSynchroEnum.IsSync;
                        webModel.unzip_path = model.unzip_path;
                        PresentationDbCommand.UpdatePresentaionToDb(webModel);
                    }
                }
            }
        }

        /// <summary>
        /// 更新资源文件
        /// </summary>
        /// <param name="model"></param>
        public static void Update(PresentationDbModel model, Action<bool> finish, Action<double> progress = null)
        {
            // NoSync courseware is reported as a failure without sending any request.
            if (model.is_synchro == (int)PresentationSynchroEnum.NoSync)
            {
                finish(false);
                return;
            }
            HttpHelper.Post(HttpParam.UserCoursewareResourceById(model.sid), (str, res) =>
            {
                PresentationDbModel webModel = res.GetData<PresentationDbModel>();
                if (webModel != null)
                {
                    if (model.resource_md5.Equals(webModel.resource_md5) && model.version == webModel.version)
                    {
                        finish(true);
                    }
                    else
                    {
                        // The row is rewritten before any download starts, so a later download
                        // failure does not roll it back.
                        webModel.is_synchro = (int)PresentationSynchroEnum.IsSync;
                        webModel.unzip_path = model.unzip_path;
                        PresentationDbCommand.UpdatePresentaionToDb(webModel);
                        if (!model.resource_md5.Equals(webModel.resource_md5))
                        {
                            List<PresentationResource> modelResources = new List<PresentationResource>(model.resource ?? new List<PresentationResource>());
                            List<PresentationResource> webResources = webModel.resource == null ? null : new List<PresentationResource>(webModel.resource);
                            if (webResources == null)
                            {
                                webResources = new List<PresentationResource>();
                            }

                            // Removes from webResources each entry that has an identical name,
                            // update_time and url in the local copy, consuming one local match
                            // each; what remains is downloaded. Example: local {a@1, b@1} and
                            // server {a@1, b@2, c@1} leaves {b@2, c@1}. Going backwards lets
                            // RemoveAt(i) skip no unvisited entry, and the break leaves the
                            // foreach right after its list is changed.
                            for (int i = webResources.Count - 1; i >= 0; i--)
                            {
                                foreach (PresentationResource resource in modelResources)
                                {
                                    if (resource.name.Equals(webResources[i].name) && resource.update_time == webResources[i].update_time && resource.url.Equals(webResources[i].url))
                                    {
                                        modelResources.Remove(resource);
                                        webResources.RemoveAt(i);
                                        break;
                                    }
                                }
                            }
                            if (webResources.Count == 0)
                            {
                                finish(true);
                            }
                            else
                            {
                                // Progress is finished entries over the initial count, so 4
                                // entries report 0.25, 0.5, 0.75 and 1.0. Skipped entries (empty
                                // url, or a path outside the folder) also count.
                                int totalCount = webResources.Count;
                                int finishCount = 0;
                                DownloadPresentationResource(webResources, model.unzip_path, () =>
                                {
                                    finishCount += 1;
                                    progress?.Invoke(1.0 * finishCount / totalCount);
                                }, () =>
                                {
                                    // After every entry succeeds, the complete server resource
                                    // list, including unchanged entries, is written as JSON to a
                                    // file named resource in the courseware folder.
                                    string resourceDbPath = Path.Combine(model.unzip_path, "resource");
                                    FileManager.CreatFile(DataHelper.StringToBytes(JSON.ToJSON(webModel.resource)), resourceDbPath);
                                    finish(true);
                                }, () =>
                                {
                                    finish(false);
                                });
                            }
                        }
                        else
                        {
                            finish(true);
                        }
                    }
                }
                else
                {
                    finish(false);
                }
            }, err =>
            {
                finish(false);
            }, false);
        }

        /// <summary>
        /// Consumes the list head-first. The next call is made from the download's completion
        /// callback, so only one transfer runs at a time. A failed entry is appended to the end and
        /// errorTimes grows. errorTimes is a total across all entries, so six failures in any mix
        /// end the batch with errorAction, even if entries are still pending.
        /// </summary>
        private static void DownloadPresentationResource(List<PresentationResource> resources, string dirPath, Action progressAction, Action successAction, Action errorAction, int errorTimes = 0)
        {
            if (errorTimes >= 6)
            {
                errorAction();
                return;
            }
            if (resources.Count > 0)
            {
                var resource = resources[0];
                resources.RemoveAt(0);
                if (!string.IsNullOrEmpty(resource.url))
                {
                    string url = resource.url;
                    // Urls lacking the longer path form are rewritten to it; urls that already
                    // contain it, or that lack the shorter form, pass unchanged.
                    if (!url.Contains("bj.bcebos.com/belralor/ktb/usercourse"))
                    {
                        url = url.Replace("bj.bcebos.com/belralor", "bj.bcebos.com/belralor/ktb/usercourse");
                    }

                    string msg = string.Format("文件下载{0}:{1}", resource.name, url);
                    LogHelper.Log(msg);

                    // A directory entry is downloaded as a zip to a temp file, after deleting any
                    // leftover file there, and extracted into dirPath combined with the entry
                    // name. An exception while unzipping requeues the entry as a failed attempt.
                    if (resource.type.Equals("directory"))
                    {
                        // Leading and trailing slashes are trimmed so the name stays relative; a
                        // rooted name would make Path.Combine drop dirPath.
                        string dirName = resource.name.Trim($@"/".ToCharArray());
                        // Entries whose path resolves outside the courseware folder, such as ../x,
                        // are skipped but still counted as progress.
                        if (!IsInsideFolder(dirPath, dirName))
                        {
                            LogHelper.Log("文件路径超出课件目录:" + resource.name);
                            progressAction();
                            DownloadPresentationResource(resources, dirPath, progressAction, successAction, errorAction, errorTimes);
                            return;
                        }
                        string tempZip = FileManager.GetTempPath(dirName + "_temp");
                        if (FileManager.IsFileExist(tempZip))
                        {
                            FileManager.DeleteFile(tempZip);
                        }
                        HttpDownloadHelper.DownloadResourceToOutside(url, tempZip, (path, ifSuccess) =>
                        {
                            if (ifSuccess)
                            {
                                try
                                {
                                    ZipUtil.Unzip(tempZip, Path.Combine(dirPath, dirName));
                                    progressAction();
                                    DownloadPresentationResource(resources, dirPath, progressAction, successAction, errorAction, errorTimes);
                                }
                                catch
                                {
                                    resources.Add(resource);
                                    DownloadPresentationResource(resources, dirPath, progressAction, successAction, errorAction, errorTimes + 1);
                                }
                            }
                            else
                            {
                                resources.Add(resource);
                                DownloadPresentationResource(resources, dirPath, progressAction, successAction, errorAction, errorTimes + 1);
                            }
                        });
                    }
                    else
                    {
                        string path = resource.name.Trim($@"/".ToCharArray());
                        if (!IsInsideFolder(dirPath, path))
                        {
                            LogHelper.Log("文件路径超出课件目录:" + resource.name);
                            progressAction();
                            DownloadPresentationResource(resources, dirPath, progressAction, successAction, errorAction, errorTimes);
                            return;
                        }
                        HttpDownloadHelper.DownloadResourceToOutside(url, Path.Combine(dirPath, path), (p, ifSuccess) =>
                        {
                            if (ifSuccess)
                            {
                                progressAction();
                                DownloadPresentationResource(resources, dirPath, progressAction, successAction, errorAction, errorTimes);

                            }
                            else
                            {
                                resources.Add(resource);
                                DownloadPresentationResource(resources, dirPath, progressAction, successAction, errorAction, errorTimes + 1);
                            }
                        });
                    }
                }
                else
                {
                    progressAction();
                    DownloadPresentationResource(resources, dirPath, progressAction, successAction, errorAction, errorTimes);
                }
            }
            else
            {
                successAction();
            }
        }

        /// <summary>
        /// Resolves both paths to absolute form and requires the result to start with the base plus
        /// a trailing separator, so a sibling folder c10 does not pass as inside c1. Example: base
        /// /data/c1/ with ../c2/f resolves to /data/c2/f and is rejected. The comparison ignores
        /// case, and an empty dirPath means the current directory.
        /// </summary>
        private static bool IsInsideFolder(string dirPath, string relativePath)
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(dirPath) ? "." : dirPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(basePath, relativePath));
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }

    /// <summary>
    /// Groups a courseware model with a finish callback and an update action.
    /// </summary>
    public class SyncItem
    {
        public PresentationDbModel model;
        public Action<bool> finish;
        public Action updateAction;
    }
}
