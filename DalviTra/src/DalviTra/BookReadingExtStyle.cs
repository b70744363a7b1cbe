using System.Collections.Generic;

namespace DalviTra
{
    public class BookReadingExtStyle : ExtensionStyle
    {
        /// <summary>
        /// 绘本id
        /// </summary>
        public string book_id { get; set; }
        /// <summary>
        /// 封底信息
        /// </summary>
        public string background_url { get; set; }

        /// <summary>
        /// 绘本封面
        /// </summary>
        public BookReadingCoverModel cover { get; set; }

        /// <summary>
        /// 文字章节
        /// </summary>
        public List<BookReadingChapterModel> chapters { get; set; }
        /// <summary>
        /// 绘本的阅读页
        /// </summary>
        public List<BookReadingReadPageModel> pages { get; set; }
        /// <summary>
        /// 小剧场
        /// </summary>
        public List<BookReadingPlayletModel> playlets { get; set; }
        /// <summary>
        /// 生字
        /// </summary>
        public List<BookReadingWordModel> words { get; set; }

        #region 指针字段
        /// <summary>
        /// 学科
        /// </summary>
        public UserSubject subject { get; set; }

        /// <summary>
        /// 绘本包路径
        /// </summary>
        public string directory { get; set; }

        #endregion

        /// <summary>
        /// 题目,暂时不实现
        /// </summary>
        [System.Obsolete("题目功能未定方案,请在UI隐藏",false)]
        public List<BookReadingQuizModel> quiz { get; set; }


    }
}
