/*
 * Holds a video element's playback settings, with the same notifying setters and defaults as the
 * audio style.
 */
namespace DalviTra
{
    public class VideoExtStyle : ExtensionStyle
    {

        private float volume = 0.5f;
        private bool autoPlay;
        private long duration;
        /// <summary>
        /// Snapshot starts as an empty string rather than null, so bindings reading it see no null
        /// until a caller assigns one.
        /// </summary>
        private string snapshot = "";

        public float Volume
        {
            get { return volume; }
            set
            {
                volume = value;
                RaisePropertyChanged("Volume");
            }
        }

        public bool AutoPlay
        {
            get { return autoPlay; }
            set
            {
                autoPlay = value;
                RaisePropertyChanged("AutoPlay");
            }
        }

        public long Duration
        {
            get { return duration; }
            set
            {
                duration = value;
                RaisePropertyChanged("Duration");
            }
        }

        public string Snapshot
        {
            get { return snapshot; }
            set
            {
                snapshot = value;
                RaisePropertyChanged("Snapshot");
            }
        }
    }
}
