/*
 * Plain stand-in for the libvlc media player of Vlc.DotNet.Core (a device, not rebuilt here): it
 * plays nothing. It keeps what its callers set (time, position, rate, volume, state), and a started
 * media, which it cannot decode, ends at once: TimeChanged and then EndReached are raised on a
 * worker thread, as libvlc raises its events off the UI thread. Length stays 0.
 */
using System;
using System.Threading;
using Vlc.DotNet.Core.Interops.Signatures;

namespace Vlc.DotNet.Core.Interops.Signatures
{
    public enum MediaStates
    {
        NothingSpecial,
        Opening,
        Playing,
        Paused,
        Stopped,
        Ended,
    }
}

namespace Vlc.DotNet.Core
{
    public class VlcMediaPlayerEndReachedEventArgs : EventArgs
    {
    }

    public class VlcMediaPlayerTimeChangedEventArgs : EventArgs
    {
    }

    public class VlcAudio
    {
        /// <summary>
        /// 0 to 100.
        /// </summary>
        public int Volume { get; set; } = 100;
    }

    public class VlcMediaPlayer
    {
        private readonly object stateLock = new object();
        private int playCount;
        private Uri media;

        public event EventHandler<VlcMediaPlayerEndReachedEventArgs> EndReached;

        public event EventHandler<VlcMediaPlayerTimeChangedEventArgs> TimeChanged;

        public VlcAudio Audio { get; } = new VlcAudio();

        public MediaStates State { get; private set; } = MediaStates.NothingSpecial;

        /// <summary>
        /// Milliseconds.
        /// </summary>
        public long Time { get; set; }

        /// <summary>
        /// 0 to 1 of the media.
        /// </summary>
        public float Position { get; set; }

        public float Rate { get; set; } = 1;

        /// <summary>
        /// Milliseconds; nothing is decoded, so the length is never known.
        /// </summary>
        public long Length
        {
            get { return 0; }
        }

        public void Play(Uri media)
        {
            this.media = media;
            Time = 0;
            Position = 0;
            Play();
        }

        /// <summary>
        /// Starts the current media again, or resumes it after Pause.
        /// </summary>
        public void Play()
        {
            int run;
            lock (stateLock)
            {
                if (media == null)
                {
                    return;
                }
                State = MediaStates.Playing;
                run = ++playCount;
            }
            ThreadPool.QueueUserWorkItem(_ => RunToEnd(run));
        }

        public void Pause()
        {
            lock (stateLock)
            {
                if (State == MediaStates.Playing)
                {
                    State = MediaStates.Paused;
                }
            }
        }

        public void Stop()
        {
            lock (stateLock)
            {
                playCount++;
                State = MediaStates.Stopped;
                Time = 0;
                Position = 0;
            }
        }

        /// <summary>
        /// Ends the run started by Play unless Pause, Stop or a later Play came first.
        /// </summary>
        private void RunToEnd(int run)
        {
            lock (stateLock)
            {
                if (run != playCount || State != MediaStates.Playing)
                {
                    return;
                }
            }
            TimeChanged?.Invoke(this, new VlcMediaPlayerTimeChangedEventArgs());
            lock (stateLock)
            {
                if (run != playCount || State != MediaStates.Playing)
                {
                    return;
                }
                State = MediaStates.Ended;
                Position = 1;
            }
            EndReached?.Invoke(this, new VlcMediaPlayerEndReachedEventArgs());
        }
    }
}
