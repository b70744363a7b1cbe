namespace DalviTra.Main.ViewModel
{
    /// <summary>
    /// 绘本各页面（动画、阅读、生字、题目、小剧场）viewmodel的基类：持有所属的绘本形状和当前章节
    /// </summary>
    public class BookBaseVM : BaseVM
    {
        public BookBaseVM(BookReadingShapeVM brShapeVM)
        {
            CurrentBookReading = brShapeVM;
        }

        /// <summary>
        /// 页面类型
        /// </summary>
        public BookPageType PageType { get; protected set; }

        /// <summary>
        /// 所属的绘本形状
        /// </summary>
        public BookReadingShapeVM CurrentBookReading { get; private set; }

        /// <summary>
        /// 绘本的学科
        /// </summary>
        public UserSubject Subject
        {
            get { return CurrentBookReading.BookReadingData.subject; }
        }

        private string chapterTitle;
        /// <summary>
        /// 当前章节的标题
        /// </summary>
        public string ChapterTitle
        {
            get { return chapterTitle; }
            set { Set(ref chapterTitle, value); }
        }

        private BookReadingChapterModel currentChapter;
        /// <summary>
        /// 当前章节，在目录中选择后跳到章节开始的页
        /// </summary>
        public BookReadingChapterModel CurrentChapter
        {
            get { return currentChapter; }
            set
            {
                Set(ref currentChapter, value);
                if (value != null)
                {
                    OnChapterChanged(value);
                }
            }
        }

        /// <summary>
        /// 绘本形状装载了数据
        /// </summary>
        public virtual void LoadData()
        {
            Set(ref currentChapter, null, nameof(CurrentChapter));
            ChapterTitle = null;
        }

        /// <summary>
        /// 绘本形状不再显示
        /// </summary>
        public virtual void OnUnloaded()
        {
        }

        /// <summary>
        /// 切换了章节
        /// </summary>
        protected virtual void OnChapterChanged(BookReadingChapterModel value)
        {
        }

        /// <summary>
        /// 切换了当前页的数据
        /// </summary>
        protected virtual void OnPageDataChanged(BookReadingReadPageModel value)
        {
        }
    }
}
