using System.Collections.Generic;

namespace DalviTra
{
    /// <summary>
    /// 两种习题形状共有的作答区域（填空、选择、连线）和显示答案的状态
    /// </summary>
    public class ExerciseAreaShapeVM : ShapeBaseVM
    {
        /// <summary>
        /// 填空、选择、连线区域
        /// </summary>
        public List<ExerciseAreaItem> InputItems { get; private set; } = new List<ExerciseAreaItem>();
        public List<ExerciseAreaItem> ChooseItems { get; private set; } = new List<ExerciseAreaItem>();
        public List<ExerciseAreaItem> LineItems { get; private set; } = new List<ExerciseAreaItem>();

        private bool ifShowAnswer;
        /// <summary>
        /// 是否显示答案（显示时不能作答）
        /// </summary>
        public bool IfShowAnswer
        {
            get { return ifShowAnswer; }
            set
            {
                ifShowAnswer = value;
                RaisePropertyChanged("IfShowAnswer");
                RaisePropertyChanged("IfAnswering");
            }
        }

        public bool IfAnswering
        {
            get { return !ifShowAnswer; }
        }

        /// <summary>
        /// 新装载的习题从作答开始，区域由子类 AddArea 后 RaiseAreas
        /// </summary>
        public override void OnDataLoaded()
        {
            base.OnDataLoaded();
            IfShowAnswer = false;
            InputItems = new List<ExerciseAreaItem>();
            ChooseItems = new List<ExerciseAreaItem>();
            LineItems = new List<ExerciseAreaItem>();
        }

        protected void AddArea(ExerciseAreaType type, ExerciseAreaItem item)
        {
            (type == ExerciseAreaType.Line ? LineItems : type == ExerciseAreaType.Choose ? ChooseItems : InputItems).Add(item);
        }

        protected void RaiseAreas()
        {
            RaisePropertyChanged("InputItems");
            RaisePropertyChanged("ChooseItems");
            RaisePropertyChanged("LineItems");
        }
    }
}
