/*
 * A formatter that re-indents JSON text.
 */
using System;
using System.Text;

namespace fastJSON
{
    internal static class Formatter
    {
        /// <summary>
        /// Shared by every call; changing it changes the indent of all later output.
        /// </summary>
        public static string Indent = "   ";
        public static void AppendIndent(StringBuilder sb, int count)
        {
            // A count of zero or less appends nothing.
            for (; count > 0; --count) sb.Append(Indent);
        }

        /// <summary>
        /// Re-indents JSON in one pass. Whitespace outside strings is dropped and then rebuilt
        /// around braces, brackets and commas. For example, {"a":[1,2]} becomes "{", then an
        /// indented "a" : [, then 1, and 2 on deeper lines, then the closing ] and } on their own
        /// lines.
        /// </summary>
        public static string PrettyPrint(string input)
        {
            StringBuilder output = new StringBuilder();
            int depth = 0;
            int len = input.Length;
            char[] chars = input.ToCharArray();
            for (int i = 0; i < len; i++)
            {
                char c = chars[i];

                // Copies a string literal unchanged, spaces included. After a backslash, the next
                // character is copied without being tested, so an escaped quote doesn't end the
                // string. Every string must be closed, or the index runs past the end of the array
                // and throws.
                if (c == '\"')
                {
                    bool bExit = false;
                    while (bExit == false)
                    {
                        output.Append(c);
                        c = chars[++i];
                        if (c == '\\')
                        {
                            output.Append(c);
                            c = chars[++i];
                        }
                        else if (c == '\"')
                            bExit = true;
                    }
                }

                // After a string, c holds the closing quote, which falls to default and is
                // appended here.
                switch (c)
                {
                    case '{':
                    case '[':
                        output.Append(c);
                        output.AppendLine();
                        AppendIndent(output, ++depth);
                        break;
                    case '}':
                    case ']':
                        output.AppendLine();
                        // The depth is lowered before indenting, so a closing bracket lines up
                        // with the line that opened it.
                        AppendIndent(output, --depth);
                        output.Append(c);
                        break;
                    case ',':
                        output.Append(c);
                        output.AppendLine();
                        AppendIndent(output, depth);
                        break;
                    case ':':
                        // The colon gets a space on each side; any whitespace the input had around
                        // it is dropped by the default branch.
                        output.Append(" : ");
                        break;
                    default:
                        if (!Char.IsWhiteSpace(c))
                            output.Append(c);
                        break;
                }
            }

            return output.ToString();
        }
    }
}
