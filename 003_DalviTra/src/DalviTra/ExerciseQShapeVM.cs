using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;

namespace DalviTra
{
    /// <summary>
    /// 习题Q化：一道题的图片，图上各小题的填空、选择和连线区域，和音频讲解
    /// </summary>
    public class ExerciseQShapeVM : ShapeBaseVM
    {
        public ExerciseQExtStyle ExtStyle
        {
            get { return Shape?.extensionStyle as ExerciseQExtStyle; }
        }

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

        private RelayCommand playAudio;
        /// <summary>
        /// 播放音频讲解
        /// </summary>
        public RelayCommand PlayAudio
        {
            get
            {
                return playAudio ?? (playAudio = new RelayCommand(() =>
                {
                    AudioPlayer.Play(ExtStyle.questionInfo.audio_local_path, ExtStyle.Times, (int)ExtStyle.Space);
                }));
            }
        }

        public override void OnDataLoaded()
        {
            base.OnDataLoaded();
            IfShowAnswer = false;
            var inputs = new List<ExerciseAreaItem>();
            var chooses = new List<ExerciseAreaItem>();
            var lines = new List<ExerciseAreaItem>();
            int index = 0;
            if (ExtStyle?.questionInfo?.sub_questions != null)
            {
                foreach (var sub in ExtStyle.questionInfo.sub_questions)
                {
                    if (sub.question_areas == null)
                    {
                        continue;
                    }
                    foreach (var area in sub.question_areas)
                    {
                        var item = ExerciseAreaItem.Create(index++, area.left, area.top, area.right, area.bottom, area.point_x, area.point_y, area.answer);
                        (area.type == ExerciseAreaType.Line ? lines : area.type == ExerciseAreaType.Choose ? chooses : inputs).Add(item);
                    }
                }
            }
            InputItems = inputs;
            ChooseItems = chooses;
            LineItems = lines;
            RaisePropertyChanged("ExtStyle");
            RaisePropertyChanged("InputItems");
            RaisePropertyChanged("ChooseItems");
            RaisePropertyChanged("LineItems");
        }

        public override void OnUnUsed()
        {
            base.OnUnUsed();
            if (ExtStyle?.questionInfo?.audio_local_path != null)
            {
                AudioPlayer.Stop(ExtStyle.questionInfo.audio_local_path);
            }
        }
    }
}
