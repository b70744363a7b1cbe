/*
 * Plain stand-in for the sign-in server (oauth/token, a sign-in service, not rebuilt): it knows one
 * fixed test account (user "teacher", password "123456"; DalviTra posts the password as the upper
 * case MD5 hex of it), refuses any other user or password, and hands out a new random token for
 * each sign-in. Tokens live until the stand-in stops; a token it does not know is refused by the
 * education API, which makes DalviTra ask for the sign-in again.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public class SignInServer
    {
        private const string TestUserName = "teacher";
        private static readonly string TestPasswordMd5 = Md5Upper("123456");

        /// <summary>
        /// The user info of the test account, as getteacherinfo answers it (subject 2: English).
        /// </summary>
        private static readonly JObject TestUser = new JObject
        {
            ["user_id"] = 10001, ["real_name"] = "测试老师", ["business_id"] = 1, ["edition_id"] = 1, ["book_type"] = 0, ["subject_id"] = 2
        };

        private readonly Dictionary<string, JObject> tokens = new Dictionary<string, JObject>();

        public byte[] Handle(HttpListenerContext context, string path)
        {
            if (path != "oauth/token")
            {
                return Api.Reply(context, 404, "not found", null);
            }
            var body = Api.ReadJson(context);
            if ((string)body["username"] != TestUserName || !string.Equals((string)body["password"], TestPasswordMd5, StringComparison.OrdinalIgnoreCase))
            {
                return Api.Reply(context, 400001, "用户名或密码错误", null);
            }
            var token = Guid.NewGuid().ToString("N");
            lock (tokens)
            {
                tokens[token] = TestUser;
            }
            return Api.Reply(context, 0, "", new JObject { ["user_id"] = TestUser["user_id"], ["access_token"] = token, ["token_type"] = "bearer" });
        }

        /// <summary>
        /// The user info of a token handed out, or null.
        /// </summary>
        public JObject UserOf(string token)
        {
            lock (tokens)
            {
                return token != null && tokens.TryGetValue(token, out var user) ? user : null;
            }
        }

        private static string Md5Upper(string text)
        {
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
            }
        }
    }
}
