/*
 * Holds only the component initialisation for its XAML view; no behaviour lives in this code.
 */
using System.Windows;
using System.Windows.Controls;
namespace DalviTra
{
    /// <summary>
    /// VideoShapeView.xaml 的交互逻辑
    /// </summary>
    public partial class VideoShapeView : UserControl
    {
        public VideoShapeView()
        {
            InitializeComponent();
        }
    }
}
