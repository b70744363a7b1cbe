using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DalviTra.Database;
using Xunit;

namespace DalviTra.Tests
{
    /// <summary>
    /// The home page's coursewares on disk: a new courseware, its save with the resource index, the .qj
    /// export and the reading back of a .qj. The view-models (UserCoursewareVM, RecycleCoursewareVM) hold
    /// WPF fields and do not load under Mono; their import check is followed in the issue's note.
    /// </summary>
    public class Issue5HomeTests : TempFolder
    {
        readonly byte[] png = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();

        public Issue5HomeTests()
        {
            FileManager.PersistentPath = Dir;
        }

        static Presentation WithShapes(params Shape[] shapes)
        {
            var slide = SlideFactory.BlankSlide();
            foreach (var shape in shapes)
                slide.shapes.Add(shape);
            return new Presentation { version = 1, width = 960, ratio = 16f / 9, slides = new ObservableCollection<Slide> { slide } };
        }

        static Shape Media(ShapeType type, string media)
        {
            var shape = ShapeFactory.BlankShape(type);
            shape.media = media;
            return shape;
        }

        [Fact]
        public void NewCoursewareIsStoredInItsFolderAndOpensWithOneBlankSlide()
        {
            var model = PresentationDbModel.GetDefaultPresentationDbModel(5);

            Assert.True(Directory.Exists(model.unzip_path));
            Assert.StartsWith(Dir, model.unzip_path);
            Assert.Equal(model.sid, PresentationDbCommand.QueryPresentationByGroupId(5).Single().sid);
            var opened = OpenPresentationManager.Instance.GetPresentationFromPath(model.unzip_path);
            Assert.Empty(opened.slides.Single().shapes);

            File.WriteAllText(Path.Combine(model.unzip_path, "data"), "{broken");
            Assert.Single(OpenPresentationManager.Instance.GetPresentationFromPath(model.unzip_path).slides);
        }

        [Fact]
        public void SaveWritesTheDataAndAResourceIndexOfWhatTheCoursewareUses()
        {
            var model = PresentationDbModel.GetDefaultPresentationDbModel(5);
            string folder = model.unzip_path;
            File.WriteAllBytes(Path.Combine(folder, "a.png"), png);
            Write(Path.Combine(folder, "old.mp3"), "no longer used");
            Write(Path.Combine(folder, "stray", "x.png"), "no longer used");
            Write(Path.Combine("Temp", "b.mp3"), "inserted in the editor");
            File.WriteAllText(Path.Combine(folder, "resource"), fastJSON.JSON.ToJSON(new List<PresentationResource>
            {
                new PresentationResource { name = "a.png", url = "http://store/a.png" },
                new PresentationResource { name = "gone.png", url = "http://store/gone.png" },
                new PresentationResource { name = "resource", url = "http://store/resource" },
            }));
            var presentation = WithShapes(Media(ShapeType.msoPicture, "a.png"), Media(ShapeType.msoAudio, "b.mp3"));

            SaveAsEditor(model, presentation);

            var index = fastJSON.JSON.ToObject<List<PresentationResource>>(File.ReadAllText(Path.Combine(folder, "resource")));
            Assert.Equal(new[] { "a.png", "b.mp3", "data", "resource" }, index.Select(r => r.name).OrderBy(n => n));
            Assert.Equal("http://store/a.png", index.Single(r => r.name == "a.png").url);
            Assert.True(string.IsNullOrEmpty(index.Single(r => r.name == "resource").url));
            Assert.Equal("inserted in the editor", File.ReadAllText(Path.Combine(folder, "b.mp3")));
            Assert.False(File.Exists(Path.Combine(folder, "old.mp3")));
            Assert.False(Directory.Exists(Path.Combine(folder, "stray")));
            Assert.Equal(2, OpenPresentationManager.Instance.GetPresentationFromPath(folder).slides.Single().shapes.Count);
            Assert.True(PresentationDbCommand.QueryPresentationById(model.sid).size > 0);
        }

        [Fact]
        public void ExportedQjCarriesTheCoursewareAndItsInfoForTheImport()
        {
            var model = new PresentationDbModel { sid = "7", name = "第一课", group_id = 5, version = 3, unzip_path = Path.Combine(Dir, "c") };
            File.WriteAllBytes(Write(Path.Combine("c", "a.png"), ""), png);
            Write(Path.Combine("c", "data"), fastJSON.JSON.ToJSON(WithShapes(Media(ShapeType.msoPicture, "a.png"))));
            string qj = Path.Combine(Dir, "out", "第一课.qj");
            bool? exported = null;

            PresentationSaveManager.ExportQjFileToZip(model, qj, (success, message) => exported = success);

            Assert.True(exported);
            var imported = Path.Combine(Dir, "imported");
            ZipUtil.Unzip(qj, imported);
            var info = fastJSON.JSON.ToObject<PresentationDbModel>(FileManager.ReadFile(Path.Combine(imported, "ModelInfo")));
            Assert.Equal(new object[] { "7", "第一课", 3, GlobalConfig.VersionId }, new object[] { info.sid, info.name, info.version, info.app_version });
            Assert.Equal(png, File.ReadAllBytes(Path.Combine(imported, "a.png")));
            Assert.Equal("a.png", OpenPresentationManager.Instance.GetPresentationFromPath(imported).slides.Single().shapes.Single().media);

            // a package that cannot be written (here its folder is a file) is reported as a failure
            PresentationSaveManager.ExportQjFileToZip(model, Path.Combine(qj, "第一课.qj"), (success, message) => exported = success);
            Assert.False(exported);
        }

        [Fact]
        public void SavingAnOpenedQjWritesTheChangesBackIntoIt()
        {
            var model = new PresentationDbModel { name = "outside", unzip_path = Path.Combine(Dir, "c") };
            Write(Path.Combine("c", "a.png"), "a");
            Write(Path.Combine("c", "data"), fastJSON.JSON.ToJSON(WithShapes(Media(ShapeType.msoPicture, "a.png"))));
            string qj = Path.Combine(Dir, "outside.qj");
            PresentationSaveManager.ExportQjFileToZip(model, qj);

            File.Delete(Path.Combine(Dir, "c", "a.png"));
            File.WriteAllBytes(Write(Path.Combine("c", "b.png"), ""), png);
            Write(Path.Combine("c", "data"), fastJSON.JSON.ToJSON(WithShapes(Media(ShapeType.msoPicture, "b.png"))));
            bool? saved = null;
            PresentationSaveManager.ExportQjFileToZip(model, qj, (success, message) => saved = success);

            Assert.True(saved);
            var reopened = Path.Combine(Dir, "reopened");
            ZipUtil.Unzip(qj, reopened);
            Assert.Equal(new[] { "ModelInfo", "b.png", "data" }, Directory.GetFiles(reopened).Select(Path.GetFileName).OrderBy(n => n, System.StringComparer.Ordinal));
            Assert.Equal(png, File.ReadAllBytes(Path.Combine(reopened, "b.png")));
            Assert.Equal("b.png", OpenPresentationManager.Instance.GetPresentationFromPath(reopened).slides.Single().shapes.Single().media);
        }
    }
}
