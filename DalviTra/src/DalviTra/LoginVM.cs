using System;

namespace DalviTra
{
    /// <summary>
    /// 登录界面的页面
    /// </summary>
    public enum LoginPages
    {
        /// <summary>
        /// 输入账号密码
        /// </summary>
        LoginInputPage = 0,
    }

    /// <summary>
    /// 登录的viewmodel：登录页面（PageType.LoginPage）和登录过期时盖在当前界面上的登录框共用
    /// </summary>
    public class LoginVM : BaseVM
    {
        public static LoginVM Instance = new LoginVM();

        /// <summary>
        /// 盖在当前界面上的登录框
        /// </summary>
        public CoverLoginDialogVM CoverLoginDialog { get; } = new CoverLoginDialogVM();

        string account;
        /// <summary>
        /// 账号
        /// </summary>
        public string Account
        {
            get { return account; }
            set { account = value; RaisePropertyChanged("Account"); }
        }

        string errorText;
        /// <summary>
        /// 登录失败的提示，为空时不显示
        /// </summary>
        public string ErrorText
        {
            get { return errorText; }
            set { errorText = value; RaisePropertyChanged("ErrorText"); }
        }

        bool ifLogining;
        /// <summary>
        /// 是否正在登录
        /// </summary>
        public bool IfLogining
        {
            get { return ifLogining; }
            set { ifLogining = value; RaisePropertyChanged("IfLogining"); }
        }

        /// <summary>
        /// 登录：取得令牌，再取得用户信息；成功后关闭登录框或进入首页
        /// </summary>
        public void Login(string password)
        {
            if (IfLogining)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(Account))
            {
                ErrorText = "请输入账号";
                return;
            }
            if (string.IsNullOrEmpty(password))
            {
                ErrorText = "请输入密码";
                return;
            }
            ErrorText = null;
            IfLogining = true;
            HttpHelper.Post(HttpParam.LoginRequest(Account.Trim(), password), (str, res) =>
            {
                UserInfo.Token = res.GetData<TokenModel>();
                HttpHelper.Post(HttpParam.GetUserInfo(), (str2, res2) =>
                {
                    UserInfo.User = res2.GetData<UserModel>();
                    UserInfo.Subject = (UserSubject)UserInfo.User.subject_id;
                    IfLogining = false;
                    InfoCollectManager.Instance.AddEvent(EventType.LOGIN, "登录", UserInfo.User.user_id.ToString());
                    if (CoverLoginDialog.IfShow)
                    {
                        CoverLoginDialog.Finish(true);
                    }
                    else
                    {
                        MainWindowVM.Instance.CurrentPage = PageType.HomePage;
                    }
                }, LoginFail);
            }, LoginFail);
        }

        void LoginFail(string msg)
        {
            IfLogining = false;
            ErrorText = string.IsNullOrEmpty(msg) ? "登录失败，请重试" : msg;
        }
    }
}
