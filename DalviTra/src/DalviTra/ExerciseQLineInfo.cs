/*
 * Pairs a drawn line with the two point items it joins.
 */
using System.Windows;
using System.Windows.Shapes;

namespace DalviTra
{
    public class ExerciseQLineInfo
    {
        public ExerciseQLineItemView start;

        public ExerciseQLineItemView end;
        public Line line;
    }
}
