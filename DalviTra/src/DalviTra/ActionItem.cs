namespace DalviTra
{
    /// <summary>
    /// 一步可撤销的操作
    /// </summary>
    public class ActionItem
    {
        public ActionType type;

        /// <summary>
        /// 操作对象
        /// </summary>
        public object target;

        public object oldValue;

        public object newValue;

        /// <summary>
        /// 操作所在页面的索引
        /// </summary>
        public int slideIndex;

        /// <summary>
        /// 相同标签的连续操作合并为一步
        /// </summary>
        public string combinetag;
    }
}
