namespace DalviTra
{
    /// <summary>
    /// 图形的特效属性
    /// </summary>
    public class GraphicExtStyle : ExtensionStyle
    {
        private GraphicExtType _type;
        public GraphicExtType type
        {
            get { return _type; }
            set
            {
                _type = value;
                RaisePropertyChanged("type");
            }
        }
    }

    /// <summary>
    /// 题目箭头的特效属性
    /// </summary>
    public class QArrowModel : ExtensionStyle
    {
        /// <summary>
        /// 图片，课件里的文件
        /// </summary>
        public string img_url { get; set; }
    }

    /// <summary>
    /// 题目目标的特效属性
    /// </summary>
    public class QTargetModel : ExtensionStyle
    {
        /// <summary>
        /// 图片，课件里的文件
        /// </summary>
        public string img_url { get; set; }
    }
}
