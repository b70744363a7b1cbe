using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Windows.Threading;

namespace DalviTra.Main.Application.Play.View.TimerTools
{
    /// <summary>
    /// 上课工具：倒计时和秒表。展开时可设置倒计时的分秒、开始/暂停、重置，可收起为小窗；倒计时结束时全屏提示
    /// </summary>
    public class TimerToolsVM : ViewModelBase
    {
        public static TimerToolsVM Instance = new TimerToolsVM();

        private readonly DispatcherTimer timer = new DispatcherTimer();
        //剩余时间（倒计时）或已用时间（秒表）
        private TimeSpan time = TimeSpan.Zero;

        public TimerToolsVM()
        {
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += (a, b) =>
            {
                if (IsCountdown)
                {
                    time -= timer.Interval;
                    if (time <= TimeSpan.Zero)
                    {
                        time = TimeSpan.Zero;
                        IsRunning = false;
                        //时间到，全屏提示3秒后回到设置
                        IsFull = true;
                        TimerHelper.Deley(3000, () =>
                        {
                            IsFull = false;
                            IsSetting = true;
                        });
                    }
                }
                else
                {
                    time += timer.Interval;
                }
                RaisePropertyChanged("TimeText");
            };
        }

        private bool isShow;
        /// <summary>
        /// 是否打开了工具
        /// </summary>
        public bool IsShow
        {
            get { return isShow; }
            set { Set(ref isShow, value); RaiseModes(); }
        }

        private bool isCountdown;
        /// <summary>
        /// 为真时是倒计时，否则是秒表
        /// </summary>
        public bool IsCountdown
        {
            get { return isCountdown; }
            set { Set(ref isCountdown, value); RaiseModes(); }
        }

        private bool isMini;
        /// <summary>
        /// 是否收起为小窗
        /// </summary>
        public bool IsMini
        {
            get { return isMini; }
            set { Set(ref isMini, value); RaiseModes(); }
        }

        private bool isFull;
        /// <summary>
        /// 倒计时结束的全屏提示
        /// </summary>
        public bool IsFull
        {
            get { return isFull; }
            set { Set(ref isFull, value); RaiseModes(); }
        }

        private bool isSetting;
        /// <summary>
        /// 是否在设置倒计时的时间
        /// </summary>
        public bool IsSetting
        {
            get { return isSetting; }
            set { Set(ref isSetting, value); RaiseModes(); }
        }

        private bool isRunning;
        /// <summary>
        /// 是否在计时
        /// </summary>
        public bool IsRunning
        {
            get { return isRunning; }
            set
            {
                Set(ref isRunning, value);
                if (value) { timer.Start(); } else { timer.Stop(); }
            }
        }

        public bool UnfoldVisible { get { return IsShow && !IsMini && !IsFull; } }
        public bool MiniVisible { get { return IsShow && IsMini && !IsFull; } }
        public bool CountdownMiniVisible { get { return MiniVisible && IsCountdown; } }
        public bool StopwatchMiniVisible { get { return MiniVisible && !IsCountdown; } }
        public bool SettingVisible { get { return IsCountdown && IsSetting; } }
        public bool ShowVisible { get { return !SettingVisible; } }

        private void RaiseModes()
        {
            foreach (var name in new[] { "UnfoldVisible", "MiniVisible", "CountdownMiniVisible", "StopwatchMiniVisible", "SettingVisible", "ShowVisible" })
            {
                RaisePropertyChanged(name);
            }
        }

        /// <summary>
        /// 倒计时的分、秒（各两位，每位一个输入框）
        /// </summary>
        public string MinuteHigh { get; set; } = "0";
        public string MinuteLow { get; set; } = "5";
        public string SecondHigh { get; set; } = "0";
        public string SecondLow { get; set; } = "0";

        /// <summary>
        /// 显示的时间 mm:ss
        /// </summary>
        public string TimeText
        {
            get { return string.Format("{0:00}:{1:00}", (int)time.TotalMinutes, time.Seconds); }
        }

        private void Open(bool countdown)
        {
            IsRunning = false;
            time = TimeSpan.Zero;
            IsCountdown = countdown;
            IsSetting = countdown;
            IsMini = false;
            IsFull = false;
            IsShow = true;
            RaisePropertyChanged("TimeText");
        }

        private RelayCommand showCountdown;
        /// <summary>
        /// 打开倒计时
        /// </summary>
        public RelayCommand ShowCountdown
        {
            get { return showCountdown ?? (showCountdown = new RelayCommand(() => Open(true))); }
        }

        private RelayCommand showStopwatch;
        /// <summary>
        /// 打开秒表
        /// </summary>
        public RelayCommand ShowStopwatch
        {
            get { return showStopwatch ?? (showStopwatch = new RelayCommand(() => Open(false))); }
        }

        private RelayCommand startOrPause;
        /// <summary>
        /// 开始/暂停；设置倒计时时按输入的分秒开始
        /// </summary>
        public RelayCommand StartOrPause
        {
            get
            {
                return startOrPause ?? (startOrPause = new RelayCommand(() =>
                {
                    if (SettingVisible)
                    {
                        int minutes = Digit(MinuteHigh) * 10 + Digit(MinuteLow);
                        int seconds = Digit(SecondHigh) * 10 + Digit(SecondLow);
                        time = new TimeSpan(0, minutes, seconds);
                        if (time <= TimeSpan.Zero)
                        {
                            return;
                        }
                        IsSetting = false;
                        RaisePropertyChanged("TimeText");
                    }
                    IsRunning = !IsRunning;
                }));
            }
        }

        private RelayCommand reset;
        /// <summary>
        /// 重置：倒计时回到设置，秒表归零
        /// </summary>
        public RelayCommand Reset
        {
            get { return reset ?? (reset = new RelayCommand(() => Open(IsCountdown))); }
        }

        private RelayCommand fold;
        /// <summary>
        /// 收起为小窗或展开
        /// </summary>
        public RelayCommand Fold
        {
            get { return fold ?? (fold = new RelayCommand(() => IsMini = !IsMini)); }
        }

        private RelayCommand close;
        /// <summary>
        /// 关闭工具
        /// </summary>
        public RelayCommand Close
        {
            get
            {
                return close ?? (close = new RelayCommand(() =>
                {
                    IsRunning = false;
                    IsShow = false;
                }));
            }
        }

        private static int Digit(string text)
        {
            int value;
            return int.TryParse(text, out value) ? value : 0;
        }
    }
}
