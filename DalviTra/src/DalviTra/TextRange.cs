/*
 * Style and content of one text run: RTF and plain text, font, hex colour strings, single-letter
 * alignment codes, opacity and line spacing. Setters raise a change for their own property. Where
 * a derived value depends on the field, they also raise that derived name, as underline does with
 * IsUnderline and font size and spacing do with LineHeight. IfCanWrite, IsUnderline and LineHeight
 * are marked JsonIgnore.
 */
using System;
using PPTParse;

namespace DalviTra
{
    /// <summary>
    /// Shape文本类
    /// </summary>
    public class TextRange : BaseModel
    {
        private string rtf = "";
        private string text = "";
        private string fontName = "Arial";
        /// <summary>
        /// "#aarrggbb" opaque black.
        /// </summary>
        private string fontColor = "#ff000000";
        /// <summary>
        /// Alpha 00 means transparent. TableItem.Background treats a 9-character "#00…" value as a
        /// signal to use its system colour.
        /// </summary>
        private string textFillColor = "#00ffffff";
        /// <summary>
        /// "" means no underline; only the exact text "Underline" turns it on.
        /// </summary>
        private string underline = "";
        private bool ifCanWrite;
        private bool ifVoiceEvaluation;
        /// <summary>
        /// Default for plain text runs; grid table cells override it with 25.
        /// </summary>
        private int fontSize = 35;
        //行间距
        private float lineSpacing = 1;
        private bool italic = false;
        private bool bold = false;
        private double opacity = 1;
        /// <summary>
        /// Defaults centre text both horizontally ("c") and vertically ("m").
        /// </summary>
        private string align = "c";
        private string anchor = "m";

        public TextRange()
        {

        }

        /// <summary>
        /// 为真时允许在演示页面对其进行编辑
        /// </summary>
        [JsonIgnore]
        public bool IfCanWrite
        {
            get { return ifCanWrite; }
            set {
                ifCanWrite = value;
                RaisePropertyChanged("IfCanWrite");
            }
        }

        /// <summary>
        /// ifVoiceEvaluation为真的文本框在播放时使用语音测评
        /// </summary>
        public bool IfVoiceEvaluation
        {
            get { return ifVoiceEvaluation; }
            set
            {
                ifVoiceEvaluation = value;
                RaisePropertyChanged("IfVoiceEvaluation");
            }
        }

        /// <summary>
        /// // 样式富文本编码
        /// </summary>
        public String Rtf
        {
            get
            {
                return rtf;
            }
            set
            {
                rtf = value;
                RaisePropertyChanged("Rtf");
            }
        }

        /// <summary>
        /// // 纯文本内容
        /// </summary>
        public String Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
                RaisePropertyChanged("Text");
            }
        }

        /// <summary>
        /// // 字体名"Arial"
        /// </summary>
        public String FontName
        {
            get
            {
                return fontName;
            }
            set
            {
                fontName = value;
                RaisePropertyChanged("FontName");
            }
        }

        /// <summary>
        /// // 字体颜色 '#ff08cc'
        /// </summary>
        public String FontColor
        {
            get
            {
                return fontColor;
            }
            set
            {
                fontColor = value;
                RaisePropertyChanged("FontColor");
            }
        }

        /// <summary>
        /// // 文字背景颜色 '#aarrggbb'，'#00ffffff'代表透明
        /// </summary>
        public String TextFillColor
        {
            get
            {
                return textFillColor;
            }
            set
            {
                textFillColor = value;
                RaisePropertyChanged("TextFillColor");
            }
        }

        //  // 下划线，""不加，"Underline"加
        public String Underline
        {
            get
            {
                return underline;
            }
            set
            {
                underline = value;
                RaisePropertyChanged("Underline");
                RaisePropertyChanged("IsUnderline");
            }
        }

        [JsonIgnore]
        public bool IsUnderline
        {
            get
            {
                // The comparison is exact and case-sensitive, so "underline" reads as false.
                return underline.Equals("Underline");
            }
            set
            {
                // Writes the field directly instead of going through Underline, so the setter
                // raises both names itself.
                underline = value ? "Underline" : "";
                RaisePropertyChanged("IsUnderline");
                RaisePropertyChanged("Underline");
            }
        }

        //  // 倾斜
        public bool Italic
        {
            get
            {
                return italic;
            }
            set
            {
                italic = value;
                RaisePropertyChanged("Italic");
            }
        }
        //  // 加粗
        public bool Bold
        {
            get
            {
                return bold;
            }
            set
            {
                bold = value;
                RaisePropertyChanged("Bold");
            }
        }
        //  // 字体大小
        public int FontSize
        {
            get
            {
                return fontSize;
            }
            set
            {
                fontSize = value;
                // LineHeight is derived from the size, so its change is raised here as well.
                RaisePropertyChanged("FontSize");
                RaisePropertyChanged("LineHeight");
            }
        }

        public float LineSpacing
        {
            get { return lineSpacing; }
            set
            {
                lineSpacing = value;
                RaisePropertyChanged("LineSpacing");
                RaisePropertyChanged("LineHeight");
            }
        }
        [JsonIgnore]
        public float LineHeight
        {
            get {
                // FontSize 35 with LineSpacing 1.5 gives 52.5.
                return LineSpacing * FontSize;
            }
        }

        public double Opacity
        {
            get
            {
                return opacity;
            }
            set
            {
                opacity = value;
                RaisePropertyChanged("Opacity");
            }
        }

        /// <summary>
        /// 横向布局l 默认 居中 c---  r
        /// </summary>
        public String Align
        {
            get
            {
                return align;
            }
            set
            {
                align = value;
                RaisePropertyChanged("Align");
            }
        }

        /// <summary>
        /// 纵向布局 t  正中 m --b
        /// </summary>
        public String Anchor
        {
            get
            {
                return anchor;
            }
            set
            {
                anchor = value;
                RaisePropertyChanged("Anchor");
            }
        }
    }
}
