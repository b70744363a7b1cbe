using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DalviTra.Database;
using Xunit;

namespace DalviTra.Tests
{
    /// <summary>
    /// Courseware sync and updates without HttpHelper (it answers on the WPF dispatcher): the request
    /// dictionaries HttpParam builds, the reply envelope as HttpHelper hands it to the callbacks, and
    /// what CoursewareUpdateManager does with a reply, on a real local database in the test's folder.
    /// </summary>
    public class Issue6SyncTests : TempFolder, IDisposable
    {
        public Issue6SyncTests()
        {
            FileManager.PersistentPath = Dir;
            UserInfo.User = new UserModel { user_id = 9, real_name = "T" };
        }

        public new void Dispose()
        {
            UserInfo.User = null;
            base.Dispose();
        }

        static void Call(Type type, string name, params object[] args)
        {
            type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        static PresentationDbModel Local(string sid, int version, PresentationSynchroEnum sync, string path = null)
        {
            var model = new PresentationDbModel { sid = sid, name = sid, group_id = 5, user_id = 9, version = version, is_synchro = (int)sync, unzip_path = path ?? "/c/" + sid };
            PresentationDbCommand.AddPresentationToDb(model);
            return model;
        }

        [Fact]
        public void SyncRequestsCarryTheResourceListOfTheResourceFile()
        {
            string text = "[{\"name\":\"data\",\"url\":\"http://files/1\",\"update_time\":3,\"size\":4},{\"name\":\"img\",\"type\":\"directory\",\"url\":\"\"}]";
            Write(Path.Combine("c", "resource"), text);
            var model = new PresentationDbModel { sid = "s1", name = "Unit", group_id = 5, version = 1, unzip_path = Path.Combine(Dir, "c") };

            var add = HttpParam.SubmitUserCoursewareAdd(model);
            var change = HttpParam.SubmitUserCoursewaresChange(new List<PresentationDbModel> { model }, true);
            var rename = HttpParam.SubmitUserCoursewaresChange(new List<PresentationDbModel> { model }, false);
            var list = HttpParam.UserCoursewareListByGroupId(5);

            Assert.EndsWith("synchronizationcourseware/addcoursewareinfo", (string)add["url"]);
            Assert.Equal(DataHelper.Md5(text), add["resource_md5"]);
            var resources = ((List<object>)add["resource"]).Cast<Dictionary<string, object>>().ToList();
            Assert.Equal(new object[] { "data", "http://files/1", 3, 4, "" }, new[] { "name", "url", "update_time", "size", "type" }.Select(k => resources[0][k]));
            Assert.Equal(new object[] { "img", "", "directory" }, new[] { "name", "url", "type" }.Select(k => resources[1][k]));
            Assert.EndsWith("synchronizationcourseware/updatecoursewareinfo", (string)change["url"]);
            var course = (Dictionary<string, object>)((List<object>)change["course_ware_list"]).Single();
            Assert.Equal(new object[] { "s1", 1, DataHelper.Md5(text), 2 }, new[] { "sid", "version", "resource_md5" }.Select(k => course[k]).Concat(new object[] { ((List<object>)course["resource"]).Count }));
            Assert.Null(((Dictionary<string, object>)((List<object>)rename["course_ware_list"]).Single())["resource"]);
            Assert.Equal(new object[] { 5, 9 }, new[] { list["group_id"], list["user_id"] });
            // the resource file is uploaded under the name of the address GetOneUrl gave it
            string url = BosHelper.GetOneUrl();
            Assert.Equal(HttpParam.GetHttpPre(HttpUrlTypes.FileUpload) + "ktb/usercourse/" + Path.GetFileName(url), url);
            Assert.NotEqual(url, BosHelper.GetOneUrl());
        }

        [Fact]
        public void ReplyEnvelopeGivesTypedDataAndTellsAnExpiredSignIn()
        {
            var reply = fastJSON.JSON.ToObject<ResponseModel>("{\"code\":0,\"msg\":\"\",\"validate\":\"\",\"data\":[{\"sid\":\"s1\",\"version\":3,\"resource\":[{\"name\":\"data\",\"url\":\"u\"}]}]}");
            var models = reply.GetListData<PresentationDbModel>();
            Assert.Equal(3, models.Single().version);
            Assert.Equal("u", models.Single().resource.Single().url);

            var none = fastJSON.JSON.ToObject<ResponseModel>("{\"code\":0,\"data\":null}");
            Assert.Null(none.GetData<PresentationDbModel>());
            Assert.Null(none.GetListData<PresentationDbModel>());

            var codes = new[] { 400001, 400002, 400004, 400007, 400008, 404 };
            Assert.Equal(new[] { false, true, true, true, false, false }, codes.Select(c => new ResponseModel { code = c }.IfTokenOverTime()));
        }

        [Fact]
        public void EncryptedVersionFileTellsWhetherANewerVersionWaits()
        {
            // What the GET path of HttpHelper gives GetNewVersionInfo: the decrypted text as data; version_code 7
            var response = new ResponseModel
            {
                data = DataHelper.AesDecrypt("gErzg0mf8Dov+uhBJGJGvFu4tcu/p1Q23O8MIt5G4BgTqaLp9L2gNShTwyXGJx3jBjt2p3uuD/V2M0YRU83VXg==", RequestModel.AESKey)
            };
            int own = GlobalConfig.VersionId;
            try
            {
                var version = response.GetData<AppVersionModel>().version;
                GlobalConfig.VersionId = 6;
                Assert.True(version.IfNewVersion);
                GlobalConfig.VersionId = 7;
                Assert.False(version.IfNewVersion);
            }
            finally
            {
                GlobalConfig.VersionId = own;
            }
        }

        [Fact]
        public void FolderListFromTheServerIsMergedIntoTheLocalDatabase()
        {
            Local("gone", 2, PresentationSynchroEnum.IsSync);
            PresentationDbCommand.AddPresentationGroupToDb(new PresentationGroupDbModel { id = 8, parent_id = 5, user_id = 9, group_name = "old" }, false, false);
            var reply = fastJSON.JSON.ToObject<ResponseModel>("{\"code\":0,\"data\":{\"course_ware_list\":[{\"sid\":\"new1\",\"name\":\"N1\",\"group_id\":5,\"user_id\":9,\"version\":2},"
                + "{\"sid\":\"new2\",\"name\":\"N2\",\"group_id\":5,\"user_id\":9,\"version\":1}],\"folder_list\":[{\"id\":9,\"parent_id\":5,\"group_name\":\"G\",\"user_id\":9,\"update_time\":100}]}}");
            var web = reply.GetData<WebPresentationModel>();

            Call(typeof(CoursewareUpdateManager), "SetNewCourseListToLocal", 5, web.course_ware_list);
            Call(typeof(CoursewareUpdateManager), "SetNewFolderListToLocal", 5, web.folder_list);

            var shown = PresentationDbCommand.QueryPresentationByGroupId(5).OrderBy(p => p.sid).ToList();
            Assert.Equal(new[] { "new1", "new2" }, shown.Select(p => p.sid));
            Assert.All(shown, p => Assert.False(p.IsNeedSync));
            Assert.All(shown, p => Assert.True(Directory.Exists(p.unzip_path)));
            Assert.Equal("gone", PresentationDbCommand.QueryRecyclePresentations().Single().sid);
            Assert.Equal(new[] { 9 }, PresentationDbCommand.QueryPresentationGroupByParentId(5).Select(g => g.id));
            Assert.Equal(1, PresentationDbCommand.QueryPresentationGroupById(8, (int)DbInEnum.All, true).is_recycle);
        }

        [Fact]
        public void MergeKeepsLocalChangesAndNewerVersionsAndUpdatesOlderOnes()
        {
            Local("unsynced", 2, PresentationSynchroEnum.NoSync);
            Local("newer", 5, PresentationSynchroEnum.IsSync);
            Local("older", 2, PresentationSynchroEnum.IsSync, "/c/kept");
            PresentationDbCommand.AddPresentationGroupToDb(new PresentationGroupDbModel { id = 7, parent_id = 5, user_id = 9, group_name = "a", update_time = 100 }, false, false);
            PresentationDbCommand.AddPresentationGroupToDb(new PresentationGroupDbModel { id = 8, parent_id = 5, user_id = 9, group_name = "b", update_time = 100 }, false, false);
            var web = new List<PresentationDbModel>
            {
                new PresentationDbModel { sid = "newer", name = "server", group_id = 5, user_id = 9, version = 4 },
                new PresentationDbModel { sid = "older", name = "server", group_id = 5, user_id = 9, version = 3 },
            };
            var folders = new List<PresentationGroupDbModel>
            {
                new PresentationGroupDbModel { id = 7, parent_id = 5, user_id = 9, group_name = "same time", update_time = 100 },
                new PresentationGroupDbModel { id = 8, parent_id = 5, user_id = 9, group_name = "renamed", update_time = 200 },
            };

            Call(typeof(CoursewareUpdateManager), "SetNewCourseListToLocal", 5, web);
            Call(typeof(CoursewareUpdateManager), "SetNewFolderListToLocal", 5, folders);

            var local = PresentationDbCommand.QueryPresentationByGroupId(5).ToDictionary(p => p.sid);
            Assert.Equal(new[] { "newer", "older", "unsynced" }, local.Keys.OrderBy(k => k));
            Assert.True(local["unsynced"].IsNeedSync);
            Assert.Equal(new object[] { "newer", 5 }, new object[] { local["newer"].name, local["newer"].version });
            Assert.Equal(new object[] { "server", 3, "/c/kept", false }, new object[] { local["older"].name, local["older"].version, local["older"].unzip_path, local["older"].IsNeedSync });
            Assert.Equal(new[] { "a", "renamed" }, new[] { 7, 8 }.Select(id => PresentationDbCommand.QueryPresentationGroupById(id).group_name));
        }

        [Fact]
        public void ChangedResourcesOutsideTheCoursewareFolderOrWithoutAddressAreNotDownloaded()
        {
            var resources = new List<PresentationResource>
            {
                new PresentationResource { name = "../../outside.png", url = "http://127.0.0.1:9/a.png", type = "" },
                new PresentationResource { name = "/../img", url = "http://127.0.0.1:9/img.zip", type = "directory" },
                new PresentationResource { name = "local.png", url = "", type = "" },
            };
            int progress = 0;
            string result = null;

            Call(typeof(CoursewareUpdateManager), "DownloadPresentationResource", resources, Path.Combine(Dir, "c"),
                (Action)(() => progress++), (Action)(() => result = "success"), (Action)(() => result = "error"), 0);

            Assert.Equal(3, progress);
            Assert.Equal("success", result);
        }

        [Fact]
        public void RecyclingFoldersWhenOneIsNotEmptyChangesNoneOfThem()
        {
            var empty = new PresentationGroupDbModel { id = 7, parent_id = 5, user_id = 9, group_name = "a", update_time = 100 };
            var full = new PresentationGroupDbModel { id = 8, parent_id = 5, user_id = 9, group_name = "b", update_time = 100 };
            PresentationDbCommand.AddPresentationGroupToDb(empty, false, false);
            PresentationDbCommand.AddPresentationGroupToDb(full, false, false);
            PresentationDbCommand.AddPresentationToDb(new PresentationDbModel { sid = "in", name = "in", group_id = 8, user_id = 9, version = 2, unzip_path = "/c/in" });
            string message = null;

            CoursewareSyncManager.SyncRecycle(new List<PresentationGroupDbModel> { empty, full }, (ok, msg) => message = msg);

            Assert.Equal("请先清空课件组", message);
            Assert.Equal(new[] { 0, 0, 100, 100 }, new[] { empty.is_recycle, full.is_recycle, empty.update_time, full.update_time });
        }

        [Fact]
        public void UnsyncedCoursewareIsNotUpdatedFromTheServer()
        {
            bool? finished = null;
            CoursewareUpdateManager.Update(new PresentationDbModel { sid = "x", is_synchro = (int)PresentationSynchroEnum.NoSync }, ok => finished = ok);
            Assert.False(finished);
        }
    }
}
