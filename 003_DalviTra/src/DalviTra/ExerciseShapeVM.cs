using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;

namespace DalviTra
{
    /// <summary>
    /// 作业习题原版：题干图和题目图上下排列，题目图上有音频、填空、选择和连线区域
    /// </summary>
    public class ExerciseShapeVM : ShapeBaseVM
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
            IfShowAnswer = false;
            var audioAreas = new List<ExerciseClickAreaModel>();
            var inputs = new List<ExerciseAreaItem>();
            var chooses = new List<ExerciseAreaItem>();
            var lines = new List<ExerciseAreaItem>();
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
                        (area.type == ExerciseAreaType.Line ? lines : area.type == ExerciseAreaType.Choose ? chooses : inputs).Add(item);
                    }
                }
            }
            AudioAreas = audioAreas;
            InputItems = inputs;
            ChooseItems = chooses;
            LineItems = lines;
            RaisePropertyChanged("ExtStyle");
            RaisePropertyChanged("TitleHeight");
            RaisePropertyChanged("AudioAreas");
            RaisePropertyChanged("InputItems");
            RaisePropertyChanged("ChooseItems");
            RaisePropertyChanged("LineItems");
        }

        public override void OnUnUsed()
        {
            base.OnUnUsed();
            AudioPlayer.Stop(currentAudioName);
        }
    }
}
