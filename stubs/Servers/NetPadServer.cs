/*
 * Stand-in for NetPad's openAPI (a third party's drawing-board service at www.netpad.net.cn, which
 * DalviTra's App.config points at /netpad/ here), written from what DalviTra sends and reads:
 * the category tree, the user's works and a category's works page by page, delete, save (new or
 * changed) and the works' thumbnails (blank images: it renders nothing). It also answers the
 * education API's thirdparty/networksketchpad/getauthorization, which hands out the code that
 * every NetPad call carries; a code it did not hand out, or older than two hours, is answered
 * with "错误code". Data lives in memory, seeded with a few categories and works; one user.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Servers
{
    public static class NetPadServer
    {
        private const string Host = "https://www.netpad.net.cn/";
        private const string Api = "/netpad/openAPI/api/v2/";
        private const string Thumbnails = "/netpad/thumbnail/";
        private const string AuthorizationPath = "/education/api/thirdparty/networksketchpad/getauthorization";
        private static readonly TimeSpan CodeLife = TimeSpan.FromHours(2);

        // a blank 160x90 PNG
        private static readonly byte[] Thumbnail = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAKAAAABaCAIAAACwpMoFAAAAnElEQVR42u3RAQEAAAjCMPqXhh66R/hSnS4WABZgARZgARZgAQYswAIswAIswAIMWIAFWIAFWIAFWIABC7AAC7AAC7AAAxZgARZgARZgAQYswAIswAIswAIswIAFWIAFWIAFWIABC7AAC7AAC7AAAxZgARZgARZgARZgwAIswAIswAIswIAFWIAFWIAFWIAFGLAAC7AAC7AAC/CvBmdTIRl48NlvAAAAAElFTkSuQmCC");

        private class Category
        {
            public string Id, Name, ParentId;
            public List<Category> Children = new List<Category>();
        }

        private class Work
        {
            public int Id, Browse;
            public string Heading, Summary, Jurisdiction, Author, CreateAt, UpdateAt, CategoryId;
            public bool Mine;
        }

        private static readonly object Sync = new object();
        private static readonly Dictionary<string, DateTime> Codes = new Dictionary<string, DateTime>();
        private static readonly Category Root = SeedCategories();
        private static readonly List<Work> Works = new List<Work>();
        private static int nextId = 1;

        static NetPadServer()
        {
            for (int i = 1; i <= 12; i++)
            {
                AddWork("认识数字 " + i, "read-only", "111", false);
            }
            AddWork("认识图形", "read-only", "112", false);
            AddWork("一次函数的图像", "read-only", "121", false);
            AddWork("我的画板 1", "shared", null, true);
            AddWork("我的画板 2", "shared", null, true);
        }

        /// <summary>
        /// The reply to a NetPad request (path under /netpad/) or to getauthorization; null for any
        /// other path or a request it does not know.
        /// </summary>
        public static byte[] Handle(HttpListenerContext context, string path)
        {
            var request = context.Request;
            if (path != AuthorizationPath && !path.StartsWith("/netpad/"))
            {
                return null;
            }
            if (path.StartsWith(Thumbnails))
            {
                context.Response.ContentType = "image/png";
                return Thumbnail;
            }
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            var form = ReadFlat(body);
            context.Response.ContentType = "application/json; charset=utf-8";
            lock (Sync)
            {
                string reply = path == AuthorizationPath
                    ? Authorize(request.Headers["Authorization"])
                    : OpenApi(request.HttpMethod, path, request.QueryString["code"] ?? Value(form, "code"), request, form);
                return reply == null ? null : Encoding.UTF8.GetBytes(reply);
            }
        }

        /// <summary>
        /// Backend envelope {code, msg, validate, data}: a new NetPad code for a signed-in caller.
        /// </summary>
        private static string Authorize(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return Json(new Dictionary<string, object> { ["code"] = 400002, ["msg"] = "token过期", ["validate"] = "", ["data"] = null });
            }
            string code = Guid.NewGuid().ToString("N");
            Codes[code] = DateTime.Now;
            return Json(new Dictionary<string, object> { ["code"] = 0, ["msg"] = "成功", ["validate"] = "", ["data"] = code });
        }

        private static string OpenApi(string method, string path, string code, HttpListenerRequest request, Dictionary<string, string> form)
        {
            if (!path.StartsWith(Api))
            {
                return null;
            }
            DateTime issued;
            if (code == null || !Codes.TryGetValue(code, out issued) || DateTime.Now - issued > CodeLife)
            {
                return Reply("false", "错误code");
            }
            string[] parts = path.Substring(Api.Length).Trim('/').Split('/');
            int id = parts.Length == 2 && parts[0] == "resources" ? IntOr(parts[1], 0) : 0;
            if (method == "GET" && parts.Length == 1 && parts[0] == "assorts")
            {
                return Reply("true", new List<object> { CategoryJson(Root) });
            }
            if (method == "GET" && parts.Length == 2 && parts[0] == "user" && parts[1] == "resources")
            {
                return Page(Works.Where(p => p.Mine), request);
            }
            if (method == "GET" && parts.Length == 3 && parts[0] == "assorts" && parts[2] == "resources")
            {
                return Page(Works.Where(p => p.CategoryId == parts[1]), request);
            }
            if (method == "POST" && parts.Length == 1 && parts[0] == "resources")
            {
                var work = AddWork(Value(form, "heading") ?? "新建画板", Value(form, "jurisdiction") ?? "shared", null, true);
                work.Summary = Value(form, "summary") ?? work.Heading;
                return Reply("true", WorkJson(work));
            }
            var mine = Works.FirstOrDefault(p => p.Id == id && p.Mine);
            if (method == "PUT" && mine != null)
            {
                mine.Heading = Value(form, "heading") ?? mine.Heading;
                mine.Summary = Value(form, "summary") ?? mine.Summary;
                mine.Jurisdiction = Value(form, "jurisdiction") ?? mine.Jurisdiction;
                mine.UpdateAt = Now();
                return Reply("true", WorkJson(mine));
            }
            if (method == "DELETE" && mine != null)
            {
                Works.Remove(mine);
                return Reply("true", "成功");
            }
            return id != 0 && (method == "PUT" || method == "DELETE") ? Reply("false", "作品不存在") : null;
        }

        /// <summary>
        /// One page (pageNo from 1, pageSize) of works, newest first.
        /// </summary>
        private static string Page(IEnumerable<Work> works, HttpListenerRequest request)
        {
            var list = works.OrderByDescending(p => p.Id).ToList();
            int size = Math.Max(1, IntOr(request.QueryString["pageSize"], 10));
            int last = Math.Max(1, (list.Count + size - 1) / size);
            int page = Math.Min(Math.Max(1, IntOr(request.QueryString["pageNo"], 1)), last);
            return Reply("true", new Dictionary<string, object>
            {
                ["current_page"] = page,
                ["last_page"] = last,
                ["next_page"] = Math.Min(page + 1, last),
                ["per_page"] = size,
                ["total"] = list.Count,
                ["data"] = list.Skip((page - 1) * size).Take(size).Select(WorkJson).ToList()
            });
        }

        private static string Reply(string valid, object content)
        {
            return Json(new Dictionary<string, object>
            {
                ["response"] = new Dictionary<string, object> { ["valid"] = valid, ["content"] = content }
            });
        }

        private static Work AddWork(string heading, string jurisdiction, string categoryId, bool mine)
        {
            var work = new Work
            {
                Id = nextId++, Heading = heading, Summary = heading, Jurisdiction = jurisdiction, Author = mine ? "我" : "画板",
                CreateAt = Now(), UpdateAt = Now(), CategoryId = categoryId, Mine = mine
            };
            Works.Add(work);
            return work;
        }

        private static Dictionary<string, object> WorkJson(Work work)
        {
            return new Dictionary<string, object>
            {
                ["id"] = work.Id,
                ["heading"] = work.Heading,
                ["summary"] = work.Summary,
                ["jurisdiction"] = work.Jurisdiction,
                ["sources"] = "netpad",
                ["author"] = work.Author,
                ["browse"] = work.Browse,
                ["create_at"] = work.CreateAt,
                ["update_at"] = work.UpdateAt,
                ["thumbnail_url"] = Host + "thumbnail/" + work.Id + ".png"
            };
        }

        private static Dictionary<string, object> CategoryJson(Category category)
        {
            return new Dictionary<string, object>
            {
                ["id"] = category.Id,
                ["name"] = category.Name,
                ["parent_id"] = category.ParentId,
                ["is_parent"] = category.Children.Count > 0 ? 1 : 0,
                ["works_count"] = Works.Count(p => p.CategoryId == category.Id),
                ["create_at"] = "2024-01-01T00:00:00",
                ["orders"] = 0,
                ["state"] = 1,
                ["childrens"] = category.Children.Select(CategoryJson).ToList()
            };
        }

        /// <summary>
        /// The tree DalviTra reads: the root, its grades, each grade's subject, and the subject's
        /// categories.
        /// </summary>
        private static Category SeedCategories()
        {
            Category Node(string id, string name, Category parent)
            {
                var node = new Category { Id = id, Name = name, ParentId = parent?.Id ?? "0" };
                parent?.Children.Add(node);
                return node;
            }
            var root = Node("1", "全部", null);
            var primary = Node("11", "数学", Node("10", "小学", root));
            var numbers = Node("110", "数与代数", primary);
            Node("111", "一年级", numbers);
            Node("113", "二年级", numbers);
            Node("112", "图形与几何", primary);
            var junior = Node("21", "数学", Node("20", "初中", root));
            Node("121", "函数", junior);
            Node("122", "几何", junior);
            return root;
        }

        private static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        private static int IntOr(string text, int fallback)
        {
            int value;
            return int.TryParse(text, out value) ? value : fallback;
        }

        private static string Value(Dictionary<string, string> form, string key)
        {
            string value;
            return form.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// The members of a flat JSON object (the bodies DalviTra sends), as text; null for null.
        /// </summary>
        private static Dictionary<string, string> ReadFlat(string json)
        {
            var result = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(json, "\"((?:[^\"\\\\]|\\\\.)*)\"\\s*:\\s*(?:\"((?:[^\"\\\\]|\\\\.)*)\"|([^,}\\s]+))"))
            {
                string raw = m.Groups[3].Value;
                result[Unescape(m.Groups[1].Value)] = m.Groups[2].Success ? Unescape(m.Groups[2].Value) : raw == "null" ? null : raw;
            }
            return result;
        }

        private static string Unescape(string text)
        {
            return Regex.Replace(text, "\\\\(u[0-9a-fA-F]{4}|.)", m =>
            {
                string e = m.Groups[1].Value;
                switch (e)
                {
                    case "n": return "\n";
                    case "r": return "\r";
                    case "t": return "\t";
                    case "b": return "\b";
                    case "f": return "\f";
                    default: return e.Length == 5 ? ((char)Convert.ToInt32(e.Substring(1), 16)).ToString() : e;
                }
            });
        }

        private static string Json(object value)
        {
            switch (value)
            {
                case null:
                    return "null";
                case string text:
                    var sb = new StringBuilder("\"");
                    foreach (char c in text)
                    {
                        sb.Append(c == '"' || c == '\\' ? "\\" + c : c < ' ' ? "\\u" + ((int)c).ToString("x4") : c.ToString());
                    }
                    return sb.Append('"').ToString();
                case int number:
                    return number.ToString(CultureInfo.InvariantCulture);
                case Dictionary<string, object> map:
                    return "{" + string.Join(",", map.Select(p => Json(p.Key) + ":" + Json(p.Value))) + "}";
                case System.Collections.IEnumerable list:
                    return "[" + string.Join(",", list.Cast<object>().Select(Json)) + "]";
                default:
                    return Json(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }
    }
}
