using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalviTra.Database;
using Xunit;

namespace DalviTra.Tests
{
    /// <summary>
    /// The local courseware database on a real SQLite file: FileManager.PersistentPath points
    /// FileManager.GetDBPath (and new courseware folders) at this test's temporary folder.
    /// </summary>
    public class DatabaseTests : TempFolder
    {
        public DatabaseTests()
        {
            FileManager.PersistentPath = Dir;
        }

        static PresentationDbModel Courseware(string sid, string name, int groupId, int userId = 0)
        {
            return new PresentationDbModel
            {
                sid = sid, name = name, group_id = groupId, user_id = userId, version = 2, unzip_path = "/c/" + sid,
                resource = new List<PresentationResource> { new PresentationResource { name = "a.png", url = "u", size = 3 } }
            };
        }

        [Fact]
        public void CoursewareIsAddedQueriedByIdGroupAndNameAndUpdated()
        {
            var model = Courseware("1", "Unit One", 5);
            Assert.True(PresentationDbCommand.AddPresentationToDb(model, true, true));
            PresentationDbCommand.AddPresentationToDb(Courseware("2", "Unit Two", 6));
            PresentationDbCommand.AddPresentationToDb(Courseware("3", "Unit Three", 5, userId: 9));

            Assert.True(model.update_time > 0);
            var read = PresentationDbCommand.QueryPresentationById("1");
            Assert.Equal(new object[] { "Unit One", 5, 2, model.update_time, "/c/1" }, new object[] { read.name, read.group_id, read.version, read.update_time, read.unzip_path });
            Assert.Equal("a.png", read.resource.Single().name);
            Assert.Empty(PresentationDbCommand.QueryPresentationById("1", 0, true).resource);
            Assert.Equal(new[] { "1" }, PresentationDbCommand.QueryPresentationByGroupId(5).Select(p => p.sid));
            Assert.Equal(new[] { "1" }, PresentationDbCommand.QueryPresentationByName("unit o").Select(p => p.sid));

            read.name = "Renamed";
            read.is_synchro = (int)PresentationSynchroEnum.IsSync;
            Assert.True(PresentationDbCommand.UpdatePresentaionToDb(read));
            var again = PresentationDbCommand.QueryPresentationById("1");
            Assert.Equal("Renamed", again.name);
            Assert.False(again.IsNeedSync);
        }

        [Fact]
        public void CoursewareIsRecycledRestoredAndDeleted()
        {
            var model = Courseware("1", "a", 5);
            PresentationDbCommand.AddPresentationToDb(model);

            PresentationDbCommand.RecyclePresentation(model);
            Assert.Empty(PresentationDbCommand.QueryPresentationByGroupId(5));
            Assert.Single(PresentationDbCommand.QueryPresentationByGroupId(5, (int)DbInEnum.All, (int)DbOutEnum.PresentationAbstract));
            Assert.Equal("1", PresentationDbCommand.QueryRecyclePresentations().Single().sid);
            Assert.Null(PresentationDbCommand.QueryPresentationById("1", 0, true).sid);

            PresentationDbCommand.UnRecycleAllPresentation();
            Assert.Single(PresentationDbCommand.QueryPresentationByGroupId(5));

            PresentationDbCommand.RecyclePresentation(model);
            PresentationDbCommand.DeleteAllPresentationFromRecycle();
            Assert.Null(PresentationDbCommand.QueryPresentationById("1").sid);

            PresentationDbCommand.AddPresentationToDb(Courseware("2", "b", 5));
            PresentationDbCommand.DeletePresentaionFromDb(new PresentationDbModel { sid = "2" });
            Assert.Empty(PresentationDbCommand.QueryPresentationByGroupId(5, -1, 0));
        }

        [Fact]
        public void FolderIsAddedQueriedUpdatedAndRecycled()
        {
            var group = new PresentationGroupDbModel { id = 7, parent_id = 0, group_name = "Grade 1", update_time = 100 };
            Assert.True(PresentationDbCommand.AddPresentationGroupToDb(group, false, false));

            Assert.Equal("Grade 1", PresentationDbCommand.QueryPresentationGroupById(7).group_name);
            Assert.Equal(new[] { 7 }, PresentationDbCommand.QueryPresentationGroupByParentId(0).Select(g => g.id));

            group.group_name = "Grade 2";
            PresentationDbCommand.UpdatePresentaionGroupToDb(group, true, true);
            var read = PresentationDbCommand.QueryPresentationGroupById(7, 0, true);
            Assert.Equal("Grade 2", read.NameText);
            Assert.True(read.update_time > 100);

            PresentationDbCommand.RecyclePresentationGroup(group);
            Assert.Empty(PresentationDbCommand.QueryPresentationGroupByParentId(0, 0, 0));
            Assert.Equal(1, PresentationDbCommand.QueryPresentationGroupByParentId(0, (int)DbInEnum.All, 0).Single().is_recycle);
        }

        [Fact]
        public void MissingCoursewareAndFolderAreEmptyObjects()
        {
            var model = PresentationDbCommand.QueryPresentationById("none");
            var group = PresentationDbCommand.QueryPresentationGroupById(42);

            Assert.True(string.IsNullOrEmpty(model.sid));
            Assert.True(model.IsOutFile());
            Assert.Equal(0, group.id);
            Assert.False(PresentationDbCommand.UpdatePresentaionToDb(Courseware("none", "x", 0)));
        }

        [Fact]
        public void NewCoursewareGetsAFolderAndARow()
        {
            var model = PresentationDbModel.GetDefaultPresentationDbModel(3);

            Assert.True(Directory.Exists(model.unzip_path));
            Assert.StartsWith(Path.Combine(Dir, "0", "Presentation"), model.unzip_path);
            var read = PresentationDbCommand.QueryPresentationById(model.sid);
            Assert.Equal(new object[] { 3, 1, model.unzip_path }, new object[] { read.group_id, read.version, read.unzip_path });
            Assert.True(read.IsNeedSync);
            Assert.False(read.IsOutFile());
        }

        [Fact]
        public void ResourceInfoIsReadFromTheResourceFile()
        {
            var model = new PresentationDbModel { unzip_path = Dir };
            model.ResetResourceInfo();
            Assert.Empty(model.resource);
            Assert.Equal("", model.resource_md5);

            string text = "[{\"name\":\"data\",\"url\":\"\"},{\"name\":\"img\",\"type\":\"directory\"}]";
            Write("resource", text);
            model.ResetResourceInfo();

            Assert.Equal(new[] { "data", "img" }, model.resource.Select(r => r.name));
            Assert.Equal(DataHelper.Md5(text), model.resource_md5);
        }

        [Fact]
        public void ConfigIsSetAndRead()
        {
            Assert.Null(ConfigCommand.Instance.Get("netpad"));

            ConfigCommand.Instance.Set<string>("netpad", "[1]");
            ConfigCommand.Instance.Set("netpad", "[2]");

            Assert.Equal("[2]", ConfigCommand.Instance.Get("netpad"));
        }
    }
}
