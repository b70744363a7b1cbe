using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace DalviTra.Tests
{
    /// <summary>
    /// The courseware editor where it loads no WPF type (PrepareEditorVM and the shape view-models do): shapes and slides,
    /// their copies and order, the resource lists and the save, the undo records of attribute changes, text attributes.
    /// </summary>
    public class Issue7EditorTests : TempFolder, IDisposable
    {
        readonly List<BaseVM> vms = new List<BaseVM>();

        public Issue7EditorTests()
        {
            FileManager.PersistentPath = Dir;
        }

        T Track<T>(T vm) where T : BaseVM
        {
            vms.Add(vm);
            return vm;
        }

        void IDisposable.Dispose()
        {
            vms.ForEach(MessengerHelper.UnRegister);
            PrepareVM.Instance = null;
            SlideListVM.Instance = null;
            ActionManager.ClearAction();
            Dispose();
        }

        [Fact]
        public void TextShapeKeepsItsTextAsPlainTextAndRtf()
        {
            const string text = "Hi {x} \\ y\n你好";
            var shape = ShapeFactory.BlankTextShape(text);

            Assert.Equal(text, shape.TextRange.Text);
            Assert.Equal(text, RtfHelper.RtfToString(shape.TextRange.Rtf));
            Assert.Equal("", RtfHelper.RtfToString(ShapeFactory.BlankTextShape().TextRange.Rtf));
            Assert.Equal("", RtfHelper.RtfToString(ShapeFactory.BlankFourLineShape().TextRange.Rtf));
        }

        [Fact]
        public void CopiedShapeIsADeepCopyWithANewIdMovedBy20()
        {
            var audio = ShapeFactory.AudioShapeFromPresentation("a.mp3");
            audio.id = 1;
            ((AudioExtStyle)audio.extensionStyle).RepeatCount = 2;

            var copy = ShapeFactory.CopyShape(audio);
            var style = Assert.IsType<AudioExtStyle>(copy.extensionStyle);
            style.RepeatCount = 3;

            Assert.NotEqual(1, copy.id);
            Assert.Equal(new[] { -50.0, -20, -70, -40 }, new[] { copy.shapeStyle.X, copy.shapeStyle.Y, audio.shapeStyle.X, audio.shapeStyle.Y });
            Assert.Equal("a.mp3", copy.media);
            Assert.Equal(2, ((AudioExtStyle)audio.extensionStyle).RepeatCount);
        }

        [Fact]
        public void CopiedSlideGetsANewIdAndKeepsItsShapesWithTheirAnimations()
        {
            var slide = SlideFactory.BlankSlide();
            slide.id = 1;
            slide.BackgroundImage = "bg.png";
            var shape = ShapeFactory.BlankTextShape("a");
            slide.shapes.Add(shape);
            slide.timeLine.Add(new ZAnimation { shapeId = shape.id, animationType = AnimationType.MoveIn });

            var copy = SlideFactory.CopySlide(slide);
            copy.shapes[0].TextRange.Text = "b";

            Assert.NotEqual(1, copy.id);
            Assert.Equal("bg.png", copy.BackgroundImage);
            Assert.Equal("a", shape.TextRange.Text);
            Assert.Equal(AnimationType.MoveIn, copy.GetZAnimationByShape(copy.shapes[0]).Single().animationType);
        }

        [Fact]
        public void SlidesAreAddedMovedAndRemovedInThePresentationAndTheSlideListTogether()
        {
            var prepare = Track(new PrepareVM());
            var list = Track(new SlideListVM());
            prepare.Presentation = new Presentation { slides = new ObservableCollection<Slide> { SlideFactory.BlankSlide(), SlideFactory.BlankSlide() } };
            foreach (var slide in prepare.Presentation.slides)
            {
                list.SlideItemVMs.Add(Track(new SlideItemVM(slide)));
            }
            var first = list.SlideItemVMs[0];
            var second = list.SlideItemVMs[1];

            var added = Track(new SlideItemVM(SlideFactory.BlankSlide(), 1));
            Assert.Equal(new[] { first, added, second }, list.SlideItemVMs);
            first.Sort = 2;
            Assert.Equal(new[] { added, second, first }, list.SlideItemVMs);
            added.Remove();

            Assert.Equal(new[] { second, first }, list.SlideItemVMs);
            Assert.Equal(list.SlideItemVMs.Select(vm => vm.Slide), prepare.Presentation.slides);
            Assert.Equal(new[] { -1, 1 }, new[] { added.Sort, first.Sort });
        }

        [Fact]
        public void ResourceListsNameEveryFileTheSlidesUse()
        {
            var video = ShapeFactory.VideoShapeFromPresentation("v.mp4");
            ((VideoExtStyle)video.extensionStyle).Snapshot = "v.jpg";
            var word = ShapeFactory.BlankShape(ShapeType.msoWord);
            var wordData = new WordModel { audio_url = "w.mp3", sentence_audio_url = new List<string> { "s1.mp3", "s2.mp3" }, image_local_path = "w.png" };
            word.extensionStyle = new WordExtStyle { wordData = wordData };
            var netPad = ShapeFactory.GetNetPadShape(new NetPadExtStyle { thumbnail_url = "https://netpad.example/t.png", thumbnail_local_path = "t.png" });
            var character = ShapeFactory.GetChineseCharacterShape();
            var model = ((ChineseCharacterExtStyle)character.extensionStyle).Characters[0];
            model.animation_local_path = "c.gif";
            model.pinyin = new List<ChineseCharacterPinyinModel> { new ChineseCharacterPinyinModel { audio_local_path = "p.mp3" }, new ChineseCharacterPinyinModel() };
            var slide = SlideFactory.BlankSlide();
            slide.BackgroundImage = "bg.png";
            foreach (var shape in new[] { ShapeFactory.AudioShapeFromPresentation("a.mp3"), ShapeFactory.BlankTextShape("t"), video, word, netPad, character })
            {
                slide.shapes.Add(shape);
            }
            var presentation = new Presentation { slides = new ObservableCollection<Slide> { slide, SlideFactory.BlankSlide() } };

            Assert.Equal(new[] { "a.mp3", "v.mp4", "v.jpg", "w.mp3", "s1.mp3", "w.png", "t.png", "c.gif", "p.mp3", "bg.png" },
                PresentationSaveManager.GetPresentationResourceList(presentation));
        }

        [Fact]
        public void SaveWritesTheSlidesTakesInNewMediaDropsUnusedFilesAndMarksTheCoursewareForSync()
        {
            var model = PresentationDbModel.GetDefaultPresentationDbModel(0);
            model.is_synchro = (int)PresentationSynchroEnum.IsSync;
            PresentationDbCommand.UpdatePresentaionToDb(model);
            string folder = model.unzip_path;
            // the editor's open courseware (PrepareVM.PresentationDbModel's setter goes on to the WPF slide list)
            var prepare = Track(new PrepareVM());
            typeof(PrepareVM).GetField("presentationDbModel", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(prepare, model);
            var presentation = OpenPresentationManager.Instance.GetPresentationFromPath(folder);
            Assert.Equal(presentation.contentMd5, presentation.GetNewContentMd5());

            Write(Path.Combine("Temp", "a.mp3"), "inserted audio");
            File.WriteAllText(Path.Combine(folder, "bg.png"), "background");
            File.WriteAllText(Path.Combine(folder, "old.png"), "no longer used");
            Directory.CreateDirectory(Path.Combine(folder, "old"));
            presentation.slides[0].shapes.Add(ShapeFactory.AudioShapeFromPresentation("a.mp3"));
            presentation.slides[0].BackgroundImage = "bg.png";
            PresentationSaveManager.SavePresentationToDbAndDist(model, presentation);

            Assert.Equal("inserted audio", File.ReadAllText(Path.Combine(folder, "a.mp3")));
            Assert.False(File.Exists(Path.Combine(folder, "old.png")));
            Assert.False(Directory.Exists(Path.Combine(folder, "old")));
            model.ResetResourceInfo();
            Assert.Equal(new[] { "a.mp3", "bg.png", "data", "resource" }, model.resource.Select(r => r.name).OrderBy(n => n, StringComparer.Ordinal));
            Assert.True(PresentationDbCommand.QueryPresentationById(model.sid).IsNeedSync);

            var reopened = OpenPresentationManager.Instance.GetPresentationFromPath(folder);
            Assert.Equal("a.mp3", reopened.slides[0].shapes.Single().media);
            Assert.Equal(reopened.contentMd5, reopened.GetNewContentMd5());
            reopened.slides[0].shapes[0].shapeStyle.X = 5;
            Assert.NotEqual(reopened.contentMd5, reopened.GetNewContentMd5());
        }

        [Fact]
        public void AttributeStepsRecordTheShapeBeforeAndAfterAndRepeatedStepsMerge()
        {
            Track(new SlideListVM());
            ActionManager.ClearAction();
            var shape = ShapeFactory.AudioShapeFromPresentation("a.mp3");
            var audio = (AudioExtStyle)shape.extensionStyle;

            // as the editors record them: a table's row change keeps the whole shape, wheel scaling merges its steps while
            // the tag stays the same, a table's column change keeps the extension; a later column drag changes both in place
            ActionManager.AddShapeTotalAttributeActionWithShape(shape, () => shape.shapeStyle.X = 5);
            for (int i = 0; i < 2; i++)
            {
                ActionManager.AddShapeCommonAttributeActionWithShape(shape, () => shape.shapeStyle.Width *= 2, "ShapeScale");
            }
            ActionManager.AddShapeExtensionAttributeActionWithShape(shape, () => audio.RepeatCount = 3);
            ActionManager.AddShapeTotalAttributeActionWithShape(shape, () => { shape.shapeStyle.X = 9; audio.RepeatCount = 4; });

            var records = (List<ActionItem>)typeof(ActionManager).GetField("ActionList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.Equal(4, records.Count);
            Assert.Equal(new[] { -70.0, 5 }, new[] { ((List<Shape>)records[0].oldValue)[0].shapeStyle.X, ((List<Shape>)records[0].newValue)[0].shapeStyle.X });
            var scaled = ((List<ShapeStyle>)records[1].newValue)[0];
            Assert.Equal(new[] { 140.0, 560, 5 }, new[] { ((List<ShapeStyle>)records[1].oldValue)[0].Width, scaled.Width, scaled.X });
            Assert.Equal(3, ((AudioExtStyle)((List<ExtensionStyle>)records[2].newValue)[0]).RepeatCount);
        }

        [Fact]
        public void TextAttributesKeepTheirDerivedValuesTellTheViewAndApplyToTextShapesOnly()
        {
            var range = new TextRange();
            var raised = new List<string>();
            range.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            range.IsUnderline = true;
            range.FontSize = 40;
            range.LineSpacing = 1.5f;
            range.Text = "a";

            Assert.Equal("Underline", range.Underline);
            Assert.Equal(60, range.LineHeight);
            Assert.Equal(new[] { "IsUnderline", "Underline", "FontSize", "LineHeight", "LineSpacing", "LineHeight", "Text" }, raised);
            range.Underline = "";
            Assert.False(range.IsUnderline);

            var line = ShapeFactory.BlankShape(ShapeType.msoGraphic);
            line.extensionStyle = new GraphicExtStyle { type = GraphicExtType.LineArrow };
            var rect = ShapeFactory.BlankShape(ShapeType.msoGraphic);
            rect.extensionStyle = new GraphicExtStyle { type = GraphicExtType.Rect };
            Assert.Equal(new[] { true, true, false, false },
                new[] { ShapeFactory.BlankFourLineShape(), rect, line, ShapeFactory.AudioShapeFromPresentation("a.mp3") }.Select(s => s.IfTextType));
        }

        [Fact]
        public void AShapeWithoutParagraphsOrRangesTakesATextRange()
        {
            // an audio shape has no paragraph list; a text shape may come with an empty range list
            var text = ShapeFactory.BlankTextShape("a");
            text.textParagraphs[0].textRangeList.Clear();
            foreach (var shape in new[] { ShapeFactory.AudioShapeFromPresentation("a.mp3"), text })
            {
                var range = new TextRange { Text = "b" };
                shape.TextRange = range;
                Assert.Same(range, shape.TextRange);
            }
        }
    }
}
