/*
 * Stand-in for Aspose.Slides (a paid library, not used here): fills (solid, gradient, picture,
 * none) and colours read through DocumentFormat.OpenXml. Colours come out as System.Drawing
 * colours, with theme colours resolved through the slide's colour map and theme, and the usual
 * modifiers (alpha, lumMod, lumOff, tint, shade, satMod) applied.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;

namespace Aspose.Slides
{
    public enum FillType { NotDefined, NoFill, Solid, Gradient, Pattern, Picture }

    public class FillFormat
    {
        private static readonly string[] Fills = { "noFill", "solidFill", "gradFill", "pattFill", "blipFill", "grpFill" };

        /// <summary>The fill element among the children of a properties element.</summary>
        internal static OpenXmlElement FillOf(OpenXmlElement properties) =>
            properties?.ChildElements.FirstOrDefault(c => Fills.Contains(c.LocalName));

        /// <summary>A fill element (or null: not defined). Picture ids are looked up from owner
        /// (the slide's part by default), phClr is the colour a theme style is used with, and
        /// a group fill is the fill of the group the shape lies in.</summary>
        internal FillFormat(OpenXmlElement fill, BaseSlide slide, OpenXmlPart owner = null, Color? phClr = null, GroupShape group = null)
        {
            for (; fill?.LocalName == "grpFill"; group = group?.Group) fill = FillOf(group?.Element.Child("grpSpPr"));
            switch (fill?.LocalName)
            {
                case "noFill":
                    FillType = FillType.NoFill;
                    break;
                case "solidFill":
                    FillType = FillType.Solid;
                    SolidFillColor = new ColorFormat(Colors.Resolve(fill.FirstChild, slide, phClr));
                    break;
                case "gradFill":
                    FillType = FillType.Gradient;
                    var stops = fill.Child("gsLst")?.ChildElements.Select(s => new GradientStop(Colors.Resolve(s.FirstChild, slide, phClr)));
                    GradientFormat = new GradientFormat(new GradientStopCollection(stops?.ToList() ?? new List<GradientStop>()));
                    break;
                case "pattFill":
                    FillType = FillType.Pattern;
                    break;
                case "blipFill":
                    FillType = FillType.Picture;
                    PictureFillFormat = new PictureFillFormat(slide.Presentation.Image(owner ?? slide.Part, fill.Child("blip").Attr("embed")));
                    break;
            }
        }

        public FillType FillType { get; }
        public ColorFormat SolidFillColor { get; } = new ColorFormat(Color.Empty);
        public GradientFormat GradientFormat { get; } = new GradientFormat(new GradientStopCollection(new List<GradientStop>()));
        public PictureFillFormat PictureFillFormat { get; } = new PictureFillFormat(null);
    }

    public class ColorFormat
    {
        internal ColorFormat(Color color) { Color = color; }

        public Color Color { get; }
    }

    public class GradientFormat
    {
        internal GradientFormat(IGradientStopCollection stops) { GradientStops = stops; }

        public IGradientStopCollection GradientStops { get; }
    }

    public interface IGradientStopCollection
    {
        int Count { get; }
        GradientStop this[int index] { get; }
    }

    public class GradientStopCollection : IGradientStopCollection
    {
        private readonly List<GradientStop> stops;

        internal GradientStopCollection(List<GradientStop> stops) { this.stops = stops; }

        public int Count => stops.Count;
        public GradientStop this[int index] => stops[index];
    }

    public class GradientStop
    {
        internal GradientStop(Color color) { Color = new ColorFormat(color); }

        public ColorFormat Color { get; }
    }

    public class PictureFillFormat
    {
        internal PictureFillFormat(IPPImage image) { Picture = new Picture(image); }

        public Picture Picture { get; }
    }

    public class Picture
    {
        internal Picture(IPPImage image) { Image = image; }

        /// <summary>Null when the picture is linked, not embedded.</summary>
        public IPPImage Image { get; }
    }

    /// <summary>DrawingML colour elements to System.Drawing colours.</summary>
    internal static class Colors
    {
        internal static Color Resolve(OpenXmlElement color, BaseSlide slide, Color? phClr)
        {
            Color c;
            switch (color?.LocalName)
            {
                case "srgbClr": c = Hex(color.Attr("val")); break;
                case "sysClr": c = Hex(color.Attr("lastClr") ?? (color.Attr("val") == "window" ? "FFFFFF" : "000000")); break;
                case "schemeClr":
                    var name = color.Attr("val");
                    c = name == "phClr" ? phClr ?? Color.Black : slide?.SchemeColor(name) ?? Color.Black;
                    break;
                case "prstClr":
                    var preset = color.Attr("val") ?? "black";
                    foreach (var prefix in new[] { "dk", "lt", "med" })
                        if (preset.StartsWith(prefix)) preset = (prefix == "dk" ? "Dark" : prefix == "lt" ? "Light" : "Medium") + preset.Substring(prefix.Length);
                    c = Color.FromName(preset);
                    break;
                case "scrgbClr":
                    c = Color.FromArgb(Percent(color.Num("r")), Percent(color.Num("g")), Percent(color.Num("b")));
                    break;
                case "hslClr":
                    c = Hsl(color.Num("hue") / 60000f, color.Num("sat") / 100000f, color.Num("lum") / 100000f, 255);
                    break;
                default: return Color.Empty;
            }
            foreach (var change in color.ChildElements)
            {
                float v = change.Num("val") / 100000f;
                float h = c.GetHue(), s = c.GetSaturation(), l = c.GetBrightness();
                switch (change.LocalName)
                {
                    case "alpha": c = Color.FromArgb(Percent(v * 100000), c); break;
                    case "lumMod": c = Hsl(h, s, l * v, c.A); break;
                    case "lumOff": c = Hsl(h, s, l + v, c.A); break;
                    case "satMod": c = Hsl(h, s * v, l, c.A); break;
                    case "tint": c = Color.FromArgb(c.A, Mix(c.R, 255, v), Mix(c.G, 255, v), Mix(c.B, 255, v)); break;
                    case "shade": c = Color.FromArgb(c.A, Mix(c.R, 0, v), Mix(c.G, 0, v), Mix(c.B, 0, v)); break;
                }
            }
            return c;
        }

        private static Color Hex(string hex)
        {
            int rgb = Convert.ToInt32(string.IsNullOrEmpty(hex) ? "0" : hex, 16);
            return Color.FromArgb(255, (rgb >> 16) & 255, (rgb >> 8) & 255, rgb & 255);
        }

        private static int Percent(float value) => Math.Max(0, Math.Min(255, (int)Math.Round(value / 100000 * 255)));

        /// <summary>Keeps the share v of the colour, the rest is the target (white for tint, black for shade).</summary>
        private static int Mix(int value, int target, float v) => Math.Max(0, Math.Min(255, (int)Math.Round(value * v + target * (1 - v))));

        private static Color Hsl(float hue, float saturation, float lightness, int alpha)
        {
            saturation = Math.Max(0, Math.Min(1, saturation));
            lightness = Math.Max(0, Math.Min(1, lightness));
            float q = lightness < 0.5f ? lightness * (1 + saturation) : lightness + saturation - lightness * saturation;
            float p = 2 * lightness - q;
            Func<float, int> channel = t =>
            {
                t = (t % 1 + 1) % 1;
                float x = t < 1 / 6f ? p + (q - p) * 6 * t : t < 0.5f ? q : t < 2 / 3f ? p + (q - p) * (2 / 3f - t) * 6 : p;
                return (int)Math.Round(x * 255);
            };
            float hh = hue / 360;
            return Color.FromArgb(alpha, channel(hh + 1 / 3f), channel(hh), channel(hh - 1 / 3f));
        }
    }
}
