namespace DalviTra
{
    public class VideoExtStyle : ExtensionStyle
    {

        private float volume = 0.5f;
        private bool autoPlay;
        private long duration;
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
