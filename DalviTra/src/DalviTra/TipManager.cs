namespace DalviTra
{
    /// <summary>
    /// 主窗口中间短暂显示的提示
    /// </summary>
    public static class TipManager
    {
        private const string TimerSign = "TipManager";

        public static void Tips(string text)
        {
            MainWindowVM.Instance.TipText = text;
            TimerHelper.Deley(2000, Hide, TimerSign);
        }

        public static void Hide()
        {
            TimerHelper.CancelDelay(TimerSign);
            MainWindowVM.Instance.TipText = null;
        }
    }
}
