/*
 * Describes a line from (X1, Y1) to (X2, Y2) with a colour string and a visibility flag; each
 * setter raises a change notification so bindings pick up new values.
 */
namespace DalviTra
{
    public class LineModel : BaseModel
    {
        private bool visibility;
        public bool Visibility
        {
            set { visibility = value; RaisePropertyChanged("Visibility"); }
            get { return visibility; }
        }

        /// <summary>
        /// Default stroke is a hex colour string; both constructors leave this value unless another
        /// colour is passed.
        /// </summary>
        private string stroke = "#ff24ff";
        public string Stroke
        {
            set { stroke = value; RaisePropertyChanged("Stroke"); }
            get { return stroke; }
        }

        private double x1;
        public double X1
        {
            set { x1 = value; RaisePropertyChanged("X1"); }
            get { return x1; }
        }
        private double x2;
        public double X2
        {
            set { x2 = value; RaisePropertyChanged("X2"); }
            get { return x2; }
        }

        private double y1;
        public double Y1
        {
            set { y1 = value; RaisePropertyChanged("Y1"); }
            get { return y1; }
        }
        private double y2;
        public double Y2
        {
            set { y2 = value; RaisePropertyChanged("Y2"); }
            get { return y2; }
        }
        public LineModel()
        {
            stroke = "#ff24ff";
        }

        /// <summary>
        /// Arguments come in the order x1, x2, y1, y2, not as point pairs; assigning through the
        /// properties raises a notification for each value.
        /// </summary>
        public LineModel(double x1, double x2, double y1, double y2, string colorStroke = "#ff24ff")
        {
            X1 = x1;
            X2 = x2;
            Y1 = y1;
            Y2 = y2;
            Stroke = colorStroke;
        }

    }
}
