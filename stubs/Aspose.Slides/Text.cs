/*
 * Stand-in for Aspose.Slides (a paid library, not used here): text frames, paragraphs, portions
 * and text styles (list styles, the master's title/body/other styles, the presentation's default
 * style) read through DocumentFormat.OpenXml. Each format gives only what its own element says
 * (NaN or NotDefined where it says nothing): the caller lays the levels over each other itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;

namespace Aspose.Slides
{
    public class TextFrame
    {
        private readonly OpenXmlElement body;
        private readonly BaseSlide slide;

        internal TextFrame(OpenXmlElement body, BaseSlide slide)
        {
            this.body = body;
            this.slide = slide;
            Paragraphs = body.ChildElements.Where(p => p.LocalName == "p").Select(p => (IParagraph)new Paragraph(p, slide)).ToList();
        }

        public IList<IParagraph> Paragraphs { get; }

        /// <summary>The paragraphs' text, "\r" between paragraphs, "\n" for a line break.</summary>
        public string Text => string.Join("\r", Paragraphs.Cast<Paragraph>().Select(p => p.Text));

        public TextFrameFormat TextFrameFormat => new TextFrameFormat(body, slide);
    }

    public enum TextAnchorType { NotDefined = -1, Top, Center, Bottom, Justified, Distributed }

    public class TextFrameFormat
    {
        private static readonly string[] Anchors = { "t", "ctr", "b", "just", "dist" };

        internal TextFrameFormat(OpenXmlElement body, BaseSlide slide)
        {
            AnchoringType = (TextAnchorType)Array.IndexOf(Anchors, body.Child("bodyPr").Attr("anchor"));
            TextStyle = new TextStyle(body.Child("lstStyle"), slide);
        }

        public TextAnchorType AnchoringType { get; }

        /// <summary>The frame's own list style (a:lstStyle).</summary>
        public TextStyle TextStyle { get; }
    }

    /// <summary>Paragraph formats by level (a:lvl1pPr to a:lvl9pPr).</summary>
    public class TextStyle
    {
        private readonly OpenXmlElement style;
        private readonly BaseSlide slide;

        internal TextStyle(OpenXmlElement style, BaseSlide slide)
        {
            this.style = style;
            this.slide = slide;
        }

        /// <summary>The format of level (0 to 8); null when the style does not set it.</summary>
        public IParagraphFormat GetLevel(int level)
        {
            var format = style.Child("lvl" + (level + 1) + "pPr");
            return format == null ? null : new ParagraphFormat(format, slide);
        }
    }

    public interface IParagraph
    {
        IList<Portion> Portions { get; }
        IParagraphFormat ParagraphFormat { get; }
    }

    public class Paragraph : IParagraph
    {
        private readonly OpenXmlElement paragraph;

        internal Paragraph(OpenXmlElement paragraph, BaseSlide slide)
        {
            this.paragraph = paragraph;
            ParagraphFormat = new ParagraphFormat(paragraph.Child("pPr"), slide);
            Portions = paragraph.ChildElements.Where(r => r.LocalName == "r" || r.LocalName == "fld")
                .Select(r => new Portion(new PortionFormat(r.Child("rPr"), slide))).ToList();
        }

        public IList<Portion> Portions { get; }
        public IParagraphFormat ParagraphFormat { get; }

        internal string Text => string.Concat(paragraph.ChildElements.Select(r => r.LocalName == "br" ? "\n" : r.Child("t")?.InnerText));
    }

    public class Portion
    {
        internal Portion(IPortionFormat format) { PortionFormat = format; }

        public IPortionFormat PortionFormat { get; }
    }

    public enum TextAlignment { NotDefined = -1, Left, Center, Right, Justify, Distributed, JustifyLow, ThaiDistributed }

    public interface IParagraphFormat
    {
        TextAlignment Alignment { get; }
        float SpaceWithin { get; }
        IPortionFormat DefaultPortionFormat { get; }
    }

    public class ParagraphFormat : IParagraphFormat
    {
        private static readonly string[] Alignments = { "l", "ctr", "r", "just", "dist", "justLow", "thaiDist" };

        internal ParagraphFormat(OpenXmlElement format, BaseSlide slide)
        {
            Alignment = (TextAlignment)Array.IndexOf(Alignments, format.Attr("algn"));
            SpaceWithin = format.Child("lnSpc").Child("spcPct").Num("val", float.NaN) / 1000;
            DefaultPortionFormat = new PortionFormat(format.Child("defRPr"), slide);
        }

        public TextAlignment Alignment { get; }

        /// <summary>Line spacing in percent of a line (100 = single); NaN when it is not set in percent.</summary>
        public float SpaceWithin { get; }

        /// <summary>The level's character format (a:defRPr).</summary>
        public IPortionFormat DefaultPortionFormat { get; }
    }

    public enum NullableBool { NotDefined, False, True }

    /// <summary>Other: any other line (words, heavy, dotted, dashed, wavy...).</summary>
    public enum TextUnderlineType { NotDefined = -1, None, Single, Double, Other }

    public interface IPortionFormat
    {
        FontData LatinFont { get; }
        FontData EastAsianFont { get; }
        FontData ComplexScriptFont { get; }
        FillFormat FillFormat { get; }
        float FontHeight { get; }
        NullableBool FontBold { get; }
        NullableBool FontItalic { get; }
        TextUnderlineType FontUnderline { get; }
    }

    /// <summary>A character format: a:rPr, a:defRPr or a:endParaRPr.</summary>
    public class PortionFormat : IPortionFormat
    {
        internal PortionFormat(OpenXmlElement format, BaseSlide slide)
        {
            LatinFont = FontData.Of(format.Child("latin"));
            EastAsianFont = FontData.Of(format.Child("ea"));
            ComplexScriptFont = FontData.Of(format.Child("cs"));
            FillFormat = new FillFormat(FillFormat.FillOf(format), slide);
            FontHeight = format.Num("sz", float.NaN) / 100;
            FontBold = Bool(format.Flag("b"));
            FontItalic = Bool(format.Flag("i"));
            var underline = format.Attr("u");
            FontUnderline = underline == null ? TextUnderlineType.NotDefined : underline == "none" ? TextUnderlineType.None
                : underline == "sng" ? TextUnderlineType.Single : underline == "dbl" ? TextUnderlineType.Double : TextUnderlineType.Other;
        }

        private static NullableBool Bool(bool? value) =>
            value == null ? NullableBool.NotDefined : value.Value ? NullableBool.True : NullableBool.False;

        public FontData LatinFont { get; }
        public FontData EastAsianFont { get; }
        public FontData ComplexScriptFont { get; }
        public FillFormat FillFormat { get; }

        /// <summary>Font size in points; NaN when not set.</summary>
        public float FontHeight { get; }

        public NullableBool FontBold { get; }
        public NullableBool FontItalic { get; }
        public TextUnderlineType FontUnderline { get; }
    }
}
