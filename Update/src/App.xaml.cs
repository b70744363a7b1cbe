using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace Update
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        public static readonly string BasePath = AppDomain.CurrentDomain.BaseDirectory;

        public static readonly string UpdateXmlName = "UpdateInfo.xml";

        public static readonly string UriBase = System.Configuration.ConfigurationManager.AppSettings["UriBase"] ?? "https://update.example/resource/other/download/update/";

        public static string TempDirName;

        public static string UpdateDir;

        protected override void OnStartup(StartupEventArgs e)
        {
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            base.OnStartup(e);
            TempDirName = GetPersistentPath("TempFile");
            UpdateDir = GetPersistentPath("UpdateFile");
            var window = new MainWindow();
            window.RunCommand(e.Args);
            window.Show();
        }

        private static string GetPersistentPath(string filePath)
        {
            var persistentDataPath = Path.Combine(Path.Combine(Path.Combine(General.GetLocalLowPath(), "BraviLia"), "Dalvitra"), filePath);
            General.CreateParent(persistentDataPath);
            return persistentDataPath;
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = e.ExceptionObject as Exception;
            CloseWindow(ex);
        }

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            CloseWindow(e.Exception);
        }

        private void CloseWindow(Exception ex)
        {
            if (Directory.Exists(UpdateDir))
            {
                Directory.Delete(UpdateDir, true);
            }
            Environment.Exit(0);
        }

        protected override void OnLoadCompleted(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnLoadCompleted(e);
        }

        public void ShowMessage(string text, string caption, MessageBoxButton mbb = MessageBoxButton.OK, MessageBoxImage mbi = MessageBoxImage.None)
        {
            (MainWindow as MainWindow)?.ShowMessage(text, caption, mbb, mbi);
        }

        public void RunCommand(IEnumerable<string> args)
        {
            (MainWindow as MainWindow)?.RunCommand(args);
        }

        public void Activate()
        {
            MainWindow.Activate();
        }
    }
}
