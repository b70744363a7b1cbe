/*
 * Shows and edits the rich text of a shape's text range in a RichTextBox and keeps it in step with
 * the model. A DataContext change rewires the handlers on the view model, its Shape and that
 * Shape's TextRange, saving pending edits first, and then reloads the text from the range's RTF.
 * The ifUpdating flag is raised whenever the view itself loads text or writes Rtf and Text, so its
 * own writes neither count as user edits nor trigger a reload. Typed text is written back with an
 * undo record when focus leaves or Ctrl+S is pressed.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
namespace DalviTra
{
    /// <summary>
    /// TextShapeView.xaml 的交互逻辑：显示、编辑文本框的富文本，应用文本属性
    /// </summary>
    public partial class TextShapeView : UserControl
    {
        //正在显示的形状和文本
        private Shape shape;
        private TextRange range;
        //正在装载或写回富文本时不响应变化
        private bool ifUpdating;
        //装载后用户是否改了文字
        private bool ifEdited;

        public TextShapeView()
        {
            InitializeComponent();
            DataContextChanged += (a, b) =>
            {
                if (b.OldValue is ShapeBaseVM oldVM)
                {
                    oldVM.PropertyChanged -= ShapeVM_PropertyChanged;
                }
                if (b.NewValue is ShapeBaseVM newVM)
                {
                    newVM.PropertyChanged += ShapeVM_PropertyChanged;
                }
                ShowShape();
            };
            // Sticky flag: any change made while not updating marks the text as edited until a
            // load or a save clears it.
            RichText.TextChanged += (a, b) => ifEdited |= !ifUpdating;
            RichText.LostKeyboardFocus += (a, b) => SaveText();
            //输入时按 Ctrl+S：先写回输入的文字，再由编辑界面保存
            RichText.PreviewKeyDown += (a, b) =>
            {
                // Modifiers must be exactly Control, so Ctrl+Shift+S does not save here; the key
                // is not marked handled, so it keeps routing onward.
                if (b.KeyboardDevice.Modifiers == ModifierKeys.Control && b.Key == Key.S)
                {
                    SaveText();
                }
            };
        }

        private void ShapeVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Shape")
            {
                ShowShape();
            }
        }

        private void Shape_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TextRange")
            {
                ShowRange();
            }
        }

        //文本属性变化：撤销恢复换了富文本时重新装载；从属性栏改的（IfCanWrite）应用到全部文字并写回
        private void Range_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ifUpdating)
            {
                return;
            }
            if (e.PropertyName == "Rtf")
            {
                // A new Rtf from outside reloads the text and discards any edits not yet saved,
                // since LoadRtf clears ifEdited.
                LoadRtf();
            }
            else if (e.PropertyName == "Anchor")
            {
                ApplyAnchor();
            }
            else if (range.IfCanWrite)
            {
                ifUpdating = true;
                bool ifTextAttribute = ApplyAttribute(e.PropertyName);
                ifUpdating = false;
                // Attribute changes are written back without an undo record; LineHeight is applied
                // to the display only and is never written back from here.
                if (ifTextAttribute && e.PropertyName != "LineHeight")
                {
                    WriteRtf(false);
                }
            }
        }

        private void ShowShape()
        {
            // Pending edits are saved to the old range before the handlers move to the new shape.
            SaveText();
            if (shape != null)
            {
                shape.PropertyChanged -= Shape_PropertyChanged;
            }
            shape = DataContext is ShapeBaseVM vm ? vm.Shape : null;
            if (shape != null)
            {
                shape.PropertyChanged += Shape_PropertyChanged;
            }
            // Editing is allowed only on the prepare page; elsewhere SaveText never writes back.
            RichText.IsReadOnly = MainWindowVM.Instance.CurrentPage != PageType.PreparePage;
            ShowRange();
        }

        private void ShowRange()
        {
            if (range != null)
            {
                range.PropertyChanged -= Range_PropertyChanged;
            }
            range = shape != null ? shape.TextRange : null;
            if (range != null)
            {
                range.PropertyChanged += Range_PropertyChanged;
            }
            LoadRtf();
        }

        //装载富文本（不是富文本的当作纯文本）
        private void LoadRtf()
        {
            ifUpdating = true;
            var document = RichText.Document;
            document.Blocks.Clear();
            if (range != null)
            {
                var all = new System.Windows.Documents.TextRange(document.ContentStart, document.ContentEnd);
                string rtf = range.Rtf ?? "";
                try
                {
                    // Text without the RTF header is sent to the catch block and shown as plain
                    // text.
                    if (!rtf.StartsWith("{\\rtf"))
                    {
                        throw new FormatException();
                    }
                    using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(rtf)))
                    {
                        all.Load(stream, DataFormats.Rtf);
                    }
                }
                catch (Exception)
                {
                    // Falls back to the range's plain Text, or to the raw string when Text is
                    // empty, so a failed RTF load also ends up here.
                    all.Text = string.IsNullOrEmpty(range.Text) ? rtf : range.Text;
                }
                ApplyAttribute("LineHeight");
                ApplyAnchor();
            }
            // Reset after loading so that only typing after this point counts as an edit.
            ifEdited = false;
            ifUpdating = false;
        }

        //把文字写回富文本和纯文本，用户输入的记为一步操作
        private void WriteRtf(bool ifRecord)
        {
            var all = new System.Windows.Documents.TextRange(RichText.Document.ContentStart, RichText.Document.ContentEnd);
            string rtf;
            using (var stream = new MemoryStream())
            {
                all.Save(stream, DataFormats.Rtf);
                // Decoded as UTF-8, matching the UTF-8 encoding LoadRtf uses to read it back.
                rtf = Encoding.UTF8.GetString(stream.ToArray());
            }
            string oldRtf = range.Rtf;
            ifUpdating = true;
            range.Rtf = rtf;
            // Trailing CR and LF characters are dropped, so "Hi\r\n" is stored as "Hi".
            range.Text = all.Text.TrimEnd('\r', '\n');
            ifUpdating = false;
            if (ifRecord)
            {
                ActionManager.AddAction(ActionType.ShapeTextChange, range, rtf, oldRtf);
            }
        }

        private void SaveText()
        {
            if (ifEdited && range != null && !RichText.IsReadOnly)
            {
                // Cleared before writing, so a second trigger such as Ctrl+S followed by losing
                // focus writes nothing more.
                ifEdited = false;
                WriteRtf(true);
            }
        }

        //把一项文本属性应用到全部文字，返回是否是文字的属性
        private bool ApplyAttribute(string name)
        {
            var all = new System.Windows.Documents.TextRange(RichText.Document.ContentStart, RichText.Document.ContentEnd);
            switch (name)
            {
                case "FontSize":
                    all.ApplyPropertyValue(TextElement.FontSizeProperty, (double)range.FontSize);
                    break;
                case "FontName":
                    all.ApplyPropertyValue(TextElement.FontFamilyProperty, new FontFamily(range.FontName));
                    break;
                case "FontColor":
                    all.ApplyPropertyValue(TextElement.ForegroundProperty, ColorHelper.StringToBrush(range.FontColor));
                    break;
                case "Bold":
                    all.ApplyPropertyValue(TextElement.FontWeightProperty, range.Bold ? FontWeights.Bold : FontWeights.Normal);
                    break;
                case "Italic":
                    all.ApplyPropertyValue(TextElement.FontStyleProperty, range.Italic ? FontStyles.Italic : FontStyles.Normal);
                    break;
                case "Underline":
                    all.ApplyPropertyValue(Inline.TextDecorationsProperty, range.IsUnderline ? TextDecorations.Underline : new TextDecorationCollection());
                    break;
                case "Align":
                    // Only "l" and "r" map to left and right; any other value, including null,
                    // centres the text.
                    all.ApplyPropertyValue(Paragraph.TextAlignmentProperty, range.Align == "l" ? TextAlignment.Left : range.Align == "r" ? TextAlignment.Right : TextAlignment.Center);
                    break;
                case "LineSpacing":
                case "LineHeight":
                    // Both names use LineHeight, floored at 1: a value of 0 is applied as 1.
                    all.ApplyPropertyValue(Block.LineHeightProperty, (double)Math.Max(range.LineHeight, 1));
                    break;
                default:
                    return false;
            }
            return true;
        }

        //垂直对齐
        private void ApplyAnchor()
        {
            // "u" aligns to the top and "b" to the bottom; any other value centres the text box
            // vertically.
            RichText.VerticalAlignment = range.Anchor == "u" ? VerticalAlignment.Top : range.Anchor == "b" ? VerticalAlignment.Bottom : VerticalAlignment.Center;
        }
    }
}
