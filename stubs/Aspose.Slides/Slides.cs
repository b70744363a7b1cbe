/*
 * Stand-in for Aspose.Slides (a paid library, not used here): slides, layout slides and masters
 * of a .pptx read through DocumentFormat.OpenXml, with their shapes, backgrounds and the master's
 * text styles. Each also resolves theme colours through its colour map, and finds the layout or
 * master placeholder that a placeholder inherits its place from. GetThumbnail is a blank image.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;

namespace Aspose.Slides
{
    public interface ISlide
    {
        ILayoutSlide LayoutSlide { get; }
        Background Background { get; }
        IList<IShape> Shapes { get; }
        Bitmap GetThumbnail();
        Bitmap GetThumbnail(Size size);
    }

    public interface ILayoutSlide
    {
        Background Background { get; }
        IList<IShape> Shapes { get; }
        bool ShowMasterShapes { get; }
        IMasterSlide MasterSlide { get; }
    }

    public interface IMasterSlide
    {
        Background Background { get; }
        IList<IShape> Shapes { get; }
        TextStyle TitleStyle { get; }
        TextStyle BodyStyle { get; }
        TextStyle OtherStyle { get; }
    }

    /// <summary>What slides, layouts and masters share: shapes, background, colours.</summary>
    public abstract class BaseSlide
    {
        private static readonly Dictionary<string, string> DefaultMap = new Dictionary<string, string>
        {
            { "bg1", "lt1" }, { "tx1", "dk1" }, { "bg2", "lt2" }, { "tx2", "dk2" }
        };

        internal readonly Presentation Presentation;
        internal readonly OpenXmlPart Part;
        internal readonly BaseSlide Parent;
        internal ThemePart Theme;
        internal IDictionary<string, string> ColorMap = DefaultMap;

        public IList<IShape> Shapes { get; } = new List<IShape>();
        public Background Background { get; private set; }

        internal BaseSlide(Presentation presentation, OpenXmlPart part, BaseSlide parent)
        {
            Presentation = presentation;
            Part = part;
            Parent = parent;
            Theme = parent?.Theme;
            if (parent != null) ColorMap = parent.ColorMap;
        }

        /// <summary>Reads the colour map, the background and the shapes of the part's root.</summary>
        protected void Load(OpenXmlElement root, OpenXmlElement colorMap)
        {
            if (colorMap != null) ColorMap = colorMap.GetAttributes().ToDictionary(a => a.LocalName, a => a.Value);
            var data = root.Child("cSld");
            Background = new Background(data.Child("bg"), this);
            foreach (var element in data.Child("spTree")?.ChildElements ?? Enumerable.Empty<OpenXmlElement>())
            {
                var shape = Shape.Make(element, this, null);
                if (shape != null) Shapes.Add(shape);
            }
        }

        /// <summary>A theme colour (accent1, dk1...) or a mapped one (bg1, tx1...).</summary>
        internal Color SchemeColor(string name)
        {
            if (ColorMap.TryGetValue(name, out var mapped)) name = mapped;
            var scheme = Theme?.RootElement.Child("themeElements").Child("clrScheme");
            return Colors.Resolve(scheme.Child(name)?.FirstChild, this, null);
        }

        /// <summary>The placeholder of this layout or master that a placeholder of the level below inherits from.</summary>
        internal Shape Inherited(Placeholder placeholder)
        {
            var own = Shapes.OfType<Shape>().Where(s => s.Placeholder != null).ToList();
            if (this is MasterSlide)
                return own.FirstOrDefault(s => s.Placeholder.Type == MasterType(placeholder.Type));
            return own.FirstOrDefault(s => s.Placeholder.Index == placeholder.Index)
                ?? own.FirstOrDefault(s => s.Placeholder.Type == placeholder.Type);
        }

        private static PlaceholderType MasterType(PlaceholderType type)
        {
            switch (type)
            {
                case PlaceholderType.CenteredTitle: return PlaceholderType.Title;
                case PlaceholderType.Title:
                case PlaceholderType.DateAndTime:
                case PlaceholderType.SlideNumber:
                case PlaceholderType.Footer:
                case PlaceholderType.Header:
                case PlaceholderType.SlideImage: return type;
                default: return PlaceholderType.Body;
            }
        }
    }

    public class Slide : BaseSlide, ISlide
    {
        private readonly LayoutSlide layout;

        /// <summary>A slide of the file, or (part null) an empty slide added in memory.</summary>
        internal Slide(Presentation presentation, SlidePart part, LayoutSlide layout) : base(presentation, part, layout)
        {
            this.layout = layout;
            var root = part?.RootElement;
            Load(root, root.Child("clrMapOvr").Child("overrideClrMapping"));
        }

        public ILayoutSlide LayoutSlide => layout;

        /// <summary>A blank image a fifth of the slide's size (no rendering is done).</summary>
        public Bitmap GetThumbnail()
        {
            var size = Presentation.SlideSize.Size;
            return GetThumbnail(new Size((int)(size.Width / 5), (int)(size.Height / 5)));
        }

        /// <summary>A blank white image of the size (no rendering is done).</summary>
        public Bitmap GetThumbnail(Size size) => Presentation.Blank(size.Width, size.Height, Color.White);
    }

    public class LayoutSlide : BaseSlide, ILayoutSlide
    {
        internal LayoutSlide(Presentation presentation, SlideLayoutPart part)
            : base(presentation, part, presentation.Master(part.SlideMasterPart))
        {
            var root = part.RootElement;
            ShowMasterShapes = root.Flag("showMasterSp") != false;
            Load(root, root.Child("clrMapOvr").Child("overrideClrMapping"));
        }

        public bool ShowMasterShapes { get; }

        public IMasterSlide MasterSlide => (MasterSlide)Parent;
    }

    public class MasterSlide : BaseSlide, IMasterSlide
    {
        internal MasterSlide(Presentation presentation, SlideMasterPart part) : base(presentation, part, null)
        {
            Theme = part.ThemePart;
            var root = part.RootElement;
            var styles = root.Child("txStyles");
            TitleStyle = new TextStyle(styles.Child("titleStyle"), this);
            BodyStyle = new TextStyle(styles.Child("bodyStyle"), this);
            OtherStyle = new TextStyle(styles.Child("otherStyle"), this);
            Load(root, root.Child("clrMap"));
        }

        public TextStyle TitleStyle { get; }
        public TextStyle BodyStyle { get; }
        public TextStyle OtherStyle { get; }
    }

    public enum BackgroundType { NotDefined, Themed, OwnBackground }

    /// <summary>The part's own background (p:bg): its fill, or the theme's background fill it refers to.</summary>
    public class Background
    {
        public BackgroundType Type { get; }
        public FillFormat FillFormat { get; }

        internal Background(OpenXmlElement bg, BaseSlide slide)
        {
            var own = bg.Child("bgPr");
            var themed = bg.Child("bgRef");
            if (own != null)
            {
                Type = BackgroundType.OwnBackground;
                FillFormat = new FillFormat(FillFormat.FillOf(own), slide);
            }
            else if (themed != null)
            {
                // idx 1-999: the theme's fill styles, 1001 on: its background fill styles; phClr is the reference's colour
                Type = BackgroundType.Themed;
                int index = (int)themed.Num("idx");
                var styles = slide.Theme?.RootElement.Child("themeElements").Child("fmtScheme")
                    .Child(index > 1000 ? "bgFillStyleLst" : "fillStyleLst");
                var fill = styles?.ChildElements.ElementAtOrDefault(index % 1000 - 1);
                FillFormat = new FillFormat(fill, slide, slide.Theme, Colors.Resolve(themed.FirstChild, slide, null));
            }
            else FillFormat = new FillFormat(null, slide);
        }
    }
}
