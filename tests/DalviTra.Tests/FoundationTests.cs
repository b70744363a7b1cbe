using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Xunit;

namespace DalviTra.Tests
{
    /// <summary>
    /// The helpers every part of DalviTra rests on: zip of a courseware folder, the JSON layer, request
    /// dictionaries, MD5 and AES, time text, the messenger, the server address settings.
    /// </summary>
    public class FoundationTests : TempFolder
    {
        [Fact]
        public void CoursewareFolderZipsAndUnzipsWithItsSubfoldersAndBinaryFiles()
        {
            var bytes = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(Write(Path.Combine("course", "media", "a.mp3"), ""), bytes);
            Write(Path.Combine("course", "data"), "{\"version\":1}");
            Write(Path.Combine("course", "图片.png"), "x");
            var zip = Path.Combine(Dir, "out", "c.qj");

            Assert.True(ZipUtils.ZipDirectory(Path.Combine(Dir, "course"), zip));
            Assert.True(ZipUtil.IsZipFile(zip));
            var target = Path.Combine(Dir, "unzipped");
            Write(Path.Combine("unzipped", "old.txt"), "stale");
            ZipUtil.Unzip(zip, target);

            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(target, "media", "a.mp3")));
            Assert.Equal("{\"version\":1}", File.ReadAllText(Path.Combine(target, "data")));
            Assert.True(File.Exists(Path.Combine(target, "图片.png")));
            Assert.False(File.Exists(Path.Combine(target, "old.txt")));
            Assert.False(ZipUtils.ZipDirectory(Path.Combine(Dir, "missing"), Path.Combine(Dir, "m.zip")));
        }

        [Fact]
        public void CoursewareFolderZipsIncrementallyOntoAnExistingArchiveWithDeepFolders()
        {
            Write(Path.Combine("course", "data"), "new");
            Write(Path.Combine("course", "A", "a.txt"), "a");
            Write(Path.Combine("course", "A", "B", "C", "D", "deep.txt"), "d");
            Write(Path.Combine("course", "A", "B", "C", "D", "E", "deeper.txt"), "e");
            var zip = Path.Combine(Dir, "c.qj");
            ZipUtil.Zip(zip, Write("data", "old"));

            ZipUtil.ZipIncremental(zip, Path.Combine(Dir, "course") + Path.DirectorySeparatorChar);

            var target = Path.Combine(Dir, "unzipped");
            ZipUtil.Unzip(zip, target);
            Assert.Equal(new[] { "A/B/C/D/E/deeper.txt", "A/B/C/D/deep.txt", "A/a.txt", "data" },
                FileManager.GetAllFileSubPathsFromDirectory(target).Select(p => p.Replace('\\', '/')).OrderBy(p => p, StringComparer.Ordinal));
            Assert.Equal("new", File.ReadAllText(Path.Combine(target, "data")));
        }

        [Fact]
        public void FilesOfAFolderAreListedByTheirPathsInsideIt()
        {
            Write("a.txt", "a");
            Write(Path.Combine("sub", "b.txt"), "b");
            var expected = new[] { "a.txt", Path.Combine("sub", "b.txt") };

            Assert.Equal(expected, FileManager.GetAllFileSubPathsFromDirectory(Dir).OrderBy(p => p));
            Assert.Equal(expected, FileManager.GetAllFileSubPathsFromDirectory(Dir + Path.DirectorySeparatorChar).OrderBy(p => p));
            Assert.Equal(expected, FileManager.GetAllFileSubPathsFromDirectory(Path.Combine(Dir, "sub", "..")).OrderBy(p => p));
        }

        [Fact]
        public void AFileIsNotCopiedIntoACoursewareWhenNoneIsOpen()
        {
            var editor = new PrepareVM();
            try
            {
                Assert.Null(FileManager.CopyFileToPresentation(Write("a.mp3", "x")));
            }
            finally
            {
                MessengerHelper.UnRegister(editor);
                PrepareVM.Instance = null;
            }
        }

        static byte[] Picture(int width, int height, System.Drawing.Imaging.ImageFormat format)
        {
            using (var bitmap = new System.Drawing.Bitmap(width, height))
            using (var stream = new MemoryStream())
            {
                bitmap.SetPixel(0, 0, System.Drawing.Color.Red);
                bitmap.Save(stream, format);
                return stream.ToArray();
            }
        }

        [Fact]
        public void DownloadedPicturesAreStoredAsJpegOrPngAndShrunk()
        {
            var bmp = Path.Combine(Dir, "bmp");
            var big = Path.Combine(Dir, "big");
            var png = Path.Combine(Dir, "png");

            Assert.True(ImageCompressHelper.CompressBytesTo(Picture(40, 20, System.Drawing.Imaging.ImageFormat.Bmp), bmp, 1500));
            Assert.True(ImageCompressHelper.CompressBytesTo(Picture(40, 20, System.Drawing.Imaging.ImageFormat.Bmp), big, 10));
            Assert.True(ImageCompressHelper.CompressBytesTo(Picture(40, 20, System.Drawing.Imaging.ImageFormat.Png), png, 1500));

            Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(bmp).Take(2));
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(png).Take(4));
            using (var shrunk = System.Drawing.Image.FromFile(big))
            {
                Assert.Equal(new[] { 10, 5 }, new[] { shrunk.Width, shrunk.Height });
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg, shrunk.RawFormat);
            }
        }

        [Fact]
        public void PresentationRoundTripsThroughTheJsonLayerWithItsShapeSubtypes()
        {
            var audio = ShapeFactory.BlankShape(ShapeType.msoAudio);
            audio.extensionStyle = new AudioExtStyle { Volume = 0.8f, RepeatCount = 3 };
            audio.shapeStyle.SetRect(10, 20, 30, 40);
            var text = ShapeFactory.BlankShape(ShapeType.msoTextBox);
            text.TextRange.Text = "你好";
            var presentation = new Presentation
            {
                version = 1, width = 960, ratio = 16f / 9,
                slides = new ObservableCollection<Slide> { new Slide { id = 1, shapes = new ObservableCollection<Shape> { audio, text } } }
            };

            var json = fastJSON.JSON.ToJSON(presentation);
            var read = fastJSON.JSON.ToObject<Presentation>(json);

            var shapes = read.slides.Single().shapes;
            var style = Assert.IsType<AudioExtStyle>(shapes[0].extensionStyle);
            Assert.Equal(3, style.RepeatCount);
            Assert.Equal(0.8f, style.Volume);
            Assert.Equal(new[] { 10.0, 20, 30, 40 }, new[] { shapes[0].shapeStyle.X, shapes[0].shapeStyle.Y, shapes[0].shapeStyle.Width, shapes[0].shapeStyle.Height });
            Assert.Equal("你好", shapes[1].TextRange.Text);
            Assert.Equal(presentation.GetNewContentMd5(), read.GetNewContentMd5());
            Assert.Contains("\"$type\":\"DalviTra.AudioExtStyle, DalviTra\"", json);
        }

        [Fact]
        public void RequestDictionariesCarryTheUrlAndTheHashedValues()
        {
            var login = HttpParam.LoginRequest("teacher", "abc");
            Assert.Equal("https://oauth.example/oauth/token", login["url"]);
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", login["password"]);
            Assert.Equal(GlobalConfig.CLIENT_ID, login["client_id"]);

            var search = HttpParam.GetWordListByKey("apple");
            Assert.Equal("https://education.example/api/course/inner/getwordlistbykey", search["url"]);
            Assert.Equal(DataHelper.Md5("apple&SIGN_SALT_PLACEHOLDER"), search["sign"]);

            UserInfo.User = new UserModel { business_id = 3, book_type = 1 };
            try
            {
                Assert.Equal("https://teacher.example/resource/other/picture/bid_3_beginone/data_key.json", HttpParam.PictureCatalogsRequestModel());
            }
            finally
            {
                UserInfo.User = null;
            }
        }

        [Fact]
        public void Md5AndAesGiveTheKnownValues()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", DataHelper.Md5("abc"));
            Assert.Equal(Encoding.UTF8.GetBytes("中"), "中".StringToBytes());
            Assert.Equal("{\"a\":1,\"b\":\"中文\"}", DataHelper.AesDecrypt("Bf1+vOlIP8eDbeDI5LOVsYVJ3FDd1vFC/ZmVkoXnVg0=", RequestModel.AESKey));
            Assert.ThrowsAny<Exception>(() => DataHelper.AesDecrypt("Bf1+vOlIP8eDbeDI5LOVsYVJ3FDd1vFC/ZmVkoXnVg0=", "another key"));
        }

        [Fact]
        public void TimestampsBecomeFriendlyText()
        {
            long now = TimeHelper.GetTimeStamp();
            Assert.Equal("5分钟前", TimeHelper.GetDateTimeFormatStringFromTimeStamp(now - 5 * 60 - 30));
            Assert.Equal("1小时前", TimeHelper.GetDateTimeFormatStringFromTimeStamp((now - 90 * 60) * 1000));
            Assert.Equal("", TimeHelper.GetDateTimeFormatStringFromTimeStamp(12345));
            Assert.InRange(TimeHelper.GetTimeStamp(false) / 1000 - now, -1, 1);
        }

        class Receiver : BaseVM
        {
            public readonly List<MsgBase> Received = new List<MsgBase>();
            public Receiver(params ushort[] ids) { Register(ids.ToList()); }
            public override void ProcessEvent(MsgBase msg) { Received.Add(msg); }
        }

        [Fact]
        public void MessengerDeliversAMessageOnlyToWhoRegisteredItsId()
        {
            var editor = new Receiver(MsgID.EditorLayoutSizeChange, MsgID.KeyDown);
            var table = new Receiver(MessageID.KeyDown);
            var other = new Receiver(MsgID.EditorDoCopy);

            MessengerHelper.Send(MessageType.SliderSizeChangeLimit, new[] { 800, 600 });
            editor.Send(MsgID.KeyDown, "key", null, "tag");

            Assert.Equal(new ushort[] { MsgID.EditorLayoutSizeChange, MsgID.KeyDown }, editor.Received.Select(m => m.msgId));
            Assert.Equal(new[] { 800, 600 }, editor.Received[0].data);
            Assert.Equal("tag", table.Received.Single().tag);
            Assert.Empty(other.Received);
            MessengerHelper.UnRegister(editor);
            MessengerHelper.UnRegister(table);
            MessengerHelper.UnRegister(other);
        }

        [Fact]
        public void ServerAddressSettingsSendTheRequestsToThisMachine()
        {
            GlobalConfig.RegisterServerAddresses();

            Assert.Equal("http://127.0.0.1:5080/education/api/x?y=1", WebRequest.Create("https://education.example/api/x?y=1").RequestUri.ToString());
            Assert.Equal("https://elsewhere.example/a", WebRequest.Create("https://elsewhere.example/a").RequestUri.ToString());
        }

        [Fact]
        public void BackgroundWorkThatThrowsIsLoggedAndStillFinishes()
        {
            FileManager.PersistentPath = Dir;
            string marker = Guid.NewGuid().ToString("N");
            var finished = new System.Threading.ManualResetEventSlim();

            AsynHelper.AsynDo(() => throw new InvalidOperationException(marker), finished.Set);

            Assert.True(finished.Wait(5000));
            Assert.Contains(marker, File.ReadAllText(FileManager.GetLogPath()));
        }
    }
}
