using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Update
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑：按命令行参数下载或安装更新，显示进度和错误
    /// </summary>
    public partial class MainWindow : Window
    {
        private InsetManager insetManager;

        /// <summary>
        /// -S：静默，不弹出提示框
        /// </summary>
        private bool silent;

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 执行命令：-I 安装，-D 下载，-ID 下载并安装，-S 静默
        /// </summary>
        public void RunCommand(IEnumerable<string> args)
        {
            if (insetManager != null)
            {
                return;
            }
            var list = args.Select(p => p.ToUpper()).ToList();
            silent = list.Contains("-S");
            OperationType operation;
            if (list.Contains("-ID"))
            {
                operation = OperationType.InsetAndDown;
            }
            else if (list.Contains("-I"))
            {
                operation = OperationType.Inset;
            }
            else if (list.Contains("-D"))
            {
                operation = OperationType.Down;
            }
            else
            {
                return;
            }
            txtStatus.Text = operation == OperationType.Inset ? "正在安装更新..." : "正在下载更新...";
            insetManager = new InsetManager(operation);
            insetManager.ProgressChanged += InsetManager_ProgressChanged;
            insetManager.Error += InsetManager_Error;
            insetManager.Complete += InsetManager_Complete;
            insetManager.Start();
        }

        private void InsetManager_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() => progressBar.Value = e.ProgressPercentage));
        }

        private void InsetManager_Error(object sender, Exception e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                txtStatus.Text = e.Message;
                ShowMessage(e.Message, "更新失败", MessageBoxButton.OK, MessageBoxImage.Error);
                Close();
            }));
        }

        private void InsetManager_Complete(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                txtStatus.Text = "更新已下载，下次启动时安装";
                ShowMessage(txtStatus.Text, "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                Close();
            }));
        }

        public void ShowMessage(string text, string caption, MessageBoxButton mbb = MessageBoxButton.OK, MessageBoxImage mbi = MessageBoxImage.None)
        {
            if (silent)
            {
                return;
            }
            MessageBox.Show(this, text, caption, mbb, mbi);
        }
    }
}
