/*
 * Extension style for a reading shape: page data, a repeat count and sentence spacing, with change
 * notification on the last two.
 */
namespace DalviTra
{
    public class ReadingExtStyle : ExtensionStyle
    {
        public PageModel pageInfo { get; set; }

        /// <summary>
        /// Defaults to 1; the setter accepts any value without bounds.
        /// </summary>
        private int times = 1;
        public int Times
        {
            get
            {
                return times;
            }
            set
            {
                times = value;
                RaisePropertyChanged("Times");
            }
        }
        private SentenceSpace space = SentenceSpace.normalSpace;
        public SentenceSpace Space
        {
            get
            {
                return space;
            }
            set
            {
                space = value;
                RaisePropertyChanged("Space");
            }
        }
    }
}
