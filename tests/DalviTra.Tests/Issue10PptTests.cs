using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Xunit;

namespace DalviTra.Tests
{
    /// <summary>
    /// PPT import (issue 10). ParsePPT, ParseMediaSource and TransPPTSlide report progress through the WPF
    /// dispatcher, so Mono cannot compile them; each shape of a slide goes through TransPPTShape, which can.
    /// </summary>
    public class Issue10PptTests : TempFolder
    {
        private const string NS = "xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\" xmlns:p=\"http://schemas.openxmlformats.org/presentationml/2006/main\"";

        private static void Feed(OpenXmlPart part, string xml)
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xml))) part.FeedData(stream);
        }

        private static string Tree(string shapes)
        {
            return "<p:cSld><p:spTree><p:nvGrpSpPr><p:cNvPr id=\"1\" name=\"\"/><p:cNvGrpSpPr/><p:nvPr/></p:nvGrpSpPr><p:grpSpPr/>" + shapes + "</p:spTree></p:cSld>";
        }

        /// <summary>A p:sp; xfrm in points, none when w is 0.</summary>
        private static string Sp(int id, string ph, int x, int y, int w, int h, string body, string fill = "")
        {
            string xfrm = w == 0 ? "" : $"<a:xfrm><a:off x=\"{x * 12700}\" y=\"{y * 12700}\"/><a:ext cx=\"{w * 12700}\" cy=\"{h * 12700}\"/></a:xfrm><a:prstGeom prst=\"rect\"/>";
            return $"<p:sp><p:nvSpPr><p:cNvPr id=\"{id}\" name=\"s{id}\"/><p:cNvSpPr/><p:nvPr>{ph}</p:nvPr></p:nvSpPr><p:spPr>{xfrm}{fill}</p:spPr><p:txBody>{body}</p:txBody></p:sp>";
        }

        /// <summary>
        /// A 960x540 pt presentation: the master's title placeholder and title style (44 pt, theme heading font, blue,
        /// centred), a title layout with prompt texts, and one slide holding its title, its empty subtitle, a
        /// formatted text box and a group with a text box.
        /// </summary>
        private string MakePptx()
        {
            string path = Path.Combine(Dir, "lesson.pptx");
            using (var doc = PresentationDocument.Create(path, PresentationDocumentType.Presentation))
            {
                var pres = doc.AddPresentationPart();
                var master = pres.AddNewPart<SlideMasterPart>("rIdM1");
                var theme = master.AddNewPart<ThemePart>("rIdT1");
                var layout = master.AddNewPart<SlideLayoutPart>("rIdL1");
                layout.AddPart(master, "rIdM");
                var slide = pres.AddNewPart<SlidePart>("rIdS1");
                slide.AddPart(layout, "rIdL");
                Feed(pres, $"<p:presentation {NS}><p:sldMasterIdLst><p:sldMasterId id=\"2147483648\" r:id=\"rIdM1\"/></p:sldMasterIdLst><p:sldIdLst><p:sldId id=\"256\" r:id=\"rIdS1\"/></p:sldIdLst><p:sldSz cx=\"12192000\" cy=\"6858000\"/><p:notesSz cx=\"6858000\" cy=\"9144000\"/></p:presentation>");
                Feed(theme, $"<a:theme {NS} name=\"t\"><a:themeElements><a:fontScheme name=\"f\"><a:majorFont><a:latin typeface=\"Calibri Light\"/></a:majorFont></a:fontScheme></a:themeElements></a:theme>");
                Feed(master, $"<p:sldMaster {NS}>" + Tree(Sp(2, "<p:ph type=\"title\"/>", 50, 20, 860, 100, "<a:bodyPr/><a:p><a:r><a:t>Master title</a:t></a:r></a:p>"))
                    + "<p:txStyles><p:titleStyle><a:lvl1pPr algn=\"ctr\"><a:defRPr sz=\"4400\"><a:solidFill><a:srgbClr val=\"0000FF\"/></a:solidFill><a:latin typeface=\"+mj-lt\"/></a:defRPr></a:lvl1pPr></p:titleStyle><p:bodyStyle/><p:otherStyle/></p:txStyles></p:sldMaster>");
                Feed(layout, $"<p:sldLayout {NS} type=\"title\">" + Tree(
                    Sp(2, "<p:ph type=\"ctrTitle\"/>", 80, 100, 800, 120, "<a:bodyPr anchor=\"b\"/><a:p><a:r><a:t>Click to add title</a:t></a:r></a:p>")
                    + Sp(3, "<p:ph type=\"subTitle\" idx=\"1\"/>", 80, 300, 800, 80, "<a:bodyPr/><a:p><a:r><a:t>Click to add subtitle</a:t></a:r></a:p>")) + "</p:sldLayout>");
                Feed(slide, $"<p:sld {NS}>" + Tree(
                    Sp(2, "<p:ph type=\"ctrTitle\"/>", 0, 0, 0, 0, "<a:bodyPr/><a:p><a:r><a:rPr lang=\"en-US\"><a:latin typeface=\"Comic Sans MS\"/></a:rPr><a:t>Fruit</a:t></a:r></a:p>")
                    + Sp(3, "<p:ph type=\"subTitle\" idx=\"1\"/>", 0, 0, 0, 0, "<a:bodyPr/><a:p><a:endParaRPr/></a:p>")
                    + Sp(4, "", 100, 50, 200, 100, "<a:bodyPr anchor=\"t\"/><a:p><a:pPr algn=\"r\"/><a:r><a:rPr sz=\"2000\" b=\"1\" i=\"1\" u=\"sng\"><a:solidFill><a:srgbClr val=\"FF0000\"/></a:solidFill></a:rPr><a:t>apple</a:t></a:r></a:p>", "<a:noFill/>")
                    + "<p:grpSp><p:nvGrpSpPr><p:cNvPr id=\"5\" name=\"g\"/><p:cNvGrpSpPr/><p:nvPr/></p:nvGrpSpPr><p:grpSpPr><a:xfrm><a:off x=\"0\" y=\"0\"/><a:ext cx=\"2540000\" cy=\"1270000\"/><a:chOff x=\"0\" y=\"0\"/><a:chExt cx=\"2540000\" cy=\"1270000\"/></a:xfrm></p:grpSpPr>"
                    + Sp(6, "", 0, 0, 200, 100, "<a:bodyPr/><a:p><a:r><a:rPr><a:latin typeface=\"+mj-lt\"/></a:rPr><a:t>pear</a:t></a:r></a:p>") + "</p:grpSp>") + "</p:sld>");
            }
            return path;
        }

        [Fact]
        public void SlideTextShapesImportWithTheirLayoutPlaceAndStylesAndEmptyPlaceholdersAreDropped()
        {
            using (var pptx = new Aspose.Slides.Presentation(MakePptx()))
            {
                PPTParseManager.ppt = pptx;
                var slide = pptx.Slides[0];
                var shapes = slide.Shapes.Select(sp => PPTParseManager.TransPPTShape(sp, slide.LayoutSlide)).ToList();
                PPTParseManager.ppt = null;

                // the empty subtitle brings neither the layout's nor the master's prompt text
                Assert.Empty(shapes[1]);

                var title = shapes[0].Single();
                Assert.Equal("Fruit", title.TextRange.Text);
                Assert.Equal(new[] { 80 - 480.0, 100 - 270, 800, 120 }, new[] { title.shapeStyle.X, title.shapeStyle.Y, title.shapeStyle.Width, title.shapeStyle.Height });
                Assert.Equal(new object[] { 44, "Arial", "#ff0000ff", "c", "b" }, new object[] { title.TextRange.FontSize, title.TextRange.FontName, title.TextRange.FontColor, title.TextRange.Align, title.TextRange.Anchor });

                var box = shapes[2].Single();
                Assert.Equal(new[] { 100 - 480.0, 50 - 270, 200, 100 }, new[] { box.shapeStyle.X, box.shapeStyle.Y, box.shapeStyle.Width, box.shapeStyle.Height });
                Assert.Equal(new object[] { "apple", 20, "#ffff0000", true, true, "Underline" }, new object[] { box.TextRange.Text, box.TextRange.FontSize, box.TextRange.FontColor, box.TextRange.Bold, box.TextRange.Italic, box.TextRange.Underline });
                Assert.Equal(new[] { "r", "u", "#00000000" }, new[] { box.TextRange.Align, box.TextRange.Anchor, box.TextRange.TextFillColor });
                Assert.Contains("\\qr", box.TextRange.Rtf);
                Assert.Contains(" apple\\par}", box.TextRange.Rtf);

                var inGroup = shapes[3].Single();
                Assert.Equal(new[] { "pear", "Calibri" }, new[] { inGroup.TextRange.Text, inGroup.TextRange.FontName });
            }
        }
    }
}
