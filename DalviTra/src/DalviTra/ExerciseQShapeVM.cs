using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;

namespace DalviTra
{
    /// <summary>
    /// 习题Q化：一道题的图片，图上各小题的填空、选择和连线区域，和音频讲解
    /// </summary>
    public class ExerciseQShapeVM : ExerciseAreaShapeVM
    {
        public ExerciseQExtStyle ExtStyle
        {
            get { return Shape?.extensionStyle as ExerciseQExtStyle; }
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
                        AddArea(area.type, item);
                    }
                }
            }
            RaisePropertyChanged("ExtStyle");
            RaiseAreas();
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
