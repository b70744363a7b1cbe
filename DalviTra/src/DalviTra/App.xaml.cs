using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;

namespace DalviTra
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            //有下载好的更新时启动更新程序安装，本程序退出
            VersionUpdateHelper.CheckIfStartUpdateExe();

            //双击课件或PPT打开时，已经运行的程序来导入
            string file = e.Args.FirstOrDefault();
            ushort fileMsgId = FileMessageId(file);
            if (fileMsgId != 0 && Process.GetProcessesByName("DalviTra").Any(p => p.Id != Process.GetCurrentProcess().Id))
            {
                WindowMessengeHelper.SendWith(fileMsgId.ToString(), file);
                Shutdown();
                return;
            }

            GlobalConfig.RegisterServerAddresses();

            MainWindow = new MainWindow();
            MainWindow.Show();
            //登录后第一次进入首页时导入
            if (fileMsgId != 0)
            {
                startFileMsgId = fileMsgId;
                startFile = file;
                MessengerHelper.Register(this, MsgID.ChangePage, ImportStartFile);
            }
            MainWindowVM.Instance.CurrentPage = UserInfo.IfLogin ? PageType.HomePage : PageType.LoginPage;

            VersionUpdateHelper.CheckIfHaveNewVersion();
        }

        ushort startFileMsgId;
        string startFile;

        /// <summary>
        /// 启动时带的课件或PPT：进入首页（我的课件已显示）后交给我的课件导入
        /// </summary>
        void ImportStartFile(MsgBase msg)
        {
            if (((PageChangeMessage)msg.data).NewPage == PageType.HomePage)
            {
                MessengerHelper.UnRegister(this);
                MessengerHelper.Send(startFileMsgId, startFile);
            }
        }

        /// <summary>
        /// 导入文件的消息：课件或PPT，其他文件为0
        /// </summary>
        private static ushort FileMessageId(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return 0;
            }
            switch (FileManager.GetFileType(path))
            {
                case FileManager.LocalFileType.Dalvitra:
                    return MessageIds.UIEVENT_USERCOURSEWARE_ADD_FROM_OUTSIDE_PATH;
                case FileManager.LocalFileType.PPT:
                    return MessageIds.UIEVENT_IMPORT_PPT_FILE_SUCEED;
                default:
                    return 0;
            }
        }
    }
}
