using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace DalviTra
{
    /// <summary>
    /// 通用方法
    /// </summary>
    public static class CommonUtils
    {
        /// <summary>
        /// 是否是 http/https 网址
        /// </summary>
        public static bool ValidateURI(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// 是否含有汉字
        /// </summary>
        public static bool IsHaveChinese(string text)
        {
            return !string.IsNullOrEmpty(text) && Regex.IsMatch(text, @"[\u4e00-\u9fa5]");
        }

        /// <summary>
        /// 取字符串中的数字，没有时为0
        /// </summary>
        public static int IntFromString(string text)
        {
            int value;
            return int.TryParse(new string((text ?? "").Where(char.IsDigit).ToArray()), out value) ? value : 0;
        }

        /// <summary>
        /// 是否含有名称中不允许的字符 \ / : * ? " &lt; &gt; |
        /// </summary>
        public static bool LimitSpecialCharacter(string text)
        {
            return !string.IsNullOrEmpty(text) && text.IndexOfAny(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }) >= 0;
        }

        /// <summary>
        /// 设置剪切板文字
        /// </summary>
        public static void SetClipboard(string text)
        {
            try
            {
                Clipboard.SetDataObject(text);
            }
            catch (Exception e)
            {
                LogHelper.Log(e);
            }
        }
    }
}
