using System.Windows.Media.Imaging;

namespace DalviTra
{
    public class ReadDataModel : BaseVM
    {
        /// <summary>
        /// 绘本唯一标识
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 绘本描述
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 页面字体大小
        /// </summary>
        public int WordSize { get; set; }
        /// <summary>
        /// 绘本主题
        /// </summary>
        public string Theme { get; set; }
        /// <summary>
        /// 绘本级别
        /// </summary>
        public string Level { get; set; }
        /// <summary>
        /// 绘本简介
        /// </summary>
        public string Introduction { get; set; }
        /// <summary>
        /// 封底图
        /// </summary>
        public BitmapImage ImageData { get; set; }
    }
}
