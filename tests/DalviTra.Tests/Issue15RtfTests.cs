using Xunit;

namespace DalviTra.Tests
{
    /// <summary>
    /// Text to RTF (issue 15): PPT import hands RtfHelper.GetRtf a text box's TextFrame.Text, whose paragraphs
    /// are parted by "\r"; the editor's text parts them by "\n", a pasted text by "\r\n".
    /// </summary>
    public class Issue15RtfTests
    {
        [Fact]
        public void EachLineBreakOfTheTextIsAParagraphOfTheRtf()
        {
            var range = new TextRange { Text = "苹果是红色的\r香蕉是黄色的\r\n梨\n桃", FontName = "Arial", FontColor = "#ff000000" };

            Assert.Equal("苹果是红色的\n香蕉是黄色的\n梨\n桃", RtfHelper.RtfToString(RtfHelper.GetRtf(range)));
        }
    }
}
