/*
 * Links one drawn line with the two point items it joins.
 */
using System.Windows.Shapes;

namespace DalviTra
{
    public class ExerciseLineInfo
    {
        public ExerciseLineItemView start;

        public ExerciseLineItemView end;
        public Line line;
    }
}
