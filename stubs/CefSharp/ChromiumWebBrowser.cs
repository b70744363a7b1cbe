/*
 * Plain stand-in for CefSharp.Wpf's ChromiumWebBrowser (an embedded Chromium, not rebuilt here):
 * a WPF ContentControl that shows the address it is asked to load and runs no page.
 */
using System;
using System.Windows.Controls;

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
}

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : ContentControl, IBrowser, IFrame, IDisposable
    {
        private string address;
        private bool disposed;

        public string Address
        {
            get { return address; }
            set
            {
                address = value;
                Content = value;
            }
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
