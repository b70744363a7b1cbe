using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace DalviTra
{
    /// <summary>
    /// 文本中的一段：起始位置和长度
    /// </summary>
    public class SubTextRange
    {
        public int location;
        public int length;

        /// <summary>
        /// 这一段之后的位置
        /// </summary>
        public int next_location { get { return location + length; } }
    }

    /// <summary>
    /// 富文本（RTF）的生成和读取
    /// </summary>
    public static class RtfHelper
    {
        /// <summary>
        /// 按文本框的文字和样式生成RTF
        /// </summary>
        public static string GetRtf(TextRange textRange)
        {
            var sb = new StringBuilder();
            sb.Append(Header(textRange.FontName, new List<string> { textRange.FontColor }));
            sb.Append("\\pard\\plain\\q").Append(textRange.Align == "l" ? "l" : textRange.Align == "r" ? "r" : "c");
            sb.Append("\\sl").Append((int)Math.Round(240 * textRange.LineSpacing)).Append("\\slmult1");
            sb.Append("\\f0\\fs").Append(HalfPoints(textRange.FontSize)).Append("\\cf1");
            if (textRange.Bold) sb.Append("\\b");
            if (textRange.Italic) sb.Append("\\i");
            if (textRange.IsUnderline) sb.Append("\\ul");
            sb.Append(' ').Append(Escape(textRange.Text)).Append("\\par}");
            return sb.ToString();
        }

        /// <summary>
        /// 文字分段着色的RTF，colors[i] 是 ranges[i] 的颜色，其余文字用默认颜色
        /// </summary>
        public static string GetMutiColorRtf(string text, int fontSize, List<string> colors, List<SubTextRange> ranges, string fontName)
        {
            var sb = new StringBuilder();
            sb.Append(Header(fontName, colors));
            sb.Append("\\pard\\plain\\f0\\fs").Append(HalfPoints(fontSize)).Append(' ');
            int position = 0;
            for (int i = 0; i < ranges.Count && i < colors.Count; i++)
            {
                var range = ranges[i];
                if (range.location < position || range.next_location > text.Length)
                {
                    continue;
                }
                sb.Append(Escape(text.Substring(position, range.location - position)));
                sb.Append("{\\cf").Append(i + 1).Append(' ').Append(Escape(text.Substring(range.location, range.length))).Append('}');
                position = range.next_location;
            }
            sb.Append(Escape(text.Substring(position))).Append("\\par}");
            return sb.ToString();
        }

        /// <summary>
        /// RTF中的纯文本，不是RTF时返回null
        /// </summary>
        public static string RtfToString(string rtf)
        {
            if (string.IsNullOrEmpty(rtf) || !rtf.StartsWith("{\\rtf"))
            {
                return null;
            }
            var sb = new StringBuilder();
            var skipDepth = new Stack<bool>();
            bool skip = false;
            int codePage = 1252;
            int unicodeSkip = 1;
            var bytes = new List<byte>();
            Action flush = () =>
            {
                if (bytes.Count > 0)
                {
                    sb.Append(GetEncoding(codePage).GetString(bytes.ToArray()));
                    bytes.Clear();
                }
            };
            for (int i = 0; i < rtf.Length; i++)
            {
                char c = rtf[i];
                if (c == '{')
                {
                    skipDepth.Push(skip);
                }
                else if (c == '}')
                {
                    flush();
                    skip = skipDepth.Count > 0 && skipDepth.Pop();
                }
                else if (c == '\\')
                {
                    if (i + 1 >= rtf.Length) break;
                    char next = rtf[i + 1];
                    if (next == '\\' || next == '{' || next == '}')
                    {
                        flush();
                        if (!skip) sb.Append(next);
                        i++;
                        continue;
                    }
                    if (next == '\'')
                    {
                        if (!skip && i + 3 < rtf.Length) bytes.Add(byte.Parse(rtf.Substring(i + 2, 2), NumberStyles.HexNumber));
                        i += 3;
                        continue;
                    }
                    if (next == '*')
                    {
                        skip = true;
                        i++;
                        continue;
                    }
                    int start = i + 1;
                    int end = start;
                    while (end < rtf.Length && char.IsLetter(rtf[end])) end++;
                    string word = rtf.Substring(start, end - start);
                    int numberStart = end;
                    if (end < rtf.Length && rtf[end] == '-') end++;
                    while (end < rtf.Length && char.IsDigit(rtf[end])) end++;
                    string number = rtf.Substring(numberStart, end - numberStart);
                    if (end < rtf.Length && rtf[end] == ' ') end++;
                    i = end - 1;
                    flush();
                    switch (word)
                    {
                        case "fonttbl":
                        case "colortbl":
                        case "stylesheet":
                        case "info":
                        case "pict":
                            skip = true;
                            break;
                        case "ansicpg":
                            codePage = int.Parse(number);
                            break;
                        case "uc":
                            unicodeSkip = int.Parse(number);
                            break;
                        case "u":
                            if (!skip) sb.Append((char)(short)int.Parse(number));
                            for (int k = 0; k < unicodeSkip && i + 1 < rtf.Length; k++)
                            {
                                i += rtf[i + 1] == '\\' && i + 2 < rtf.Length && rtf[i + 2] == '\'' ? 4 : 1;
                            }
                            break;
                        case "par":
                        case "line":
                            if (!skip) sb.Append('\n');
                            break;
                        case "tab":
                            if (!skip) sb.Append('\t');
                            break;
                    }
                }
                else if (c != '\r' && c != '\n')
                {
                    flush();
                    if (!skip) sb.Append(c);
                }
            }
            flush();
            return sb.ToString().TrimEnd('\n');
        }

        private static Encoding GetEncoding(int codePage)
        {
            try
            {
                return Encoding.GetEncoding(codePage);
            }
            catch
            {
                return Encoding.Default;
            }
        }

        private static string Header(string fontName, List<string> colors)
        {
            var sb = new StringBuilder("{\\rtf1\\ansi\\ansicpg936\\uc1\\deff0{\\fonttbl{\\f0\\fcharset134 ");
            sb.Append(Escape(fontName)).Append(";}}{\\colortbl;");
            foreach (var color in colors)
            {
                var argb = (color ?? "").TrimStart('#');
                if (argb.Length == 8) argb = argb.Substring(2);
                int rgb;
                int.TryParse(argb, NumberStyles.HexNumber, null, out rgb);
                sb.AppendFormat("\\red{0}\\green{1}\\blue{2};", (rgb >> 16) & 0xff, (rgb >> 8) & 0xff, rgb & 0xff);
            }
            return sb.Append('}').ToString();
        }

        /// <summary>
        /// 字号（像素）换成RTF的半磅
        /// </summary>
        private static int HalfPoints(int pixels)
        {
            return (int)Math.Round(pixels * 72 / 96.0 * 2);
        }

        private static string Escape(string text)
        {
            var sb = new StringBuilder();
            foreach (char c in (text ?? "").Replace("\r\n", "\n").Replace('\r', '\n'))
            {
                if (c == '\\' || c == '{' || c == '}') sb.Append('\\').Append(c);
                else if (c == '\n') sb.Append("\\par ");
                else if (c > 127) sb.Append("\\u").Append((short)c).Append('?');
                else sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
