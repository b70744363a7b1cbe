/*
 * Stand-in for Aspose.Slides (a paid library, not used here): the presentation and its loading
 * options, with only the members that PPTParseManager calls. It reads a .pptx through
 * DocumentFormat.OpenXml; a .ppt (binary format) or any file that is not a .pptx makes the
 * constructor throw. Sizes and positions are in points (EMU / 12700), as the caller takes them.
 * Rendering is not done: every GetThumbnail returns a blank image of the asked size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using P = DocumentFormat.OpenXml.Presentation;

namespace Aspose.Slides
{
    public enum LoadFormat { Auto }

    public enum PresentationLockingBehavior { LoadAndRelease }

    public class BlobManagementOptions
    {
        public PresentationLockingBehavior PresentationLockingBehavior { get; set; }
    }

    /// <summary>
    /// Options as the caller builds them. Presentation(string) takes none: it always reads the whole
    /// file into memory and lets it go at once (what LoadAndRelease asks).
    /// </summary>
    public class LoadOptions
    {
        public LoadOptions(LoadFormat format) { }

        public bool OnlyLoadDocumentProperties { get; set; }

        public BlobManagementOptions BlobManagementOptions { get; } = new BlobManagementOptions();
    }

    public class SlideSize
    {
        public SizeF Size { get; internal set; }
    }

    public class Presentation : IDisposable
    {
        internal const float Emu = 12700f;

        private PresentationDocument doc;
        private readonly Dictionary<OpenXmlPart, PPImage> imageParts = new Dictionary<OpenXmlPart, PPImage>();
        private readonly Dictionary<DataPart, Media> mediaParts = new Dictionary<DataPart, Media>();
        private readonly Dictionary<OpenXmlPart, MasterSlide> masters = new Dictionary<OpenXmlPart, MasterSlide>();
        private readonly Dictionary<OpenXmlPart, LayoutSlide> layouts = new Dictionary<OpenXmlPart, LayoutSlide>();

        public SlideSize SlideSize { get; } = new SlideSize();
        public SlideCollection Slides { get; }
        public IList<IPPImage> Images { get; } = new List<IPPImage>();
        public IList<IVideo> Videos { get; } = new List<IVideo>();
        public IList<IAudio> Audios { get; } = new List<IAudio>();
        public MasterTheme MasterTheme { get; }
        public TextStyle DefaultTextStyle { get; }

        public Presentation(string path)
        {
            var data = new MemoryStream();
            using (var file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) file.CopyTo(data);
            data.Position = 0;
            doc = PresentationDocument.Open(data, false, new OpenSettings
            {
                MarkupCompatibilityProcessSettings = new MarkupCompatibilityProcessSettings(MarkupCompatibilityProcessMode.ProcessLoadedPartsOnly, FileFormatVersions.Office2013)
            });
            var part = doc.PresentationPart;
            var root = part?.RootElement ?? throw new InvalidDataException("Not a presentation: " + path);
            var size = root.Child("sldSz");
            SlideSize.Size = new SizeF(size.Num("cx") / Emu, size.Num("cy") / Emu);

            var slideParts = (part.Presentation.SlideIdList?.Elements<P.SlideId>() ?? Enumerable.Empty<P.SlideId>())
                .Select(id => part.GetPartById(id.RelationshipId)).OfType<SlidePart>().ToList();
            var masterParts = (part.Presentation.SlideMasterIdList?.Elements<P.SlideMasterId>() ?? Enumerable.Empty<P.SlideMasterId>())
                .Select(id => part.GetPartById(id.RelationshipId)).OfType<SlideMasterPart>().ToList();
            var owners = slideParts.Cast<OpenXmlPart>().Concat(masterParts.SelectMany(m => m.SlideLayoutParts))
                .Concat(masterParts).Concat(masterParts.Select(m => m.ThemePart)).Where(p => p != null).ToList();
            foreach (var owner in owners)
            {
                foreach (var image in owner.Parts.Select(p => p.OpenXmlPart).OfType<ImagePart>())
                    if (!imageParts.ContainsKey(image)) Images.Add(imageParts[image] = new PPImage(image));
                foreach (var rel in owner.DataPartReferenceRelationships)
                {
                    bool video = rel is VideoReferenceRelationship, audio = rel is AudioReferenceRelationship;
                    if ((video || audio) && !mediaParts.ContainsKey(rel.DataPart))
                    {
                        var media = mediaParts[rel.DataPart] = new Media(rel.DataPart);
                        if (video) Videos.Add(media); else Audios.Add(media);
                    }
                }
            }

            var first = masterParts.Count > 0 ? Master(masterParts[0]) : null;
            MasterTheme = new MasterTheme(first?.Theme?.RootElement);
            DefaultTextStyle = new TextStyle(root.Child("defaultTextStyle"), first);
            Slides = new SlideCollection(this, slideParts.Select(s => (ISlide)new Slide(this, s, Layout(s.SlideLayoutPart))).ToList());
        }

        internal MasterSlide Master(SlideMasterPart part)
        {
            if (part == null) return null;
            if (!masters.TryGetValue(part, out var master)) masters[part] = master = new MasterSlide(this, part);
            return master;
        }

        internal LayoutSlide Layout(SlideLayoutPart part)
        {
            if (part == null) return null;
            if (!layouts.TryGetValue(part, out var layout)) layouts[part] = layout = new LayoutSlide(this, part);
            return layout;
        }

        /// <summary>The image that relationship id names from the part, the same object each time.</summary>
        internal PPImage Image(OpenXmlPart owner, string id)
        {
            if (owner == null || string.IsNullOrEmpty(id)) return null;
            var pair = owner.Parts.FirstOrDefault(p => p.RelationshipId == id);
            return pair.OpenXmlPart != null && imageParts.TryGetValue(pair.OpenXmlPart, out var image) ? image : null;
        }

        /// <summary>The embedded audio or video that relationship id names from the part; null when it is linked.</summary>
        internal Media EmbeddedMedia(OpenXmlPart owner, string id)
        {
            var rel = owner?.DataPartReferenceRelationships.FirstOrDefault(r => r.Id == id);
            return rel != null && mediaParts.TryGetValue(rel.DataPart, out var media) ? media : null;
        }

        /// <summary>A blank image (no rendering is done), PNG-backed so that Save(path, RawFormat) works.</summary>
        internal static Bitmap Blank(int width, int height, Color color)
        {
            var stream = new MemoryStream();
            using (var bitmap = new Bitmap(Math.Max(1, width), Math.Max(1, height)))
            {
                using (var g = Graphics.FromImage(bitmap)) g.Clear(color);
                bitmap.Save(stream, ImageFormat.Png);
            }
            stream.Position = 0;
            return new Bitmap(stream);
        }

        public void Dispose()
        {
            doc?.Dispose();
            doc = null;
        }
    }

    public class SlideCollection
    {
        private readonly Presentation presentation;
        private readonly List<ISlide> slides;

        internal SlideCollection(Presentation presentation, List<ISlide> slides)
        {
            this.presentation = presentation;
            this.slides = slides;
        }

        public int Count => slides.Count;

        public ISlide this[int index] => slides[index];

        /// <summary>Adds an empty slide on the layout, in memory only (the file is never written).</summary>
        public ISlide AddEmptySlide(ILayoutSlide layout)
        {
            var slide = new Slide(presentation, null, (LayoutSlide)layout);
            slides.Add(slide);
            return slide;
        }
    }

    public interface IPPImage
    {
        Image SystemImage { get; }
        int Width { get; }
        int Height { get; }
    }

    /// <summary>An image part of the package: its decoded picture and size in pixels.</summary>
    public class PPImage : IPPImage
    {
        private readonly ImagePart part;
        private byte[] bytes;
        private Size? size;

        internal PPImage(ImagePart part) { this.part = part; }

        private byte[] Bytes => bytes ?? (bytes = part.Read());

        /// <summary>A new image each time; the caller disposes it.</summary>
        public Image SystemImage => Image.FromStream(new MemoryStream(Bytes));

        private Size PixelSize
        {
            get
            {
                if (size == null) using (var image = SystemImage) size = image.Size;
                return size.Value;
            }
        }

        public int Width => PixelSize.Width;
        public int Height => PixelSize.Height;
    }

    public interface IVideo
    {
        byte[] BinaryData { get; }
    }

    public interface IAudio
    {
        byte[] BinaryData { get; }
    }

    /// <summary>An embedded audio or video part.</summary>
    public class Media : IVideo, IAudio
    {
        private readonly DataPart part;

        internal Media(DataPart part) { this.part = part; }

        public byte[] BinaryData => part.Read();
    }

    public class FontData
    {
        public string FontName { get; }

        internal FontData(string name) { FontName = name; }

        /// <summary>The typeface of a:latin, a:ea or a:cs; null when absent or empty.</summary>
        internal static FontData Of(OpenXmlElement font)
        {
            var name = font.Attr("typeface");
            return string.IsNullOrEmpty(name) ? null : new FontData(name);
        }
    }

    public class Fonts
    {
        public FontData LatinFont { get; }
        public FontData EastAsianFont { get; }

        internal Fonts(OpenXmlElement fonts)
        {
            LatinFont = FontData.Of(fonts.Child("latin"));
            EastAsianFont = FontData.Of(fonts.Child("ea"));
        }
    }

    public class FontScheme
    {
        public Fonts Major { get; }
        public Fonts Minor { get; }

        internal FontScheme(OpenXmlElement scheme)
        {
            Major = new Fonts(scheme.Child("majorFont"));
            Minor = new Fonts(scheme.Child("minorFont"));
        }
    }

    /// <summary>The theme of the first master: its major (+mj-) and minor (+mn-) fonts.</summary>
    public class MasterTheme
    {
        internal MasterTheme(OpenXmlElement theme)
        {
            var scheme = theme.Child("themeElements").Child("fontScheme");
            FontScheme = scheme == null ? null : new FontScheme(scheme);
        }

        /// <summary>The master theme is the theme itself.</summary>
        public MasterTheme AsITheme => this;

        public FontScheme FontScheme { get; }
    }

    /// <summary>Element reading by local name, the same for every schema version.</summary>
    internal static class Xml
    {
        internal static OpenXmlElement Child(this OpenXmlElement e, string name) =>
            e?.ChildElements.FirstOrDefault(c => c.LocalName == name);

        internal static string Attr(this OpenXmlElement e, string name) =>
            e?.GetAttributes().FirstOrDefault(x => x.LocalName == name).Value;

        internal static float Num(this OpenXmlElement e, string name, float otherwise = 0)
        {
            var text = e.Attr(name);
            return float.TryParse(text?.TrimEnd('%'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : otherwise;
        }

        internal static bool? Flag(this OpenXmlElement e, string name)
        {
            var text = e.Attr(name);
            return text == null ? (bool?)null : text == "1" || text == "true";
        }

        internal static byte[] Read(this OpenXmlPart part)
        {
            using (var stream = part.GetStream(FileMode.Open, FileAccess.Read)) return ReadAll(stream);
        }

        internal static byte[] Read(this DataPart part)
        {
            using (var stream = part.GetStream(FileMode.Open, FileAccess.Read)) return ReadAll(stream);
        }

        private static byte[] ReadAll(Stream stream)
        {
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            return copy.ToArray();
        }
    }
}
