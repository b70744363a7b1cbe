/*
 * Holds an audio element's playback settings. Each setter stores the value and raises a change
 * notification named after the property, even when the value is unchanged. The defaults are half
 * volume, one repeat, no autoplay and zero duration.
 */
namespace DalviTra
{
    public class AudioExtStyle : ExtensionStyle
    {
        bool isStretch = false;
        public bool IsStretch
        {
            get { return isStretch; }
            set { isStretch = value; this.RaisePropertyChanged("IsStretch"); }
        }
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
        int repeatCount = 1;
        public int RepeatCount
        {
            get { return repeatCount; }
            set { repeatCount = value; this.RaisePropertyChanged("RepeatCount"); }
        }
        long duration = 0;
        public long Duration
        {
            get { return duration; }
            set { duration = value; this.RaisePropertyChanged("Duration"); }
        }
    }
}
