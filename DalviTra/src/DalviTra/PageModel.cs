using PPTParse;
using System.Collections.ObjectModel;

namespace DalviTra
{
    /// <summary>
    /// 点读页：一张书页图片和它的点读区域
    /// </summary>
    public class PageModel
    {
        public string image_url { get; set; }

        /// <summary>
        /// 下载到课件里的图片
        /// </summary>
        public string image_local_path { get; set; }

        /// <summary>
        /// 图片宽高
        /// </summary>
        public int width { get; set; }

        public int height { get; set; }

        /// <summary>
        /// 点读区域
        /// </summary>
        public ObservableCollection<PageClickModel> click_data { get; set; }
    }

    /// <summary>
    /// 点读区域
    /// </summary>
    public class PageClickModel : BaseModel
    {
        private int _sort;
        /// <summary>
        /// 点读顺序，相同序号的区域一起点读
        /// </summary>
        public int sort
        {
            get { return _sort; }
            set
            {
                _sort = value;
                RaisePropertyChanged("sort");
            }
        }

        /// <summary>
        /// 点读区域在书页图片中的位置和宽高（像素）
        /// </summary>
        public int x { get; set; }

        public int y { get; set; }

        public int width { get; set; }

        public int height { get; set; }

        public string audio_url { get; set; }

        /// <summary>
        /// 下载到课件里的音频
        /// </summary>
        public string audio_local_path { get; set; }

        /// <summary>
        /// 翻译
        /// </summary>
        public string chinese_text { get; set; }

        /// <summary>
        /// 全部点读时跳过
        /// </summary>
        public bool ifJump { get; set; }

        private bool isChecked;
        /// <summary>
        /// 正在点读
        /// </summary>
        [JsonIgnore]
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }
    }
}
