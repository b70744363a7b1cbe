/*
 * The JSON side shared by the stand-ins of DalviTra's API servers: the request body as JSON, and
 * the reply envelope that DalviTra's HttpHelper reads ({code, msg, validate, data}; code 0 is
 * success, 400001 a refused sign-in, 400002 a token it does not know, 404 an unknown endpoint).
 */
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public static class Api
    {
        /// <summary>
        /// The posted JSON object; an empty object when there is no body.
        /// </summary>
        public static JObject ReadJson(HttpListenerContext context)
        {
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                var text = reader.ReadToEnd();
                return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
            }
        }

        public static byte[] Reply(HttpListenerContext context, int code, string msg, JToken data)
        {
            if (code == 404)
            {
                context.Response.StatusCode = 404;
            }
            context.Response.ContentType = "application/json; charset=utf-8";
            var envelope = new JObject { ["code"] = code, ["msg"] = msg, ["validate"] = "", ["data"] = data ?? JValue.CreateNull() };
            return Encoding.UTF8.GetBytes(envelope.ToString(Newtonsoft.Json.Formatting.None));
        }

        /// <summary>
        /// The user of the request's Authorization token, or null when the sign-in does not know it.
        /// </summary>
        public static JObject User(HttpListenerContext context, SignInServer signIn)
        {
            return signIn.UserOf(context.Request.Headers["Authorization"]);
        }
    }
}
