using PPTParse;
using System.Collections.Generic;

namespace DalviTra
{
    /// <summary>
    /// 绘本封面
    /// </summary>
    public class BookReadingCoverModel
    {
        public string image_url { get; set; }

        /// <summary>
        /// 封面朗读
        /// </summary>
        public string audio_url { get; set; }

        /// <summary>
        /// 等级
        /// </summary>
        public string level { get; set; }

        /// <summary>
        /// 主题
        /// </summary>
        public string theme { get; set; }

        /// <summary>
        /// 生字数
        /// </summary>
        public int words_num { get; set; }
    }

    /// <summary>
    /// 文字章节
    /// </summary>
    public class BookReadingChapterModel
    {
        public int chapter_num { get; set; }

        public string chapter_name { get; set; }

        /// <summary>
        /// 章节开始的阅读页
        /// </summary>
        public int page_number { get; set; }
    }

    /// <summary>
    /// 阅读页
    /// </summary>
    public class BookReadingReadPageModel
    {
        public int page_number { get; set; }

        /// <summary>
        /// 本页的图片
        /// </summary>
        public List<BookReadingReadPageImageModel> image_resource { get; set; }

        /// <summary>
        /// 本页的朗读音频，依次播放
        /// </summary>
        public List<BookReadingReadPageAudioModel> audio_list { get; set; }

        /// <summary>
        /// 本页的句子
        /// </summary>
        public List<BookReadingReadPageSectionModel> sections { get; set; }

        /// <summary>
        /// 第一张图片
        /// </summary>
        public string image_url { get; set; }

        /// <summary>
        /// 第一段音频
        /// </summary>
        public string audio_url { get; set; }
    }

    /// <summary>
    /// 阅读页的图片
    /// </summary>
    public class BookReadingReadPageImageModel
    {
        public string image_url { get; set; }
    }

    /// <summary>
    /// 阅读页的朗读音频
    /// </summary>
    public class BookReadingReadPageAudioModel
    {
        public string audio_url { get; set; }

        /// <summary>
        /// 音频朗读的页
        /// </summary>
        public int page_number { get; set; }
    }

    /// <summary>
    /// 阅读页的一句话
    /// </summary>
    public class BookReadingReadPageSectionModel
    {
        public List<BookReadingReadPageWordModel> words { get; set; }

        /// <summary>
        /// 翻译
        /// </summary>
        public string translation { get; set; }

        /// <summary>
        /// 英式、美式发音的音频
        /// </summary>
        public string uk_audio_url { get; set; }

        public string us_audio_url { get; set; }
    }

    /// <summary>
    /// 句子中的一个词，朗读到时高亮
    /// </summary>
    public class BookReadingReadPageWordModel : BaseModel
    {
        /// <summary>
        /// 词的文字
        /// </summary>
        public string word { get; set; }

        /// <summary>
        /// 所在的页
        /// </summary>
        public int page_number { get; set; }

        /// <summary>
        /// 在朗读音频中的开始和结束时间，毫秒
        /// </summary>
        public long cue_start_ms { get; set; }

        public long cue_end_ms { get; set; }

        private bool isReaded;
        /// <summary>
        /// 正在朗读
        /// </summary>
        [JsonIgnore]
        public bool IsReaded
        {
            get { return isReaded; }
            set
            {
                isReaded = value;
                RaisePropertyChanged("IsReaded");
            }
        }

        private bool isTranslationEnabled;
        /// <summary>
        /// 显示翻译
        /// </summary>
        [JsonIgnore]
        public bool IsTranslationEnabled
        {
            get { return isTranslationEnabled; }
            set
            {
                isTranslationEnabled = value;
                RaisePropertyChanged("IsTranslationEnabled");
            }
        }
    }

    /// <summary>
    /// 小剧场
    /// </summary>
    public class BookReadingPlayletModel
    {
    }

    /// <summary>
    /// 生字
    /// </summary>
    public class BookReadingWordModel
    {
    }

    /// <summary>
    /// 题目，暂时不实现
    /// </summary>
    public class BookReadingQuizModel
    {
    }

    /// <summary>
    /// 主题下的绘本 (ThemeItemModel.book)
    /// </summary>
    public class LevelItemModel
    {
    }
}
