/*
 * Stand-in for Aspose.Slides (a paid library, not used here): the shapes of a slide, layout or
 * master read through DocumentFormat.OpenXml: text shapes, pictures, embedded audio and video,
 * groups and the rest (tables, charts, connectors) as plain shapes. Position and size are in
 * points on the slide, group children included; a placeholder without its own place takes its
 * layout's or master's. GetThumbnail is a blank image of the shape's size (no rendering is done).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DocumentFormat.OpenXml;

namespace Aspose.Slides
{
    public interface IShape
    {
        float X { get; }
        float Y { get; }
        float Width { get; }
        float Height { get; }
        float Rotation { get; }
        Placeholder Placeholder { get; }
        bool Hidden { get; set; }
        long OfficeInteropShapeId { get; }
        Bitmap GetThumbnail();
    }

    public interface IAutoShape : IShape
    {
        ShapeType ShapeType { get; }
        TextFrame TextFrame { get; }
        FillFormat FillFormat { get; }
        ShapeStyle ShapeStyle { get; }
    }

    public interface IGroupShape : IShape
    {
        IList<IShape> Shapes { get; }
    }

    /// <summary>Other: any geometry but a rectangle (presets and custom ones).</summary>
    public enum ShapeType { NotDefined, Rectangle, Other }

    public enum PlaceholderType
    {
        Title, Body, CenteredTitle, Subtitle, DateAndTime, SlideNumber, Footer, Header,
        Object, Chart, Table, ClipArt, Diagram, Media, SlideImage, Picture
    }

    public class Placeholder
    {
        private static readonly string[] Names =
        {
            "title", "body", "ctrTitle", "subTitle", "dt", "sldNum", "ftr", "hdr",
            "obj", "chart", "tbl", "clipArt", "dgm", "media", "sldImg", "pic"
        };

        internal Placeholder(OpenXmlElement ph)
        {
            int type = Array.IndexOf(Names, ph.Attr("type") ?? "obj");
            Type = type < 0 ? PlaceholderType.Object : (PlaceholderType)type;
            Index = (long)ph.Num("idx");
        }

        public PlaceholderType Type { get; }

        internal long Index { get; }
    }

    public class Shape : IShape
    {
        internal readonly OpenXmlElement Element;
        internal readonly BaseSlide Slide;
        internal readonly GroupShape Group;

        internal Shape(OpenXmlElement element, BaseSlide slide, GroupShape group)
        {
            Element = element;
            Slide = slide;
            Group = group;
            var names = element.FirstChild;
            var drawing = names.Child("cNvPr");
            OfficeInteropShapeId = (long)drawing.Num("id");
            Hidden = drawing.Flag("hidden") == true;
            var ph = names.Child("nvPr").Child("ph");
            if (ph != null) Placeholder = new Placeholder(ph);

            var xfrm = (element.Child("spPr") ?? element.Child("grpSpPr") ?? element).Child("xfrm");
            if (xfrm != null)
            {
                X = xfrm.Child("off").Num("x") / Presentation.Emu;
                Y = xfrm.Child("off").Num("y") / Presentation.Emu;
                Width = xfrm.Child("ext").Num("cx") / Presentation.Emu;
                Height = xfrm.Child("ext").Num("cy") / Presentation.Emu;
                Rotation = xfrm.Num("rot") / 60000f;
                group?.Place(this);
            }
            else if (Placeholder != null && slide.Parent?.Inherited(Placeholder) is Shape from)
            {
                X = from.X;
                Y = from.Y;
                Width = from.Width;
                Height = from.Height;
                Rotation = from.Rotation;
            }
        }

        private static readonly string[] MediaFiles = { "audioFile", "wavAudioFile", "videoFile", "quickTimeFile" };

        internal static Shape Make(OpenXmlElement element, BaseSlide slide, GroupShape group)
        {
            switch (element.LocalName)
            {
                case "sp": return new AutoShape(element, slide, group);
                case "grpSp": return new GroupShape(element, slide, group);
                case "pic":
                    var file = element.FirstChild.Child("nvPr")?.ChildElements.FirstOrDefault(c => MediaFiles.Contains(c.LocalName));
                    if (file == null) return new PictureFrame(element, slide, group);
                    return file.LocalName == "audioFile" || file.LocalName == "wavAudioFile" ? new AudioFrame(element, slide, group, file) : (Shape)new VideoFrame(element, slide, group, file);
                case "graphicFrame":
                case "cxnSp":
                case "contentPart": return new Shape(element, slide, group);
                default: return null;
            }
        }

        public float X { get; internal set; }
        public float Y { get; internal set; }
        public float Width { get; internal set; }
        public float Height { get; internal set; }
        public float Rotation { get; internal set; }
        public Placeholder Placeholder { get; }
        public bool Hidden { get; set; }
        public long OfficeInteropShapeId { get; }

        /// <summary>A blank transparent image of the shape's size (no rendering is done).</summary>
        public Bitmap GetThumbnail() => Presentation.Blank((int)Width, (int)Height, Color.Transparent);
    }

    public class AutoShape : Shape, IAutoShape
    {
        internal AutoShape(OpenXmlElement element, BaseSlide slide, GroupShape group) : base(element, slide, group) { }

        private OpenXmlElement Properties => Element.Child("spPr");

        public ShapeType ShapeType
        {
            get
            {
                var preset = Properties.Child("prstGeom");
                if (preset != null) return preset.Attr("prst") == "rect" ? ShapeType.Rectangle : ShapeType.Other;
                return Properties.Child("custGeom") != null ? ShapeType.Other : ShapeType.NotDefined;
            }
        }

        public TextFrame TextFrame
        {
            get
            {
                var body = Element.Child("txBody");
                return body == null ? null : new TextFrame(body, Slide);
            }
        }

        public FillFormat FillFormat => new FillFormat(FillFormat.FillOf(Properties), Slide, null, null, Group);

        public ShapeStyle ShapeStyle
        {
            get
            {
                var style = Element.Child("style");
                return style == null ? null : new ShapeStyle(style, Slide);
            }
        }
    }

    /// <summary>The colours that the shape's theme style (p:style) gives its fill and its text.</summary>
    public class ShapeStyle
    {
        internal ShapeStyle(OpenXmlElement style, BaseSlide slide)
        {
            FillColor = new ColorFormat(Colors.Resolve(style.Child("fillRef")?.FirstChild, slide, null));
            FontColor = new ColorFormat(Colors.Resolve(style.Child("fontRef")?.FirstChild, slide, null));
        }

        public ColorFormat FillColor { get; }
        public ColorFormat FontColor { get; }
    }

    public class GroupShape : Shape, IGroupShape
    {
        private readonly float childX, childY, childWidth, childHeight;
        private readonly bool flipH, flipV;

        internal GroupShape(OpenXmlElement element, BaseSlide slide, GroupShape group) : base(element, slide, group)
        {
            var xfrm = element.Child("grpSpPr").Child("xfrm");
            childX = xfrm.Child("chOff").Num("x") / Presentation.Emu;
            childY = xfrm.Child("chOff").Num("y") / Presentation.Emu;
            childWidth = xfrm.Child("chExt").Num("cx") / Presentation.Emu;
            childHeight = xfrm.Child("chExt").Num("cy") / Presentation.Emu;
            flipH = xfrm.Flag("flipH") == true;
            flipV = xfrm.Flag("flipV") == true;
            foreach (var child in element.ChildElements)
            {
                var shape = Make(child, slide, this);
                if (shape != null) Shapes.Add(shape);
            }
        }

        public IList<IShape> Shapes { get; } = new List<IShape>();

        /// <summary>Moves a child from the group's child space onto the slide.</summary>
        internal void Place(Shape child)
        {
            float sx = childWidth > 0 ? Width / childWidth : 1, sy = childHeight > 0 ? Height / childHeight : 1;
            child.Width *= sx;
            child.Height *= sy;
            double cx = X + (child.X - childX) * sx + child.Width / 2, cy = Y + (child.Y - childY) * sy + child.Height / 2;
            double gx = X + Width / 2, gy = Y + Height / 2, angle = Rotation * Math.PI / 180;
            if (flipH) cx = 2 * gx - cx;
            if (flipV) cy = 2 * gy - cy;
            double dx = cx - gx, dy = cy - gy;
            child.X = (float)(gx + dx * Math.Cos(angle) - dy * Math.Sin(angle) - child.Width / 2);
            child.Y = (float)(gy + dx * Math.Sin(angle) + dy * Math.Cos(angle) - child.Height / 2);
            child.Rotation += Rotation;
        }
    }

    public class PictureFrame : Shape
    {
        internal PictureFrame(OpenXmlElement element, BaseSlide slide, GroupShape group) : base(element, slide, group) { }

        public PictureFillFormat PictureFormat =>
            new PictureFillFormat(Slide.Presentation.Image(Slide.Part, Element.Child("blipFill").Child("blip").Attr("embed")));
    }

    /// <summary>Mute to Loud are 0 to 3, the volume in thirds.</summary>
    public enum AudioVolumeMode { NotDefined = -1, Mute, Low, Medium, Loud }

    public enum VideoPlayModePreset { OnClick, Auto }

    /// <summary>An audio or video frame: the media it names and how the slide's timing plays it.</summary>
    public abstract class MediaFrame : Shape
    {
        private readonly OpenXmlElement file;

        internal MediaFrame(OpenXmlElement element, BaseSlide slide, GroupShape group, OpenXmlElement file) : base(element, slide, group)
        {
            this.file = file;
        }

        /// <summary>The embedded part that a:audioFile, a:wavAudioFile, a:videoFile or a:quickTimeFile names.</summary>
        protected Media Embedded => Slide.Presentation.EmbeddedMedia(Slide.Part, file.Attr("link") ?? file.Attr("embed"));

        protected IEnumerable<OpenXmlElement> Timing =>
            Slide.Part?.RootElement.Child("timing")?.Descendants() ?? Enumerable.Empty<OpenXmlElement>();

        protected bool Targets(OpenXmlElement e) =>
            e.Child("tgtEl").Child("spTgt").Attr("spid") == OfficeInteropShapeId.ToString();

        /// <summary>p:cMediaNode of this shape: its volume, mute and repeat count.</summary>
        protected OpenXmlElement MediaNode => Timing.FirstOrDefault(e => e.LocalName == "cMediaNode" && Targets(e));

        public AudioVolumeMode Volume
        {
            get
            {
                var node = MediaNode;
                if (node == null) return AudioVolumeMode.NotDefined;
                float volume = node.Flag("mute") == true ? 0 : node.Num("vol", 100000) / 100000f;
                return volume <= 0 ? AudioVolumeMode.Mute : volume <= 1 / 3f ? AudioVolumeMode.Low
                    : volume <= 2 / 3f ? AudioVolumeMode.Medium : AudioVolumeMode.Loud;
            }
        }
    }

    public class VideoFrame : MediaFrame
    {
        internal VideoFrame(OpenXmlElement element, BaseSlide slide, GroupShape group, OpenXmlElement file) : base(element, slide, group, file) { }

        /// <summary>Null when the video is linked, not embedded.</summary>
        public IVideo EmbeddedVideo => Embedded;

        /// <summary>Auto when the slide's timing starts the media with or after the previous effect, not on a click.</summary>
        public VideoPlayModePreset PlayMode
        {
            get
            {
                var play = Timing.FirstOrDefault(e => e.LocalName == "cmd" && e.Attr("cmd")?.StartsWith("playFrom") == true && Targets(e.Child("cBhvr")));
                var node = play?.Ancestors().FirstOrDefault(a => a.LocalName == "cTn" && a.Attr("presetClass") == "mediacall");
                var type = node.Attr("nodeType");
                return type == "withEffect" || type == "afterEffect" ? VideoPlayModePreset.Auto : VideoPlayModePreset.OnClick;
            }
        }
    }

    public class AudioFrame : MediaFrame
    {
        internal AudioFrame(OpenXmlElement element, BaseSlide slide, GroupShape group, OpenXmlElement file) : base(element, slide, group, file) { }

        /// <summary>Null when the audio is linked, not embedded.</summary>
        public IAudio EmbeddedAudio => Embedded;

        /// <summary>Loops until stopped (the media node repeats indefinitely).</summary>
        public bool PlayLoopMode => MediaNode.Child("cTn").Attr("repeatCount") == "indefinite";
    }
}
