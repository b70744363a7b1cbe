/*
 * Stand-in data of the education API's textbook resources (DalviTra's book resource dialog), small and
 * seeded: two books of grade 3, first volume (1 英语, type 1 课本, 3 pages; 2 英语同步练习,
 * type 2 练习册, 2 pages). Replies are computed from the request: page n of book b has the id
 * b * 100 + n; its content is the page's recording (audio.mp3; page 2: a video, video.mp4), its question
 * (ExerciseQModel) has the question picture, an audio explanation and a fill-in and a choice area; the
 * page's exercise on its original picture (getbookpageimgquestions, ExerciseQuestionModel) has the title
 * picture, the page picture and the same areas in a 1900 px wide page.
 * Seed writes the files these name into the file storage (files/book/b/n/: page.png 600x800, title.png,
 * question.png, audio.mp3, explain.mp3 (silent MP3 frames), video.mp4 (an MP4 with no track)) and each
 * book's point-reading pages (a list of PageModel) as the teacher JSON file that HttpParam.GetBookInfo
 * names for the test account (business_id 1).
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public static class BookResources
    {
        private const string Files = "https://files.example/book/";
        private static readonly string[] TypeNames = { "课本", "练习册" };
        private static readonly string[] BookNames = { "英语", "英语同步练习" };
        private static readonly int[] PageCounts = { 3, 2 };

        // the page picture's rectangles (x, y, width, height): the point-reading line, the question, its fill-in and choice areas
        private static readonly Rectangle ReadRect = new Rectangle(50, 100, 500, 80), QuestionRect = new Rectangle(50, 300, 500, 200),
            InputRect = new Rectangle(100, 380, 150, 40), ChooseRect = new Rectangle(350, 380, 70, 40);

        /// <summary>
        /// The book of the id, or null.
        /// </summary>
        public static JObject Book(int id)
        {
            if (id < 1 || id > BookNames.Length)
            {
                return null;
            }
            return new JObject
            {
                ["id"] = id, ["name"] = BookNames[id - 1], ["grade_id"] = 3, ["volume"] = 1, ["book_type"] = id,
                ["exercise_type"] = id, ["exercise_type_name"] = TypeNames[id - 1], ["cover_image_thum_url"] = Files + id + "/1/page.png"
            };
        }

        /// <summary>
        /// The books grouped by their type (ExerciseBookTypeModel).
        /// </summary>
        public static JArray BookTypes()
        {
            return new JArray(Enumerable.Range(1, TypeNames.Length).Select(type => new JObject
            {
                ["type"] = type, ["type_name"] = TypeNames[type - 1],
                ["books"] = new JArray(Enumerable.Range(1, BookNames.Length).Select(Book).Where(p => (int)p["book_type"] == type))
            }));
        }

        /// <summary>
        /// The pages of the book with their questions (ExerciseBookPageModel); none for an unknown book.
        /// </summary>
        public static JArray Pages(int bookId)
        {
            return new JArray(Book(bookId) == null ? new JObject[0] : Enumerable.Range(1, PageCounts[bookId - 1]).Select(n =>
            {
                int pageId = bookId * 100 + n;
                string folder = Files + bookId + "/" + n + "/";
                var question = new JObject
                {
                    ["image_url"] = folder + "question.png", ["audio_url"] = folder + "explain.mp3",
                    ["absolute_location"] = new JArray(Location(pageId, QuestionRect)).ToString(Newtonsoft.Json.Formatting.None),
                    ["sub_questions"] = new JArray(new JObject
                    {
                        ["question_areas"] = new JArray(
                            new JObject { ["if_ai"] = 0, ["type"] = 0, ["answer"] = "cat", ["absolute_location"] = Location(pageId, InputRect).ToString(Newtonsoft.Json.Formatting.None) },
                            new JObject { ["if_ai"] = 0, ["type"] = 1, ["answer"] = "0", ["absolute_location"] = Location(pageId, ChooseRect).ToString(Newtonsoft.Json.Formatting.None) })
                    })
                };
                return new JObject
                {
                    ["id"] = pageId, ["natural_code"] = n, ["manual_code"] = n.ToString(), ["if_unit_node"] = n == 1 ? 1 : 0,
                    ["content"] = folder + (n == 2 ? "video.mp4" : "audio.mp3"), ["questions"] = new JArray(question)
                };
            }));
        }

        /// <summary>
        /// The page's exercise on its original picture (ExerciseQuestionModel); none for an unknown page.
        /// </summary>
        public static JArray ImgQuestions(int pageId)
        {
            int bookId = pageId / 100, n = pageId % 100;
            if (Book(bookId) == null || n < 1 || n > PageCounts[bookId - 1])
            {
                return new JArray();
            }
            string folder = Files + bookId + "/" + n + "/";
            return new JArray(new JObject
            {
                ["title_image_url"] = folder + "title.png", ["content_image_url"] = folder + "page.png",
                ["area"] = new JArray(Area("1", folder + "explain.mp3", 0, InputRect, "cat"), Area("2", "", 1, ChooseRect, "0"))
            });
        }

        /// <summary>
        /// Writes the seeded pictures and audio into the file storage and the point-reading pages into the
        /// teacher files, where they are missing.
        /// </summary>
        public static void Seed(string dataFolder)
        {
            for (int bookId = 1; bookId <= BookNames.Length; bookId++)
            {
                var readingPages = new JArray();
                for (int n = 1; n <= PageCounts[bookId - 1]; n++)
                {
                    string folder = Path.Combine(dataFolder, "files", "book", bookId.ToString(), n.ToString());
                    if (!File.Exists(Path.Combine(folder, "video.mp4")))
                    {
                        Directory.CreateDirectory(folder);
                        using (var page = new Bitmap(600, 800))
                        using (var graphics = Graphics.FromImage(page))
                        {
                            graphics.Clear(Color.White);
                            graphics.FillRectangle(Brushes.LightSteelBlue, ReadRect);
                            graphics.FillRectangle(Brushes.Beige, QuestionRect);
                            graphics.DrawRectangle(Pens.Black, InputRect);
                            graphics.DrawRectangle(Pens.Black, ChooseRect);
                            graphics.FillRectangle(Brushes.Gray, 50, 300, 60 * n, 20);
                            page.Save(Path.Combine(folder, "page.png"), ImageFormat.Png);
                            using (var question = page.Clone(QuestionRect, page.PixelFormat))
                            {
                                question.Save(Path.Combine(folder, "question.png"), ImageFormat.Png);
                            }
                            using (var title = page.Clone(new Rectangle(0, 280, 600, 60), page.PixelFormat))
                            {
                                title.Save(Path.Combine(folder, "title.png"), ImageFormat.Png);
                            }
                        }
                        // 38 silent MPEG-1 layer III frames (128 kbit/s, 44.1 kHz, 417 bytes each): about one second
                        var mp3 = new byte[38 * 417];
                        for (int i = 0; i < mp3.Length; i += 417)
                        {
                            mp3[i] = 0xFF; mp3[i + 1] = 0xFB; mp3[i + 2] = 0x90; mp3[i + 3] = 0x64;
                        }
                        File.WriteAllBytes(Path.Combine(folder, "audio.mp3"), mp3);
                        File.WriteAllBytes(Path.Combine(folder, "explain.mp3"), mp3);
                        // ftyp and a moov holding only the movie header (time scale 1000, no track)
                        var mp4 = new byte[24 + 116];
                        new byte[] { 0, 0, 0, 24, (byte)'f', (byte)'t', (byte)'y', (byte)'p', (byte)'i', (byte)'s', (byte)'o', (byte)'m', 0, 0, 2, 0,
                            (byte)'i', (byte)'s', (byte)'o', (byte)'m', (byte)'m', (byte)'p', (byte)'4', (byte)'1',
                            0, 0, 0, 116, (byte)'m', (byte)'o', (byte)'o', (byte)'v', 0, 0, 0, 108, (byte)'m', (byte)'v', (byte)'h', (byte)'d' }.CopyTo(mp4, 0);
                        int mvhd = 24 + 16;
                        mp4[mvhd + 12 + 2] = 0x03; mp4[mvhd + 12 + 3] = 0xE8;   // time scale
                        mp4[mvhd + 20 + 1] = 0x01;                              // rate 1.0
                        mp4[mvhd + 24] = 0x01;                                  // volume 1.0
                        mp4[mvhd + 36 + 1] = 0x01; mp4[mvhd + 52 + 1] = 0x01; mp4[mvhd + 68] = 0x40;   // identity matrix
                        mp4[mp4.Length - 1] = 0x01;                             // next track id
                        File.WriteAllBytes(Path.Combine(folder, "video.mp4"), mp4);
                    }
                    readingPages.Add(new JObject
                    {
                        ["image_url"] = Files + bookId + "/" + n + "/page.png", ["width"] = 600, ["height"] = 800,
                        ["click_data"] = new JArray(new JObject
                        {
                            ["sort"] = 1, ["x"] = ReadRect.X, ["y"] = ReadRect.Y, ["width"] = ReadRect.Width, ["height"] = ReadRect.Height,
                            ["audio_url"] = Files + bookId + "/" + n + "/audio.mp3", ["chinese_text"] = "第" + n + "页"
                        })
                    });
                }
                // HttpParam.GetBookInfo(grade_id, volume, book_type) of the test account (business_id 1, book_type 0)
                string readingFile = Path.Combine(dataFolder, "teacher", "resource", "other", "pageinfo", "bid_1", "3_1_" + bookId + "_pageinfo_key.json");
                Directory.CreateDirectory(Path.GetDirectoryName(readingFile));
                File.WriteAllText(readingFile, readingPages.ToString());
            }
        }

        private static JObject Location(int pageId, Rectangle rect)
        {
            return new JObject { ["page_id"] = pageId, ["x1"] = rect.Left, ["y1"] = rect.Top, ["x2"] = rect.Right, ["y2"] = rect.Bottom };
        }

        /// <summary>
        /// An area of the page picture in a 1900 px wide page (ExerciseClickAreaModel).
        /// </summary>
        private static JObject Area(string name, string audio, int type, Rectangle rect, string answer)
        {
            return new JObject
            {
                ["name"] = name, ["audio_url"] = audio, ["type"] = type, ["answer"] = answer,
                ["left"] = rect.Left * 1900 / 600, ["top"] = rect.Top * 1900 / 600, ["right"] = rect.Right * 1900 / 600, ["bottom"] = rect.Bottom * 1900 / 600
            };
        }
    }
}
