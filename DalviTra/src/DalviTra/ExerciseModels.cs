using PPTParse;
using System.Collections.Generic;

namespace DalviTra
{
    /// <summary>
    /// 作业习题原版的特效属性
    /// </summary>
    public class ExerciseExtStyle : ExtensionStyle
    {
        public ExerciseQuestionModel questionInfo { get; set; }

        private int times = 1;
        /// <summary>
        /// 音频播放次数
        /// </summary>
        public int Times
        {
            get { return times; }
            set
            {
                times = value;
                RaisePropertyChanged("Times");
            }
        }

        private SentenceSpace space = SentenceSpace.normalSpace;
        public SentenceSpace Space
        {
            get { return space; }
            set
            {
                space = value;
                RaisePropertyChanged("Space");
            }
        }
    }

    /// <summary>
    /// 作业习题原版：题干图、题目图和音频区域
    /// </summary>
    public class ExerciseQuestionModel
    {
        public string title_image_url { get; set; }

        public string title_image_local_path { get; set; }

        public string content_image_url { get; set; }

        public string content_image_local_path { get; set; }

        /// <summary>
        /// 题干图的像素宽高
        /// </summary>
        public float titleImageRectWidth { get; set; }

        public float titleImageRectHeight { get; set; }

        /// <summary>
        /// 题目图缩放到的宽高（宽为1900）
        /// </summary>
        public float contentImageRectWidth { get; set; }

        public float contentImageRectHeight { get; set; }

        public List<ExerciseClickAreaModel> area { get; set; }

        /// <summary>
        /// 题干图和题目图以题目图的宽度上下排列时的总高度
        /// </summary>
        [JsonIgnore]
        public float Height
        {
            get
            {
                float title = titleImageRectWidth > 0 ? titleImageRectHeight * contentImageRectWidth / titleImageRectWidth : 0;
                return title + contentImageRectHeight;
            }
        }
    }

    /// <summary>
    /// 作业习题原版的音频区域
    /// </summary>
    public class ExerciseClickAreaModel
    {
        /// <summary>
        /// 序号
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 音频，下载后为课件里的文件
        /// </summary>
        public string audio_url { get; set; }

        /// <summary>
        /// 作答区域的类型，在题目图中有宽高时显示
        /// </summary>
        public ExerciseAreaType type { get; set; }

        /// <summary>
        /// 在题目图中的位置（题目图宽为1900时的像素）
        /// </summary>
        public int left { get; set; }

        public int top { get; set; }

        public int right { get; set; }

        public int bottom { get; set; }

        /// <summary>
        /// 连线点，为0时取区域右边的中点
        /// </summary>
        public int point_x { get; set; }

        public int point_y { get; set; }

        /// <summary>
        /// 答案：填空的文字；连线时为相连区域的序号，逗号分隔
        /// </summary>
        public string answer { get; set; }
    }

    /// <summary>
    /// 作答区域的类型
    /// </summary>
    public enum ExerciseAreaType
    {
        /// <summary>
        /// 填空
        /// </summary>
        Input = 0,
        /// <summary>
        /// 选择
        /// </summary>
        Choose = 1,
        /// <summary>
        /// 连线
        /// </summary>
        Line = 2,
    }

    /// <summary>
    /// 习题Q化的特效属性
    /// </summary>
    public class ExerciseQExtStyle : ExtensionStyle
    {
        public ExerciseQModel questionInfo { get; set; }

        private int times = 1;
        /// <summary>
        /// 音频播放次数
        /// </summary>
        public int Times
        {
            get { return times; }
            set
            {
                times = value;
                RaisePropertyChanged("Times");
            }
        }

        private SentenceSpace space = SentenceSpace.normalSpace;
        public SentenceSpace Space
        {
            get { return space; }
            set
            {
                space = value;
                RaisePropertyChanged("Space");
            }
        }
    }

    /// <summary>
    /// 习题Q化：一道题在书页原图中的位置和它的小题
    /// </summary>
    public class ExerciseQModel
    {
        public string image_url { get; set; }

        public string image_local_path { get; set; }

        /// <summary>
        /// 音频讲解
        /// </summary>
        public string audio_url { get; set; }

        public string audio_local_path { get; set; }

        /// <summary>
        /// 每一页在原图中的位置，List&lt;QLocationModel&gt; 的 json
        /// </summary>
        public string absolute_location { get; set; }

        /// <summary>
        /// 由 absolute_location 算出的宽高
        /// </summary>
        public int width { get; set; }

        public int height { get; set; }

        public List<ExerciseSubQModel> sub_questions { get; set; }
    }

    /// <summary>
    /// 小题
    /// </summary>
    public class ExerciseSubQModel
    {
        /// <summary>
        /// 序号
        /// </summary>
        public string name { get; set; }

        public List<ExerciseQClickModel> question_areas { get; set; }
    }

    /// <summary>
    /// 小题的作答区域
    /// </summary>
    public class ExerciseQClickModel
    {
        /// <summary>
        /// 1: AI题，不显示
        /// </summary>
        public int if_ai { get; set; }

        /// <summary>
        /// 在原图中的位置，QLocationModel 的 json
        /// </summary>
        public string absolute_location { get; set; }

        /// <summary>
        /// 连线点，QLocationModel 的 json
        /// </summary>
        public string connection_point_location { get; set; }

        /// <summary>
        /// 在题目图中的位置
        /// </summary>
        public int left { get; set; }

        public int top { get; set; }

        public int right { get; set; }

        public int bottom { get; set; }

        /// <summary>
        /// 连线点
        /// </summary>
        public int point_x { get; set; }

        public int point_y { get; set; }

        /// <summary>
        /// 作答区域的类型
        /// </summary>
        public ExerciseAreaType type { get; set; }

        /// <summary>
        /// 答案：填空的文字；连线时为相连区域在本题中的序号（从0起，按小题顺序），逗号分隔
        /// </summary>
        public string answer { get; set; }
    }

    /// <summary>
    /// 书页上的一个矩形
    /// </summary>
    public class QLocationModel
    {
        public int page_id { get; set; }

        public int x1 { get; set; }

        public int y1 { get; set; }

        public int x2 { get; set; }

        public int y2 { get; set; }
    }
}
