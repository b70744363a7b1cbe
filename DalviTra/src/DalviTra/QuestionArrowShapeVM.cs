/*
 * Declares a shape view model adding nothing to ShapeBaseVM.
 */
using GalaSoft.MvvmLight.Command;
using System.Windows;
using fastJSON;


namespace DalviTra
{
    public class QuestionArrowShapeVM : ShapeBaseVM
    {

        public QuestionArrowShapeVM()
        {

        }

    }
}
