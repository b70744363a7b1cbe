using System.Collections.Generic;

namespace DalviTra
{
    /// <summary>
    /// 课内单词
    /// </summary>
    public class WordModel
    {
        public string english_text { get; set; }

        /// <summary>
        /// 音标
        /// </summary>
        public string phonetic { get; set; }

        /// <summary>
        /// 中文释义
        /// </summary>
        public string chinese_text { get; set; }

        /// <summary>
        /// 例句
        /// </summary>
        public string sentence_text { get; set; }

        /// <summary>
        /// 单词发音，下载后为课件里的文件
        /// </summary>
        public string audio_url { get; set; }

        public string image_url { get; set; }

        public string image_local_path { get; set; }

        /// <summary>
        /// 例句音频，下载后第一条为课件里的文件
        /// </summary>
        public List<string> sentence_audio_url { get; set; }
    }
}
