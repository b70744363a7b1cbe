/*
 * Lets the user pick one of two images. Clicking the item's button opens ChoosePanel. Picking the
 * left or right side sets ChooseIndex to "0" or "1" and closes the panel again. LeftSource,
 * RightSource and ChooseIndex are dependency properties, so they can be bound and their changes
 * observed from outside.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DalviTra
{
    public partial class ExerciseChooseItemView : UserControl
    {
        public static readonly DependencyProperty LeftSourceProperty = DependencyProperty.Register(
                                "LeftSource", typeof(ImageSource), typeof(ExerciseChooseItemView), new PropertyMetadata(null));
        public static readonly DependencyProperty RightSourceProperty = DependencyProperty.Register(
                                "RightSource", typeof(ImageSource), typeof(ExerciseChooseItemView), new PropertyMetadata(null));
        /// <summary>
        /// Defaults to "-1" and is only ever set here to "0" or "1", so "-1" means no side has been
        /// picked yet.
        /// </summary>
        public static readonly DependencyProperty ChooseIndexProperty = DependencyProperty.Register(
                                "ChooseIndex", typeof(string), typeof(ExerciseChooseItemView), new PropertyMetadata("-1"));

        public ImageSource LeftSource
        {
            get { return (ImageSource)GetValue(LeftSourceProperty); }
            set { SetValue(LeftSourceProperty, value); }
        }

        public ImageSource RightSource
        {
            get { return (ImageSource)GetValue(RightSourceProperty); }
            set { SetValue(RightSourceProperty, value); }
        }

        public string ChooseIndex
        {
            get { return (string)GetValue(ChooseIndexProperty); }
            set { SetValue(ChooseIndexProperty, value); }
        }

        public ExerciseChooseItemView()
        {
            InitializeComponent();
        
        }

        /// <summary>
        /// Only opens the panel; ChooseIndex keeps its old value until a side is clicked.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ChoosePanel.Visibility = Visibility.Visible;
        }

        private void LeftBtn_Click(object sender, RoutedEventArgs e)
        {
            ChooseIndex = "0";
            ChoosePanel.Visibility = Visibility.Collapsed;
        }

        private void RightBtn_Click(object sender, RoutedEventArgs e)
        {
            ChooseIndex = "1";
            ChoosePanel.Visibility = Visibility.Collapsed;
        }
    }

}
