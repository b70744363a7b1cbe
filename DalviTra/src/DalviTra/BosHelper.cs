using System;
using System.IO;
using System.Net;
using System.Windows;

namespace DalviTra
{
    /// <summary>
    /// 课件资源的对象存储：上传文件（HTTP PUT 到 HttpParam 的 FileUpload 地址下），下载时用返回的地址
    /// </summary>
    public static class BosHelper
    {
        /// <summary>
        /// 用户课件资源在存储中的目录
        /// </summary>
        private const string USER_COURSE_DIR = "ktb/usercourse/";

        /// <summary>
        /// 生成一个新的资源地址（之后用它的文件名上传）
        /// </summary>
        public static string GetOneUrl()
        {
            return GetUrl(Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// 上传文件，完成后在界面线程回调（是否成功，资源地址）
        /// </summary>
        /// <param name="path">本地文件</param>
        /// <param name="finish">完成回调</param>
        /// <param name="objName">存储中的文件名，为空时新生成一个</param>
        public static void Put(string path, Action<bool, string> finish, string objName = "")
        {
            string url = GetUrl(string.IsNullOrEmpty(objName) ? Guid.NewGuid().ToString("N") + Path.GetExtension(path) : objName);
            AsynHelper.AsynDo(() =>
            {
                bool success = false;
                try
                {
                    byte[] bytes = File.ReadAllBytes(path);
                    HttpWebRequest request = HttpHelper.CreateRequest(url, "PUT");
                    request.ContentType = "application/octet-stream";
                    request.ContentLength = bytes.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(bytes, 0, bytes.Length);
                    }
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                        success = response.StatusCode == HttpStatusCode.OK;
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Log("上传失败:  " + path + "-->" + e.ToString());
                }
                Application.Current.Dispatcher.Invoke(() =>
                {
                    finish?.Invoke(success, url);
                });
            });
        }

        private static string GetUrl(string objName)
        {
            return HttpParam.GetHttpPre(HttpUrlTypes.FileUpload) + USER_COURSE_DIR + objName;
        }
    }
}
