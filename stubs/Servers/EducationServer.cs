/*
 * Stand-in for the education API that DalviTra's HttpParam addresses (https://education.example/api/):
 * the teacher's user info, the courseware-sync endpoints (ketangbao/synchronizationcourseware/...)
 * and the statistics collect endpoint. Every request needs a token that the sign-in handed out;
 * what is posted is stored per user in education.json in the data folder.
 * - A courseware is stored with its resource list; its version goes up by one with every add or
 *   update, and the reply names the new version. The folder list leaves out resource and
 *   resource_md5, as getcoursewareinfo alone carries them.
 * - A folder gets its id here when it is added (0 is the root folder).
 * - Textbook resources (the book resource dialog): the seeded books, pages and questions of
 *   BookResources.cs; the books a teacher picks are stored per user (book_mapping).
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public class EducationServer
    {
        private const string Sync = "api/ketangbao/synchronizationcourseware/";

        private static readonly string[] CoursewareFields = { "sid", "group_id", "name", "version", "app_version", "resource_md5", "update_time", "size", "user_id", "author", "is_recycle", "resource" };
        private static readonly string[] FolderFields = { "id", "parent_id", "group_name", "update_time", "user_id", "is_recycle" };

        private readonly SignInServer signIn;
        private readonly string storePath;
        private readonly JObject store;

        public EducationServer(string dataFolder, SignInServer signIn)
        {
            this.signIn = signIn;
            Directory.CreateDirectory(dataFolder);
            BookResources.Seed(dataFolder);
            storePath = Path.Combine(dataFolder, "education.json");
            store = File.Exists(storePath) ? JObject.Parse(File.ReadAllText(storePath)) : new JObject();
            foreach (var list in new[] { "course_ware_list", "folder_list", "session_list" })
            {
                if (store[list] == null)
                {
                    store[list] = new JArray();
                }
            }
            SeedCharacterFiles(Path.Combine(dataFolder, "files", "character"));
        }

        public byte[] Handle(HttpListenerContext context, string path)
        {
            var user = Api.User(context, signIn);
            if (user == null)
            {
                return Api.Reply(context, 400002, "token过期", null);
            }
            var body = Api.ReadJson(context);
            int userId = (int)user["user_id"];
            lock (store)
            {
                JToken data;
                switch (path)
                {
                    case "api/information/userinfo/getteacherinfo":
                        return Api.Reply(context, 0, "", user);
                    case "api/character":
                        return Character(context, (string)body["character"]);
                    case "api/ketangbao/statistics/collect":
                        foreach (JObject session in body["session_list"] ?? new JArray())
                        {
                            session["user_id"] = userId;
                            ((JArray)store["session_list"]).Add(session);
                        }
                        data = null;
                        break;
                    // textbook resources of the book resource dialog
                    case "api/resource/book/getbooksgroupbytype":
                        return Api.Reply(context, 0, "", BookResources.BookTypes());
                    case "api/resource/book/getbookquestionpages":
                        return Api.Reply(context, 0, "", BookResources.Pages((int?)body["book_id"] ?? 0));
                    case "api/resource/book/getbookpageimgquestions":
                        return Api.Reply(context, 0, "", BookResources.ImgQuestions((int?)body["page_id"] ?? 0));
                    case "api/ketangbao/book/getteacherselectedbooks":
                        return Api.Reply(context, 0, "", new JArray(BookMapping().Where(p => (int)p["user_id"] == userId).Select(p => BookResources.Book((int)p["book_id"]))));
                    case "api/ketangbao/book/submitteacherbookmapping":
                        int bookId = (int?)body["book_id"] ?? 0;
                        if (BookResources.Book(bookId) == null)
                        {
                            return Api.Reply(context, 404, "没有这本教材", null);
                        }
                        foreach (var picked in BookMapping().Where(p => (int)p["user_id"] == userId && (int)p["book_id"] == bookId).ToList())
                        {
                            picked.Remove();
                        }
                        if ((int?)body["operation_type"] == 1)
                        {
                            BookMapping().Add(new JObject { ["user_id"] = userId, ["book_id"] = bookId });
                        }
                        data = null;
                        break;
                    case Sync + "getcoursewarefolderlist":
                        int groupId = (int?)body["group_id"] ?? 0;
                        data = new JObject
                        {
                            ["course_ware_list"] = new JArray(Coursewares(userId).Where(p => (int)p["group_id"] == groupId && (int)p["is_recycle"] == 0)
                                .Select(p => Copy(p, new JObject(), CoursewareFields.Except(new[] { "resource", "resource_md5" })))),
                            ["folder_list"] = new JArray(Folders(userId).Where(p => (int)p["parent_id"] == groupId && (int)p["is_recycle"] == 0)),
                        };
                        return Api.Reply(context, 0, "", data);
                    case Sync + "getcoursewareinfo":
                        var found = Coursewares(userId).FirstOrDefault(p => (string)p["sid"] == (string)body["sid"]);
                        return Api.Reply(context, 0, "", found == null || (bool?)body["need_resource"] == true ? found : Copy(found, new JObject(), CoursewareFields.Except(new[] { "resource" })));
                    case Sync + "addcoursewareinfo":
                        data = SaveCourseware(userId, body, true);
                        break;
                    case Sync + "updatecoursewareinfo":
                        data = new JArray(((JArray)body["course_ware_list"] ?? new JArray()).Select(p => SaveCourseware(userId, (JObject)p, false)).Where(p => p != null));
                        break;
                    case Sync + "addcoursewarefolderinfo":
                        var folder = Copy(body, new JObject(), FolderFields);
                        folder["id"] = store["next_folder_id"] = ((int?)store["next_folder_id"] ?? 0) + 1;
                        folder["user_id"] = userId;
                        foreach (var field in new[] { "parent_id", "update_time", "is_recycle" })
                        {
                            folder[field] = folder[field] ?? 0;
                        }
                        ((JArray)store["folder_list"]).Add(folder);
                        data = folder;
                        break;
                    case Sync + "updatecoursewarefolderinfo":
                        data = new JArray(((JArray)body["folder_list"] ?? new JArray()).Select(p =>
                        {
                            var stored = Folders(userId).FirstOrDefault(f => (int)f["id"] == (int?)p["id"]);
                            return stored == null ? null : Copy((JObject)p, stored, FolderFields.Except(new[] { "id", "user_id" }));
                        }).Where(p => p != null));
                        break;
                    default:
                        return Api.Reply(context, 404, "not found", null);
                }
                File.WriteAllText(storePath, store.ToString());
                return Api.Reply(context, 0, "", data);
            }
        }

        /// <summary>
        /// Adds or updates one courseware of the user from the posted fields; its version goes up by
        /// one. An update of a courseware that is not stored gives null.
        /// </summary>
        private JObject SaveCourseware(int userId, JObject posted, bool ifAdd)
        {
            var sid = (string)posted["sid"];
            var stored = Coursewares(userId).FirstOrDefault(p => (string)p["sid"] == sid);
            if (stored == null)
            {
                if (!ifAdd)
                {
                    return null;
                }
                stored = new JObject
                {
                    ["sid"] = string.IsNullOrEmpty(sid) ? DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() : sid,
                    ["version"] = (int?)posted["version"] ?? 0, ["group_id"] = 0, ["is_recycle"] = 0, ["resource_md5"] = "", ["resource"] = new JArray()
                };
                ((JArray)store["course_ware_list"]).Add(stored);
            }
            Copy(posted, stored, CoursewareFields.Except(new[] { "sid", "version", "user_id" }));
            stored["user_id"] = userId;
            stored["version"] = (int)stored["version"] + 1;
            return ifAdd ? stored : Copy(stored, new JObject(), CoursewareFields.Except(new[] { "resource" }));
        }

        /// <summary>
        /// The books the teachers picked: {user_id, book_id}.
        /// </summary>
        private JArray BookMapping()
        {
            return (JArray)(store["book_mapping"] ?? (store["book_mapping"] = new JArray()));
        }

        private JObject[] Coursewares(int userId)
        {
            return store["course_ware_list"].Cast<JObject>().Where(p => (int)p["user_id"] == userId).ToArray();
        }

        private JObject[] Folders(int userId)
        {
            return store["folder_list"].Cast<JObject>().Where(p => (int)p["user_id"] == userId).ToArray();
        }

        // character: a small seeded table of Chinese characters with their readings; each one's stroke
        // animation (an SVG that draws the character's outline) and each reading's audio (a short tone,
        // not speech) are files of the file storage (files/character/). An unknown one gets code 400010.

        private const string CharacterFiles = "https://files.example/character/";

        // character, file name, readings
        private static readonly (string Character, string Name, string[] Pinyin)[] Characters =
        {
            ("山", "shan", new[] { "shān" }),
            ("人", "ren", new[] { "rén" }),
            ("大", "da", new[] { "dà", "dài" }),
            ("长", "chang", new[] { "cháng", "zhǎng" }),
        };

        /// <summary>
        /// The character's readings and the addresses of its files; code 400010 for one not in the table.
        /// </summary>
        private static byte[] Character(HttpListenerContext context, string character)
        {
            var found = Characters.FirstOrDefault(p => p.Character == character);
            if (found.Character == null)
            {
                return Api.Reply(context, 400010, "没有找到这个汉字：" + character, null);
            }
            return Api.Reply(context, 0, "", new JObject
            {
                ["character"] = character,
                ["animation_url"] = CharacterFiles + found.Name + ".svg",
                ["pinyin"] = new JArray(found.Pinyin.Select((p, i) => new JObject { ["text"] = p, ["audio_url"] = CharacterFiles + found.Name + "_" + (i + 1) + ".wav" })),
            });
        }

        /// <summary>
        /// Writes the table's files into the file storage's folder where they are missing.
        /// </summary>
        private static void SeedCharacterFiles(string folder)
        {
            Directory.CreateDirectory(folder);
            foreach (var item in Characters)
            {
                var svg = Path.Combine(folder, item.Name + ".svg");
                if (!File.Exists(svg))
                {
                    File.WriteAllText(svg, "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 100 100\"><style>text{font-size:80px;fill:none;stroke:#c00;" +
                        "stroke-width:1.5;stroke-dasharray:300;stroke-dashoffset:300;animation:s 3s linear forwards}@keyframes s{to{stroke-dashoffset:0;fill:#333}}</style>" +
                        "<text x=\"50\" y=\"80\" text-anchor=\"middle\">" + item.Character + "</text></svg>");
                }
                for (int i = 0; i < item.Pinyin.Length; i++)
                {
                    var wav = Path.Combine(folder, item.Name + "_" + (i + 1) + ".wav");
                    if (!File.Exists(wav))
                    {
                        File.WriteAllBytes(wav, Tone(440 * (i + 1)));
                    }
                }
            }
        }

        /// <summary>
        /// A 0.4 s tone as a WAV file (8 kHz, 16 bit, mono).
        /// </summary>
        private static byte[] Tone(double hz)
        {
            const int rate = 8000, samples = rate * 2 / 5;
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
            writer.Write(36 + samples * 2);
            writer.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt "));
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)1);
            writer.Write(rate);
            writer.Write(rate * 2);
            writer.Write((short)2);
            writer.Write((short)16);
            writer.Write(System.Text.Encoding.ASCII.GetBytes("data"));
            writer.Write(samples * 2);
            for (int i = 0; i < samples; i++)
            {
                writer.Write((short)(Math.Sin(2 * Math.PI * hz * i / rate) * 8000));
            }
            return stream.ToArray();
        }

        /// <summary>
        /// Copies the named fields that are given and not null (lists replace lists); gives "to".
        /// </summary>
        private static JObject Copy(JObject from, JObject to, System.Collections.Generic.IEnumerable<string> fields)
        {
            foreach (var field in fields)
            {
                if (from[field] != null && from[field].Type != JTokenType.Null)
                {
                    to[field] = from[field].DeepClone();
                }
            }
            return to;
        }
    }
}
