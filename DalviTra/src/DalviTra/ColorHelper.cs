using System.Windows.Media;

namespace DalviTra
{
    /// <summary>
    /// 颜色与 "#aarrggbb" 字符串的转换
    /// </summary>
    public static class ColorHelper
    {
        public static string StringFromColor(System.Drawing.Color color)
        {
            return string.Format("#{0:x2}{1:x2}{2:x2}{3:x2}", color.A, color.R, color.G, color.B);
        }

        public static Brush StringToBrush(string text)
        {
            try
            {
                return new SolidColorBrush((Color)ColorConverter.ConvertFromString(text));
            }
            catch
            {
                return Brushes.Transparent;
            }
        }

        public static string BrushToString(Brush brush)
        {
            var color = (brush as SolidColorBrush)?.Color ?? Colors.Transparent;
            return string.Format("#{0:x2}{1:x2}{2:x2}{3:x2}", color.A, color.R, color.G, color.B);
        }
    }
}
