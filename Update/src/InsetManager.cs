using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading;

namespace Update
{
    public class InsetManager
    {
        public event EventHandler Complete;

        public event ErrorHandler Error;

        public event ProgressChangedEventHandler ProgressChanged;

        private DownManager downManager;
        /// <summary>
        /// 操作类型
        /// </summary>
        public OperationType OperationType { get => operationType; set => operationType = value; }
        private OperationType operationType;

        /// <summary>
        /// 实例化
        /// </summary>
        /// <param name="operation">操作类型</param>
        public InsetManager(OperationType operation)
        {
            try
            {
                if (!Directory.Exists(Path.Combine(App.BasePath, "OldProject")))
                {
                    Directory.CreateDirectory(Path.Combine(App.BasePath, "OldProject"));
                }
            }
            catch
            {

            }
            OperationType = operation;
            downManager = new DownManager();
            downManager.ProgressChanged += DownManager_ProgressChanged;
            downManager.Error += DownManager_Error;
            downManager.Complete += DownManager_Complete;
        }

        private void DownManager_Complete(object sender, EventArgs e)
        {
            if (OperationType is OperationType.Down)
            {
                Complete?.Invoke(sender, e);
            }
            else
            {
                Inset();
            }
        }

        private void DownManager_Error(object sender, Exception e)
        {
            Error?.Invoke(sender, e);
        }

        private void DownManager_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ProgressChanged?.Invoke(sender, e);
        }

        public void Stop()
        {
        }

        /// <summary>
        /// 开始
        /// </summary>
        public void Start()
        {
            switch (OperationType)
            {
                case OperationType.Inset:
                    var th = new Thread(Inset) { IsBackground = true };
                    th.Start();
                    break;
                case OperationType.InsetAndDown:
                case OperationType.Down:
                    Down();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 安装
        /// </summary>
        private void Inset()
        {
            var batFilePath = Path.Combine(App.BasePath, "update.bat");
            using (var sw = new StreamWriter(batFilePath, false, Encoding.Default))
            {
                sw.WriteLine("@echo off");
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(10, null));
                sw.WriteLine("choice /t 1 /d y /n >nul");
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(20, null));
                sw.WriteLine("taskkill /f /im DalviTra.exe");
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(40, null));
                sw.WriteLine($"xcopy \"{App.BasePath}*.*\" \"{Path.Combine(App.BasePath, "OldProject")}\" /S /F /R /Y /E /C /I");
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(50, null));
                sw.WriteLine($"xcopy \"{App.UpdateDir}\\*.*\" \"{App.BasePath}\" /S /F /R /Y /E /C /I");
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(70, null));
                sw.WriteLine($"rd \"{App.UpdateDir}\" /s /q");
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(90, null));
                sw.WriteLine($"start \"DalviTra\" \"{Path.Combine(App.BasePath, "DalviTra.exe")}\"");
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(100, null));
            }
            Microsoft.VisualBasic.Interaction.Shell(batFilePath, Microsoft.VisualBasic.AppWinStyle.Hide, false, 3000);
            Environment.Exit(0);
        }

        /// <summary>
        /// 下载
        /// </summary>
        private void Down()
        {
            downManager.Start();
        }
    }
}
