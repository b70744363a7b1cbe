/*
 * Scales text sizes to the height of their containers whenever those resize, and keeps the
 * sentence button as wide as Sentence2.
 */
using System.Windows;
using System.Windows.Controls;
namespace DalviTra
{
    /// <summary>
    /// WordShapeView.xaml 的交互逻辑
    /// </summary>
    public partial class WordShapeView : UserControl
    {
        // Sets the minimum font size to display.
        private const float MinFontSize = 0.01f;

        public WordShapeView()
        {
            InitializeComponent();
        }

        private void textBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Font size is 96% of the box's own height, so 50 gives 48; a height of 0 falls back
            // to MinFontSize so FontSize stays above zero.
            if ((textBox.ActualHeight * 0.96) <= MinFontSize)
                textBox.FontSize = MinFontSize;
            else
                textBox.FontSize = textBox.ActualHeight * 0.96;
        }

        private void PhonicText_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Phonic and Chinese text use 90% of their container's height, so 40 gives 36.
            if ((Phonic.ActualHeight * 0.9) <= MinFontSize)
                PhonicText.FontSize = MinFontSize;
            else
                PhonicText.FontSize = Phonic.ActualHeight * 0.9;
        }

        private void ChineseText2_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if ((Chinese.ActualHeight * 0.9) <= MinFontSize)
                ChineseText2.FontSize = MinFontSize;
            else
                ChineseText2.FontSize = Chinese.ActualHeight * 0.9;
        }

        private void Sentence_btn_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Sentence_btn.Width = Sentence2.ActualWidth;
        }
    }
}
