/*
 * Plain stand-in for Vlc.DotNet.Wpf's VlcVideoSourceProvider (libvlc rendering into a WPF image,
 * a device not rebuilt here): it loads no libvlc from the folder it is given and renders nothing,
 * so VideoSource stays null. Its MediaPlayer is the stand-in in VlcMediaPlayer.cs.
 */
using System.IO;
using System.Windows.Media;
using System.Windows.Threading;
using Vlc.DotNet.Core;

namespace Vlc.DotNet.Wpf
{
    public class VlcVideoSourceProvider
    {
        public VlcVideoSourceProvider(Dispatcher dispatcher)
        {
        }

        public VlcMediaPlayer MediaPlayer { get; private set; }

        /// <summary>
        /// The video frame that an Image binds to; nothing is rendered.
        /// </summary>
        public ImageSource VideoSource
        {
            get { return null; }
        }

        /// <param name="libDirectory">the folder of libvlc, which the stand-in does not load</param>
        public void CreatePlayer(DirectoryInfo libDirectory)
        {
            MediaPlayer = new VlcMediaPlayer();
        }
    }
}
