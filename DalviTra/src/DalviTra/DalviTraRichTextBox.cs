using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace DalviTra
{
    /// <summary>
    /// 表格单元格的富文本框：显示并编辑一个 TextRange 的 Rtf，文字样式随 TextRange 的属性变化
    /// </summary>
    public class DalviTraRichTextBox : RichTextBox
    {
        public static readonly DependencyProperty TextRangeProperty = DependencyProperty.Register("TextRange", typeof(TextRange), typeof(DalviTraRichTextBox), new PropertyMetadata(null, TextRangePropertyChangedCallback));

        /// <summary>
        /// 显示的文本
        /// </summary>
        public TextRange TextRange
        {
            get { return (TextRange)GetValue(TextRangeProperty); }
            set { SetValue(TextRangeProperty, value); }
        }

        //标识正在加载或保存Rtf，此时不响应文本变化
        private bool ifLoading = false;
        private bool ifSaving = false;

        private static void TextRangePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DalviTraRichTextBox box = (DalviTraRichTextBox)d;
            if (e.OldValue is TextRange oldRange)
            {
                oldRange.PropertyChanged -= box.TextRange_PropertyChanged;
            }
            if (e.NewValue is TextRange newRange)
            {
                newRange.PropertyChanged += box.TextRange_PropertyChanged;
            }
            box.LoadRtf();
        }

        private void TextRange_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Rtf")
            {
                if (!ifSaving)
                {
                    LoadRtf();
                }
            }
            else if (ApplyStyle(e.PropertyName, Document.ContentStart, Document.ContentEnd))
            {
                SaveRtf();
            }
        }

        /// <summary>
        /// 把 TextRange 的 Rtf 显示出来，空内容用 TextRange 的样式
        /// </summary>
        private void LoadRtf()
        {
            ifLoading = true;
            Document = new FlowDocument();
            if (TextRange != null)
            {
                if (!string.IsNullOrEmpty(TextRange.Rtf))
                {
                    using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(TextRange.Rtf)))
                    {
                        new System.Windows.Documents.TextRange(Document.ContentStart, Document.ContentEnd).Load(stream, DataFormats.Rtf);
                    }
                }
                else
                {
                    foreach (var name in new[] { "FontSize", "FontName", "FontColor", "Bold", "Italic", "Underline", "Align" })
                    {
                        ApplyStyle(name, Document.ContentStart, Document.ContentEnd);
                    }
                }
            }
            ifLoading = false;
        }

        /// <summary>
        /// 把编辑后的内容写回 TextRange
        /// </summary>
        private void SaveRtf()
        {
            if (TextRange == null || ifLoading)
            {
                return;
            }
            ifSaving = true;
            var range = new System.Windows.Documents.TextRange(Document.ContentStart, Document.ContentEnd);
            using (var stream = new MemoryStream())
            {
                range.Save(stream, DataFormats.Rtf);
                TextRange.Rtf = Encoding.UTF8.GetString(stream.ToArray());
            }
            TextRange.Text = range.Text.TrimEnd('\r', '\n');
            ifSaving = false;
        }

        /// <summary>
        /// 把 TextRange 的一个样式属性应用到全部文字，不是样式属性时返回false
        /// </summary>
        private bool ApplyStyle(string propertyName, TextPointer start, TextPointer end)
        {
            TextRange tr = TextRange;
            var range = new System.Windows.Documents.TextRange(start, end);
            switch (propertyName)
            {
                case "FontSize":
                    FontSize = tr.FontSize;
                    range.ApplyPropertyValue(TextElement.FontSizeProperty, (double)tr.FontSize);
                    return true;
                case "FontName":
                    FontFamily = new FontFamily(tr.FontName);
                    range.ApplyPropertyValue(TextElement.FontFamilyProperty, FontFamily);
                    return true;
                case "FontColor":
                    Foreground = ColorHelper.StringToBrush(tr.FontColor);
                    range.ApplyPropertyValue(TextElement.ForegroundProperty, Foreground);
                    return true;
                case "Bold":
                    FontWeight = tr.Bold ? FontWeights.Bold : FontWeights.Normal;
                    range.ApplyPropertyValue(TextElement.FontWeightProperty, FontWeight);
                    return true;
                case "Italic":
                    FontStyle = tr.Italic ? FontStyles.Italic : FontStyles.Normal;
                    range.ApplyPropertyValue(TextElement.FontStyleProperty, FontStyle);
                    return true;
                case "Underline":
                    range.ApplyPropertyValue(Inline.TextDecorationsProperty, tr.IsUnderline ? TextDecorations.Underline : new TextDecorationCollection());
                    return true;
                case "Align":
                    TextAlignment align = tr.Align == "l" ? TextAlignment.Left : tr.Align == "r" ? TextAlignment.Right : TextAlignment.Center;
                    Document.TextAlignment = align;
                    range.ApplyPropertyValue(Block.TextAlignmentProperty, align);
                    return true;
            }
            return false;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (!ifLoading)
            {
                SaveRtf();
            }
        }

        /// <summary>
        /// 获取焦点，光标移到开头
        /// </summary>
        public void FocusAndSelectStart()
        {
            Focus();
            CaretPosition = Document.ContentStart;
        }

        /// <summary>
        /// 是否正在编辑（有键盘焦点）
        /// </summary>
        public bool IfHaveFocusing()
        {
            return IsKeyboardFocusWithin;
        }
    }
}
