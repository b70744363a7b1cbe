using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DalviTra.Database;
using Xunit;

namespace DalviTra.Tests
{
    /// <summary>
    /// The pinyin character shape: the education API's `character` request that HttpParam builds, its
    /// reply read as ChineseCharacterShapeVM reads it, and the downloaded stroke animation and reading
    /// audio saved with the courseware. The view-model and the view hold WPF types, and HttpHelper and
    /// HttpDownloadHelper answer on the WPF dispatcher: those parts are followed in the issue's note.
    /// </summary>
    public class Issue19CharacterTests : TempFolder
    {
        public Issue19CharacterTests()
        {
            FileManager.PersistentPath = Dir;
        }

        [Fact]
        public void LookedUpCharacterKeepsItsReadingsAndItsFilesAreSavedWithTheCourseware()
        {
            var request = HttpParam.GetChineseCharacterInfo("长");
            Assert.Equal(new object[] { "https://education.example/api/character", "长" }, new[] { request["url"], request["character"] });
            var reply = fastJSON.JSON.ToObject<ResponseModel>("{\"code\":0,\"msg\":\"\",\"validate\":\"\",\"data\":{\"character\":\"长\"," +
                "\"animation_url\":\"https://files.example/character/chang.svg\",\"pinyin\":[{\"text\":\"cháng\",\"audio_url\":\"https://files.example/character/chang_1.wav\"}," +
                "{\"text\":\"zhǎng\",\"audio_url\":\"https://files.example/character/chang_2.wav\"}]}}");
            var info = reply.GetData<ChineseCharacterModel>();

            // the box as the lookup fills it, the files where HttpDownloadHelper left them
            var model = PresentationDbModel.GetDefaultPresentationDbModel(5);
            var shape = ShapeFactory.GetChineseCharacterShape();
            var box = ((ChineseCharacterExtStyle)shape.extensionStyle).Characters.Single();
            box.character = "长";
            box.animation_url = info.animation_url;
            box.pinyin = info.pinyin;
            box.animation_local_path = "a.svg";
            info.pinyin[0].audio_local_path = "p1.wav";
            info.pinyin[1].audio_local_path = "p2.wav";
            foreach (var name in new[] { "a.svg", "p1.wav", "p2.wav" })
                Write(Path.Combine("Temp", name), name);
            var slide = SlideFactory.BlankSlide();
            slide.shapes.Add(shape);
            var presentation = new Presentation { version = 1, width = 960, ratio = 16f / 9, slides = new ObservableCollection<Slide> { slide } };
            SaveAsEditor(model, presentation);

            var index = fastJSON.JSON.ToObject<List<PresentationResource>>(File.ReadAllText(Path.Combine(model.unzip_path, "resource")));
            Assert.Equal(new[] { "a.svg", "data", "p1.wav", "p2.wav", "resource" }, index.Select(r => r.name).OrderBy(n => n));
            Assert.Equal("p2.wav", File.ReadAllText(Path.Combine(model.unzip_path, "p2.wav")));
            var saved = ((ChineseCharacterExtStyle)OpenPresentationManager.Instance.GetPresentationFromPath(model.unzip_path).slides.Single().shapes.Single().extensionStyle).Characters.Single();
            Assert.Equal(new[] { "长", "a.svg", "cháng p1.wav", "zhǎng p2.wav" },
                new[] { saved.character, saved.animation_local_path }.Concat(saved.pinyin.Select(p => p.text + " " + p.audio_local_path)));
        }
    }
}
