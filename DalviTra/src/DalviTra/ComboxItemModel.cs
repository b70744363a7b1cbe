/*
 * Plain id and name pairs for drop-down items, plus a right-click menu item that adds an icon and
 * a hot-key string to them; none of the setters raise change notifications.
 */
namespace DalviTra
{
    /// <summary>
    /// 下拉菜单数据
    /// </summary>
    public class ComboxItemModel : BaseModel
    {
        private string id;
        private string name;

        public string Id
        {
            set { id = value; }
            get { return id; }
        }

        public string Name
        {
            set { name = value; }
            get { return name; }
        }
    }
    /// <summary>
    /// 右键菜单数据
    /// </summary>
    public class RightMenuItemModel : ComboxItemModel
    {
        /// <summary>
        /// Icon and hotkey are kept as plain strings; nothing here reads or interprets them.
        /// </summary>
        private string icon;
        private string hotkey;

        public string Icon
        {
            set { icon = value; }
            get { return icon; }
        }

        public string Hotkey
        {
            set { hotkey = value; }
            get { return hotkey; }
        }
    }
}
