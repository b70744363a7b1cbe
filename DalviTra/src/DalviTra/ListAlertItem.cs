namespace DalviTra
{
    /// <summary>
    /// 右键菜单（RightMenuManager）的一项：文字、图标、快捷键提示，以及下方是否有分隔线
    /// </summary>
    public class ListAlertItem
    {
        /// <summary>
        /// 文字
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 图标（pack路径），为空不显示
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// 快捷键提示
        /// </summary>
        public string HotKey { get; set; }

        /// <summary>
        /// 下方是否有分隔线
        /// </summary>
        public bool IsSeperate { get; set; }

        /// <summary>
        /// 普通菜单项
        /// </summary>
        public static ListAlertItem Common(string name)
        {
            return new ListAlertItem() { Name = name };
        }

        public ListAlertItem SetHotKey(string hotKey)
        {
            HotKey = hotKey;
            return this;
        }

        public ListAlertItem SetSeperate(bool isSeperate)
        {
            IsSeperate = isSeperate;
            return this;
        }

        public ListAlertItem ChangeIcon(string icon)
        {
            Icon = icon;
            return this;
        }

        #region 常用菜单项（每次取到的都是新的一项）
        public static ListAlertItem Copy { get { return Common("复制"); } }
        public static ListAlertItem Cut { get { return Common("剪切"); } }
        public static ListAlertItem Delete { get { return Common("删除"); } }
        public static ListAlertItem Paste { get { return Common("粘贴"); } }
        public static ListAlertItem PrepareCreate { get { return Common("新建课件"); } }
        public static ListAlertItem PrepareImport { get { return Common("导入课件"); } }
        public static ListAlertItem PrepareExport { get { return Common("导出课件"); } }
        public static ListAlertItem PrepareClose { get { return Common("关闭课件"); } }
        #endregion
    }
}
