using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DalviTra
{
    /// <summary>
    /// LoginView.xaml 的交互逻辑
    /// </summary>
    public partial class LoginView : UserControl
    {
        public LoginView()
        {
            InitializeComponent();
            DataContext = LoginVM.Instance;
        }

        private void Login_Click(object sender, RoutedEventArgs e)
        {
            LoginVM.Instance.Login(PasswordBox.Password);
        }

        //回车登录
        private void Input_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                LoginVM.Instance.Login(PasswordBox.Password);
            }
        }
    }
}
