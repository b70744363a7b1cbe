using System.Windows.Media.Imaging;

namespace DalviTra
{
    public class WordsItemModel : BaseVM
    {
        /// <summary>
        /// 生字唯一标识
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 单词
        /// </summary>
        public string Word { get; set; }
        /// <summary>
        /// 释义-音标
        /// </summary>
        public string Mark { get; set; }
        /// <summary>
        /// 图片
        /// </summary>
        public BitmapImage ImageData { get; set; }
        /// <summary>
        /// 发音-音频资源
        /// </summary>
        public string AudioResource { get; set; }
    }
}
