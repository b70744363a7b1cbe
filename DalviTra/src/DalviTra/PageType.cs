namespace DalviTra
{
    /// <summary>
    /// 主窗口显示的页面
    /// </summary>
    public enum PageType
    {
        LoginPage = 0,
        HomePage = 1,
        PreparePage = 2,
        PlayPage = 3,
    }

    /// <summary>
    /// 页面切换消息的数据
    /// </summary>
    public class PageChangeMessage
    {
        public PageType OldPage;
        public PageType NewPage;
    }
}
