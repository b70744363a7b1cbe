/*
 * Holds a video element's playback settings, with the same notifying setters and defaults as the
 * audio style.
 */
namespace DalviTra
{
    public class VideoExtStyle : ExtensionStyle
    {
        float volume = 0.5f;
        public float Volume
        {
            get { return volume; }
            set { volume = value; this.RaisePropertyChanged("Volume"); }
        }
        bool autoPlay = false;
        public bool AutoPlay
        {
            get { return autoPlay; }
            set { autoPlay = value; this.RaisePropertyChanged("AutoPlay"); }
        }
        long duration = 0;
        public long Duration
        {
            get { return duration; }
            set { duration = value; this.RaisePropertyChanged("Duration"); }
        }

        /// <summary>
        /// Snapshot starts as an empty string rather than null, so bindings reading it see no null
        /// until a caller assigns one.
        /// </summary>
        string snapshot = "";
        public string Snapshot
        {
            get { return snapshot; }
            set { snapshot = value; this.RaisePropertyChanged("Snapshot"); }
        }
    }
}
