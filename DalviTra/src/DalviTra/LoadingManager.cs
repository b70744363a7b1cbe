namespace DalviTra
{
    /// <summary>
    /// 主窗口的加载框
    /// </summary>
    public static class LoadingManager
    {
        private const string TimerSign = "LoadingManager";

        /// <summary>
        /// 当前加载框的标签，Hide(tag) 只关闭同一标签的加载框
        /// </summary>
        private static string currentTag;

        /// <summary>
        /// 显示加载框
        /// </summary>
        /// <param name="text">文字</param>
        /// <param name="ifCanCancel">是否可以手动关闭</param>
        /// <param name="timeout">超过这么多秒自动关闭，0不关闭</param>
        /// <param name="tag">标签</param>
        public static void Show(string text, bool ifCanCancel = true, int timeout = 0, string tag = null)
        {
            currentTag = tag;
            MainWindowVM.Instance.IfCanCancelLoading = ifCanCancel;
            MainWindowVM.Instance.LoadingText = text;
            if (timeout > 0)
            {
                TimerHelper.Deley(timeout * 1000, Hide, TimerSign);
            }
            else
            {
                TimerHelper.CancelDelay(TimerSign);
            }
        }

        /// <summary>
        /// 修改加载框的文字
        /// </summary>
        public static void Change(string text)
        {
            if (MainWindowVM.Instance.LoadingText != null)
            {
                MainWindowVM.Instance.LoadingText = text;
            }
        }

        public static void Hide()
        {
            TimerHelper.CancelDelay(TimerSign);
            currentTag = null;
            MainWindowVM.Instance.LoadingText = null;
        }

        /// <summary>
        /// 只关闭标签相同的加载框
        /// </summary>
        public static void Hide(string tag)
        {
            if (currentTag == tag)
            {
                Hide();
            }
        }

        /// <summary>
        /// 关闭加载框并提示结果
        /// </summary>
        public static void HideDelay(string text)
        {
            Hide();
            TipManager.Tips(text);
        }
    }
}
