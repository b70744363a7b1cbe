/*
 * Plain stand-in for CefSharp.Wpf's ChromiumWebBrowser (an embedded Chromium, not rebuilt here):
 * a WPF ContentControl that shows the address it is asked to load and runs no page. It reports
 * each load as ended (FrameLoadEnd, after the caller's code has run), with status 404 for a
 * local file that is missing and 200 otherwise.
 */
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CefSharp
{
    public interface IBrowser
    {
        IFrame MainFrame { get; }
    }

    public interface IFrame
    {
        void LoadUrl(string url);
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(string url, int httpStatusCode)
        {
            Url = url;
            HttpStatusCode = httpStatusCode;
        }

        public string Url { get; }

        public int HttpStatusCode { get; }
    }
}

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : ContentControl, IBrowser, IFrame, IDisposable
    {
        private string address;
        private bool disposed;

        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public string Address
        {
            get { return address; }
            set
            {
                address = value;
                Content = value;
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    if (!disposed && address == value)
                    {
                        FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(value, StatusOf(value)));
                    }
                }));
            }
        }

        private static int StatusOf(string url)
        {
            Uri uri;
            if (Uri.TryCreate((url ?? "").Split('?')[0], UriKind.Absolute, out uri) && uri.IsFile)
            {
                return File.Exists(uri.LocalPath) ? 200 : 404;
            }
            return 200;
        }

        /// <summary>
        /// The browser behind the control, null once it is disposed.
        /// </summary>
        public IBrowser GetBrowser()
        {
            return disposed ? null : this;
        }

        IFrame IBrowser.MainFrame
        {
            get { return this; }
        }

        void IFrame.LoadUrl(string url)
        {
            Address = url;
        }

        public void Dispose()
        {
            disposed = true;
            Content = null;
        }
    }
}
