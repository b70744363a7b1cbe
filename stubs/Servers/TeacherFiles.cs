/*
 * Stand-in for the teacher resource server (https://teacher.example/): the JSON files that DalviTra
 * reads with HttpHelper.Get, answered from the "teacher" folder of the data folder and encrypted as
 * DalviTra decrypts them (DataHelper.AesDecrypt: Base64 of AES/ECB/PKCS7, the UTF-8 key padded with
 * zeros to 16, 24 or 32 bytes). The version info resource/other/CommonConfig_key.json
 * (AppVersionModel) is written there at the start when --version-code is given or the file is
 * missing (then version 1, the version DalviTra itself has); a higher version_code makes DalviTra
 * start DalviTraUpdate.exe -D.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public class TeacherFiles
    {
        private readonly string folder;
        private readonly byte[] key;

        public TeacherFiles(string folder, string aesKey, string versionCode)
        {
            this.folder = Path.GetFullPath(folder);
            key = Encoding.UTF8.GetBytes(aesKey);
            Array.Resize(ref key, key.Length <= 16 ? 16 : key.Length <= 24 ? 24 : 32);
            var versionFile = Path.Combine(this.folder, "resource", "other", "CommonConfig_key.json");
            if (versionCode != null || !File.Exists(versionFile))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(versionFile));
                var version = new JObject
                {
                    ["version_code"] = versionCode ?? "1", ["version_name"] = versionCode ?? "1", ["content"] = "", ["if_forced_upgrade"] = false,
                    ["app_url"] = "", ["down_url"] = "", ["downxp_url"] = "", ["md5"] = "", ["size"] = 0, ["last_modify_time"] = 0, ["points"] = new JArray()
                };
                File.WriteAllText(versionFile, new JObject { ["code"] = 0, ["msg"] = "", ["version"] = version }.ToString());
            }
        }

        /// <summary>
        /// The encrypted text of a file in the folder, or null.
        /// </summary>
        public byte[] Handle(HttpListenerContext context, string relativePath)
        {
            var path = Path.GetFullPath(Path.Combine(folder, relativePath));
            if (!path.StartsWith(folder + Path.DirectorySeparatorChar) || !File.Exists(path))
            {
                return null;
            }
            using (var aes = Aes.Create())
            {
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = key;
                var plain = File.ReadAllBytes(path);
                using (var encryptor = aes.CreateEncryptor())
                {
                    return Encoding.ASCII.GetBytes(Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length)));
                }
            }
        }
    }
}
