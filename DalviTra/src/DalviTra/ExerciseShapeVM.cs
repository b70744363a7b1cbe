using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;

namespace DalviTra
{
    /// <summary>
    /// 作业习题原版：题干图和题目图上下排列，题目图上有音频、填空、选择和连线区域
    /// </summary>
    public class ExerciseShapeVM : ExerciseAreaShapeVM
    {
        public ExerciseExtStyle ExtStyle
        {
            get { return Shape?.extensionStyle as ExerciseExtStyle; }
        }

        /// <summary>
        /// 题干图以题目图的宽度显示时的高度
        /// </summary>
        public double TitleHeight
        {
            get
            {
                var info = ExtStyle?.questionInfo;
                return info == null ? 0 : info.Height - info.contentImageRectHeight;
            }
        }

        /// <summary>
        /// 有音频的区域
        /// </summary>
        public List<ExerciseClickAreaModel> AudioAreas { get; private set; } = new List<ExerciseClickAreaModel>();

        private string currentAudioName = "";
        private RelayCommand<ExerciseClickAreaModel> playAreaAudio;
        /// <summary>
        /// 播放区域的音频
        /// </summary>
        public RelayCommand<ExerciseClickAreaModel> PlayAreaAudio
        {
            get
            {
                return playAreaAudio ?? (playAreaAudio = new RelayCommand<ExerciseClickAreaModel>(area =>
                {
                    currentAudioName = area.audio_url;
                    AudioPlayer.Play(area.audio_url, ExtStyle.Times, (int)ExtStyle.Space);
                }));
            }
        }

        public override void OnDataLoaded()
        {
            base.OnDataLoaded();
            var audioAreas = new List<ExerciseClickAreaModel>();
            double titleHeight = TitleHeight;
            if (ExtStyle?.questionInfo?.area != null)
            {
                foreach (var area in ExtStyle.questionInfo.area)
                {
                    if (!string.IsNullOrEmpty(area.audio_url))
                    {
                        audioAreas.Add(area);
                    }
                    if (area.right > area.left && area.bottom > area.top)
                    {
                        bool noPoint = area.point_x == 0 && area.point_y == 0;
                        var item = ExerciseAreaItem.Create(area.name, area.left, area.top + titleHeight, area.right, area.bottom + titleHeight,
                            area.point_x, noPoint ? 0 : area.point_y + titleHeight, area.answer);
                        AddArea(area.type, item);
                    }
                }
            }
            AudioAreas = audioAreas;
            RaisePropertyChanged("ExtStyle");
            RaisePropertyChanged("TitleHeight");
            RaisePropertyChanged("AudioAreas");
            RaiseAreas();
        }

        public override void OnUnUsed()
        {
            base.OnUnUsed();
            AudioPlayer.Stop(currentAudioName);
        }
    }
}
