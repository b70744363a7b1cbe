/*
 * View model for text shapes. It exposes the shape's voice evaluation flag, which reads false on
 * the play page or without a shape. After data loads it refreshes that flag and raises LineHeight
 * on the text range with IfCanWrite set to true for the duration of the notification, then sets it
 * back to false.
 */
namespace DalviTra
{
    public class TextShapeVM : ShapeBaseVM
    {
        public bool IfShowVoiceEvaluation
        {
            get
            {
                if (MainWindowVM.Instance.CurrentPage == PageType.PlayPage)
                {
                    return false;
                }
                if (Shape == null)
                {
                    return false;
                }
                return Shape.TextRange.IfVoiceEvaluation;
            }
            set
            {
                if (Shape != null)
                {
                    Shape.TextRange.IfVoiceEvaluation = value;
                }

                RaisePropertyChanged("IfShowVoiceEvaluation");
            }
        }
        public override void OnDataLoaded()
        {
            base.OnDataLoaded();
            RaisePropertyChanged("IfShowVoiceEvaluation");
            if (Shape != null)
            {
                Shape.TextRange.IfCanWrite = true;
                Shape.TextRange.RaisePropertyChanged("LineHeight");
                Shape.TextRange.IfCanWrite = false;
            }
        }
    }
}
