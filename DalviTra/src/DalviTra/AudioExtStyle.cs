/*
 * Holds an audio element's playback settings. Each setter stores the value and raises a change
 * notification named after the property, even when the value is unchanged. The defaults are half
 * volume, one repeat, no autoplay and zero duration.
 */
namespace DalviTra
{
    /// <summary>
    /// 音频的特效属性
    /// </summary>
    public class AudioExtStyle : ExtensionStyle
    {
        private bool isStretch;
        public bool IsStretch
        {
            set
            {
                isStretch = value;
                RaisePropertyChanged("IsStretch");
            }
            get
            {
                return isStretch;
            }
        }

        private float volume = 0.5f;
        public float Volume
        {
            set
            {
                volume = value;
                RaisePropertyChanged("Volume");
            }
            get { return volume; }
        }

        private bool autoPlay;

        /// <summary>
        /// 自动播放
        /// </summary>
        public bool AutoPlay
        {
            set
            {
                autoPlay = value;
                RaisePropertyChanged("AutoPlay");
            }
            get { return autoPlay; }
        }

        private int repeatCount = 1;

        /// <summary>
        /// 重复播放次数
        /// </summary>
        public int RepeatCount
        {
            set { repeatCount = value; RaisePropertyChanged("RepeatCount"); }
            get { return repeatCount; }
        }

        private long duration;

        /// <summary>
        /// 时长
        /// </summary>
        public long Duration
        {
            set { duration = value; RaisePropertyChanged("Duration"); }
            get { return duration; }
        }
    }
}
