/*
 * A WPF control that plays video with libVLC, showing each frame in an Image through a
 * VlcVideoSourceProvider binding, plus several value converters. On Loaded it takes a provider
 * from VLCManager's static slot or creates one, binds VideoImage to it and subscribes to time and
 * end events. It then calls StartShow, which either plays at once or shows a cover image. When no
 * cover is cached, it plays the video muted; the first time tick that sees a frame pauses and
 * saves that frame as a JPEG. Player handlers hand their work to the UI dispatcher and are
 * coordinated by the flags isStart, ifEnd, ifNeedGetSnapshot and isDraggingProgress. Full screen
 * creates a second VideoPlayer that shares the same provider while the original ignores player
 * events.
 */
using GalaSoft.MvvmLight;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using ICSharpCode.SharpZipLib.Core;

namespace DalviTra
{
    /// <summary>
    /// VideoPlayer.xaml 的交互逻辑
    /// </summary>
    public partial class VideoPlayer : UserControl
    {
        /// <summary>
        /// Public so fullMin_Click can hand this provider to the full-screen instance; when it is
        /// set before Loaded, the Loaded handler skips creating or recycling one.
        /// </summary>
        public Vlc.DotNet.Wpf.VlcVideoSourceProvider sourceProvider;

        /// <summary>
        /// An empty Source makes StartShow return without touching the UI or the player.
        /// </summary>
        public static readonly DependencyProperty sourceProperty =
            DependencyProperty.Register("Source", typeof(string), typeof(VideoPlayer), new PropertyMetadata(""));

        public static readonly DependencyProperty isUsingProperty =
            DependencyProperty.Register("IsUsing", typeof(bool), typeof(VideoPlayer), new PropertyMetadata(true));

        /// <summary>
        /// File name of the cover JPEG; when empty, ShowSnapshot derives it from Source.
        /// </summary>
        public static readonly DependencyProperty snapshotNameProperty =
            DependencyProperty.Register("SnapshotName", typeof(string), typeof(VideoPlayer), new PropertyMetadata(""));

        /// <summary>
        /// Milliseconds, since ShowProcess divides by 1000 for seconds; 0 means unknown, and
        /// ShowProcess fills it with the first nonzero total it sees.
        /// </summary>
        public static readonly DependencyProperty durationProperty =
            DependencyProperty.Register("Duration", typeof(long), typeof(VideoPlayer));

        /// <summary>
        /// A fraction applied to VLC as an integer percent, so the default 0.7 becomes volume 70.
        /// </summary>
        public static readonly DependencyProperty volumeProperty =
            DependencyProperty.Register("Volume", typeof(double), typeof(VideoPlayer), new PropertyMetadata(0.7));

        /// <summary>
        /// StartShow calls PlayVideo when true and ShowSnapshot when false.
        /// </summary>
        public static readonly DependencyProperty isAutoProperty =
            DependencyProperty.Register("IsAutoPlay", typeof(bool), typeof(VideoPlayer));

        /// <summary>
        /// Besides showing the bottom toolbar, this decides recycling: only instances with false
        /// take from and give back to VLCManager.recycleVideoSourceProvider.
        /// </summary>
        public static readonly DependencyProperty isShowDetailProperty =
            DependencyProperty.Register("IsShowDetail", typeof(bool), typeof(VideoPlayer), new PropertyMetadata(true));

        /// <summary>
        /// When false, fullMin_Click shows a tip and does not open full screen.
        /// </summary>
        public static readonly DependencyProperty ifCanFullScreenProperty =
            DependencyProperty.Register("IfCanFullScreen", typeof(bool), typeof(VideoPlayer));

        /// <summary>
        /// Filled from the cover image or the first decoded frame, and only while either dimension
        /// is still 0.
        /// </summary>
        public static readonly DependencyProperty naturalVideoWidthProperty =
            DependencyProperty.Register("NaturalVideoWidth", typeof(double), typeof(VideoPlayer));

        public static readonly DependencyProperty naturalVideoHeightProperty =
           DependencyProperty.Register("NaturalVideoHeight", typeof(double), typeof(VideoPlayer));

        public string Source
        {
            get { return (string)GetValue(sourceProperty); }
            set { SetValue(sourceProperty, value); }
        }

        public bool IsUsing
        {
            get { return (bool)GetValue(isUsingProperty); }
            set { SetValue(isUsingProperty, value); }
        }

        public string SnapshotName
        {
            get { return (string)GetValue(snapshotNameProperty); }
            set { SetValue(snapshotNameProperty, value); }
        }

        public long Duration
        {
            get { return (long)GetValue(durationProperty); }
            set { SetValue(durationProperty, value); }
        }

        public double Volume
        {
            get { return (double)GetValue(volumeProperty); }
            set { SetValue(volumeProperty, value); }
        }

        public bool IsAutoPlay
        {
            get { return (bool)GetValue(isAutoProperty); }
            set { SetValue(isAutoProperty, value); }
        }

        public bool IsShowDetail
        {
            get { return (bool)GetValue(isShowDetailProperty); }
            set { SetValue(isShowDetailProperty, value); }
        }

        public bool IfCanFullScreen
        {
            get { return (bool)GetValue(ifCanFullScreenProperty); }
            set { SetValue(ifCanFullScreenProperty, value); }
        }

        public double NaturalVideoWidth
        {
            get { return (double)GetValue(naturalVideoWidthProperty); }
            set { SetValue(naturalVideoWidthProperty, value); }
        }

        public double NaturalVideoHeight
        {
            get { return (double)GetValue(naturalVideoHeightProperty); }
            set { SetValue(naturalVideoHeightProperty, value); }
        }

        /// <summary>
        /// isFullScreenPlay marks the instance hosted in the full-screen window; isBeFullScreen
        /// marks the original instance while its provider is lent to that window.
        /// </summary>
        public bool isFullScreenPlay = false;
        public bool isBeFullScreen = false;

        /// <summary>
        /// Set while the user holds the progress slider, so ShowProcess does not overwrite its
        /// value mid-drag.
        /// </summary>
        bool isDraggingProgress = false;
        /// <summary>
        /// True from StartShow until the first TimeChanged; PlayVideo reloads Source while it is
        /// set, and EndReached ignores the end while it is set.
        /// </summary>
        bool isStart = false;
        /// <summary>
        /// Set when playback is pushed to the end on unload or hide, so the resulting EndReached
        /// does not show the ended state.
        /// </summary>
        bool ifEnd = false;
        /// <summary>
        /// True while the player runs muted only to grab a cover frame.
        /// </summary>
        bool ifNeedGetSnapshot = false;

        /// <summary>
        /// Time of the previous click for double-click detection in media_MouseDown; 0 means no
        /// pending click.
        /// </summary>
        long lastClickTime = 0;

        public VideoPlayer()
        {
            InitializeComponent();

            this.Loaded += (a, b) => {
                // Loaded can fire again after Unloaded, so a provider that already exists is kept
                // and only the binding and event subscriptions are redone.
                if (sourceProvider == null)
                {
                    if (VLCManager.recycleVideoSourceProvider != null && !IsShowDetail)
                    {
                        // The static slot is cleared on take, so a second control cannot pick up
                        // the same provider.
                        sourceProvider = VLCManager.recycleVideoSourceProvider;
                        VLCManager.recycleVideoSourceProvider = null;
                    }
                    else
                    {
                        // libvlc is loaded from the win-x86 folder under the program's startup
                        // directory.
                        var startupPath = System.Windows.Forms.Application.StartupPath;
                        var libVlcDirectory = new DirectoryInfo(Path.Combine(startupPath, @"libvlc/win-x86/"));
                        sourceProvider = new Vlc.DotNet.Wpf.VlcVideoSourceProvider(Dispatcher);

                        //Create a new Media Player with a directory to look for the libvlc.dll
                        sourceProvider.CreatePlayer(libVlcDirectory);
                    }
                }

                // Binding to the provider's VideoSource makes each frame it renders appear in
                // VideoImage.
                System.Windows.Data.Binding bind = new System.Windows.Data.Binding("VideoSource")
                {
                    Source = sourceProvider
                };
                VideoImage.SetBinding(Image.SourceProperty, bind);
                // Handlers are added on each Loaded and removed in Unloaded, so the two must stay
                // paired or events would be handled twice.
                sourceProvider.MediaPlayer.TimeChanged += MediaPlayer_TimeChanged;
                sourceProvider.MediaPlayer.EndReached += MediaPlayer_EndReached;

                StartShow();
            };

            this.Unloaded += (a, b) => {
                if (!isFullScreenPlay)
                {
                    // Setting Position to 1 jumps to the end so playback stops; ifEnd is set first
                    // so the end event this causes is ignored.
                    if (sourceProvider.MediaPlayer.State == Vlc.DotNet.Core.Interops.Signatures.MediaStates.Playing || sourceProvider.MediaPlayer.State == Vlc.DotNet.Core.Interops.Signatures.MediaStates.Paused)
                    {
                        ifEnd = true;
                        sourceProvider.MediaPlayer.Position = 1;
                    }
                    sourceProvider.MediaPlayer.TimeChanged -= MediaPlayer_TimeChanged;
                    sourceProvider.MediaPlayer.EndReached -= MediaPlayer_EndReached;

                    // The provider is handed back for reuse under the same IsShowDetail condition
                    // Loaded uses when taking one.
                    if (!IsShowDetail)
                    {
                        VLCManager.recycleVideoSourceProvider = sourceProvider;
                    }
                }
                else
                {
                    // The full-screen instance only pauses the shared provider and keeps it, so
                    // the original instance can resume from the same position.
                    if (sourceProvider.MediaPlayer.State == Vlc.DotNet.Core.Interops.Signatures.MediaStates.Playing)
                    {
                        sourceProvider.MediaPlayer.Pause();

                        sourceProvider.MediaPlayer.TimeChanged -= MediaPlayer_TimeChanged;
                        sourceProvider.MediaPlayer.EndReached -= MediaPlayer_EndReached;
                    }
                }
            };
        }

        public void StartShow() {
            if (string.IsNullOrEmpty(Source)) {
                return;
            }

            // Flags are reset here because the same instance can be shown again after a hide, a
            // recycle or a full-screen return.
            isDraggingProgress = false;
            isStart = true;
            ifEnd = false;
            ifNeedGetSnapshot = false;
            // Shows 00:00 and the known Duration before any playback.
            ShowProcess(0, Duration);

            volumeMain.Visibility = Visibility.Collapsed;
            if (IsShowDetail){
                bottomTool.Visibility = Visibility.Visible;
            }
            else {
                bottomTool.Visibility = Visibility.Collapsed;
            }
            if (IsAutoPlay)
            {
                PlayVideo();
            }
            else {
                ShowSnapshot();
            }
        }

        public void ShowSnapshot() {
            ShowProcess(0, Duration);

            Play.Visibility = Visibility.Visible;
            Stop.Visibility = Visibility.Collapsed;

            // URLs are keyed by the MD5 of the whole URL plus .jpg, and local paths by file name
            // without extension, so C:\v\lesson.mp4 gives lesson.jpg; IndexOf("http")==0 also
            // matches https.
            if (string.IsNullOrEmpty(SnapshotName)) {
                if (Source.IndexOf("http")==0){
                    SnapshotName = DataHelper.Md5(Source) + ".jpg";
                }
                else {
                    SnapshotName = Path.GetFileNameWithoutExtension(Source) + ".jpg";
                }
            }
            
            var imageCache = ImageCacheHelper.GetImageCache(SnapshotName, 0);

            // A cached cover is shown directly and the video is not opened.
            if (imageCache != null)
            {
                VideoCoverImage.Visibility = Visibility.Visible;
                VideoCoverImage.Source = imageCache.bitmapImage;

                if (NaturalVideoWidth == 0 || NaturalVideoHeight == 0) {
                    NaturalVideoWidth = imageCache.bitmapImage.Width;
                    NaturalVideoHeight = imageCache.bitmapImage.Height;
                }
            }
            else
            {
                // With no cache, the video is played muted with ifNeedGetSnapshot set so
                // MediaPlayer_TimeChanged can grab the first frame; the volume is zeroed right
                // after Play.
                VideoCoverImage.Visibility = Visibility.Hidden;

                ifNeedGetSnapshot = true;
                sourceProvider.MediaPlayer.Play(new Uri(Source));
                sourceProvider.MediaPlayer.Audio.Volume = 0;
            }
        }

        public void PlayVideo() {
            Play.Visibility = Visibility.Collapsed;
            Stop.Visibility = Visibility.Visible;

            VideoCoverImage.Visibility = Visibility.Hidden;
            // The fraction becomes a percent, so Volume 0.35 sets VLC volume 35.
            sourceProvider.MediaPlayer.Audio.Volume = (int)(Volume * 100); ;
            if (sourceProvider.MediaPlayer.State == Vlc.DotNet.Core.Interops.Signatures.MediaStates.Paused ||
                sourceProvider.MediaPlayer.State == Vlc.DotNet.Core.Interops.Signatures.MediaStates.Opening ||
                sourceProvider.MediaPlayer.State == Vlc.DotNet.Core.Interops.Signatures.MediaStates.Playing)
            {
                // While isStart is set, the player may still hold media from a snapshot grab or
                // earlier use, so Source is reloaded from the start; the full-screen instance
                // instead resumes the shared provider's paused media with Play().
                if (isStart && !isFullScreenPlay)
                {
                    sourceProvider.MediaPlayer.Play(new Uri(Source));
                }
                else
                {
                    sourceProvider.MediaPlayer.Play();
                }
            }
            else
            {
                // In any other state, such as stopped or ended, Source is opened afresh.
                sourceProvider.MediaPlayer.Play(new Uri(Source));
            }
        }

        public void PauseVideo() {
            Play.Visibility = Visibility.Visible;
            Stop.Visibility = Visibility.Collapsed;
            sourceProvider.MediaPlayer.Pause();
        }

        private void ShowProcess(long current, long total) {
            // Milliseconds become mm:ss with minutes not wrapped into hours: current 75000 gives
            // 01:15, and total 3725000 gives 62:05.
            videoProgressText.Text = string.Format("{0:00}:{1:00}", current / 1000 / 60, current / 1000 % 60) + "/" + string.Format("{0:00}:{1:00}", total / 1000 / 60, total / 1000 % 60);
            if (!isDraggingProgress)
            {
                // The slider runs from 0 to 1 as a fraction of total; a total of 0 sets 0 so there
                // is no division by zero.
                if (total > 0)
                {
                    videoProgressSlider.Value = (double)current / (double)total;
                }
                else
                {
                    videoProgressSlider.Value = 0;
                }
            }
            // Duration is adopted only once, from the first nonzero total.
            if (Duration == 0 && total != 0) {
                Duration = total;
            }
        }

        private void VideoImage_IsHitTestVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hit-test visibility is used as a show/hide signal; becoming visible restarts through
            // BeginInvoke, so StartShow runs after the current property change finishes.
            if (VideoImage.IsHitTestVisible)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                    StartShow();
                }), null);
            }
            else {
                // On hide, a running video is pushed to the end like on Unload, but handlers and
                // provider stay in place for a later StartShow.
                if (sourceProvider != null)
                {
                    if (sourceProvider.MediaPlayer.State == Vlc.DotNet.Core.Interops.Signatures.MediaStates.Playing || sourceProvider.MediaPlayer.State == Vlc.DotNet.Core.Interops.Signatures.MediaStates.Paused)
                    {
                        ifEnd = true;
                        sourceProvider.MediaPlayer.Position = 1;
                    }
                }
            }
        }

        private void MediaPlayer_TimeChanged(object sender, Vlc.DotNet.Core.VlcMediaPlayerTimeChangedEventArgs e)
        {
            // While the provider is lent to the full-screen instance, this instance's handlers are
            // still subscribed, so they return early.
            if (isBeFullScreen) return;

            if (isStart){
                // The first time tick marks that playback has really started, which changes how
                // PlayVideo and EndReached behave.
                isStart = false;
            }
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                // Volume is reapplied from volumeSlider on each tick unless a snapshot is being
                // grabbed, so slider changes take effect within one tick.
                if (!ifNeedGetSnapshot && sourceProvider.MediaPlayer.Audio.Volume != (int)(volumeSlider.Value * 100)) {
                    sourceProvider.MediaPlayer.Audio.Volume = (int)(volumeSlider.Value * 100);
                }

                if (ifNeedGetSnapshot)
                {
                    // Ticks before the Image has a frame are skipped; the first tick with a frame
                    // pauses the player, so the shown frame is the cover.
                    if (VideoImage.Source != null)
                    {
                        sourceProvider.MediaPlayer.Pause();
                        ifNeedGetSnapshot = false;

                        if (NaturalVideoWidth == 0 || NaturalVideoHeight == 0)
                        {
                            NaturalVideoWidth = VideoImage.Source.Width;
                            NaturalVideoHeight = VideoImage.Source.Height;
                        }

                        // For media with no known Duration, the player's Length fills it in.
                        if (Duration == 0)
                        {
                            ShowProcess(0, sourceProvider.MediaPlayer.Length);
                        }

                        //保存wpf视屏截图的方法
                        string path = "";
                        // Covers for URLs go to the temp folder, while covers for local files go
                        // next to the video, matching how ShowSnapshot names and looks them up.
                        if (Source.IndexOf("http") == 0)
                        {
                            path = FileManager.GetTempPath(SnapshotName);
                        }
                        else
                        {
                            path = Path.Combine(Path.GetDirectoryName(Source), SnapshotName);
                        }
                        // The frame is converted to a System.Drawing bitmap, reduced by
                        // CompressBitmapSize with 1024, saved and disposed within this tick.
                        System.Drawing.Bitmap bitmap = ImageCompressHelper.CompressBitmapSize(ImageConvertHelper.ImageSourceToBitmap(VideoImage.Source), 1024);
                        bitmap.Save(path);
                        bitmap.Dispose();
                    }
                }
                else {
                    // During normal playback each tick updates the time text and the slider.
                    ShowProcess(sourceProvider.MediaPlayer.Time, sourceProvider.MediaPlayer.Length);
                }
            }), null);
        }

        private void MediaPlayer_EndReached(object sender, Vlc.DotNet.Core.VlcMediaPlayerEndReachedEventArgs e)
        {
            if (isBeFullScreen) return;

            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                // The end is shown only for real playback: not before the first tick (isStart) and
                // not for a forced jump to the end (ifEnd); the slider goes to full and Play is
                // shown again.
                if (!isStart && !ifEnd)
                {
                    Play.Visibility = Visibility.Visible;
                    Stop.Visibility = Visibility.Collapsed;
                    ShowProcess(sourceProvider.MediaPlayer.Length, sourceProvider.MediaPlayer.Length);
                }
            }), null);
        }

		private void bottomGrid_MouseLeave(object sender, MouseEventArgs e)
		{
			// Hiding is delayed 500 under the key HidevolumeMain so that entering or clicking the
			// bar can cancel it; the toolbar hides only while playing, so paused videos keep their
			// controls.
			TimerHelper.Deley(500, () => {
                volumeMain.Visibility = Visibility.Collapsed;
                if (sourceProvider.MediaPlayer.State == Vlc.DotNet.Core.Interops.Signatures.MediaStates.Playing)
                {
                    bottomTool.Visibility = Visibility.Collapsed;
                }
            }, "HidevolumeMain");
        }

        private void bottomGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Cancels the pending hide by the same key before showing the toolbar.
            TimerHelper.CancelDelay("HidevolumeMain");

            bottomTool.Visibility = Visibility.Visible;
        }

        private void bottomGrid_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            TimerHelper.CancelDelay("HidevolumeMain");

            bottomTool.Visibility = Visibility.Visible;
        }

        private void bottomGrid_MouseMove(object sender, MouseEventArgs e)
        {
            // Marking the event handled stops it from bubbling to ancestor elements.
            e.Handled = true;
        }

        private void volumeBtn_Click(object sender, RoutedEventArgs e)
        {
            // The popup toggles to Hidden, which keeps its layout space, while StartShow and the
            // delayed hides use Collapsed; either way it counts as not Visible.
            if (volumeMain.Visibility == Visibility.Visible)
            {
                volumeMain.Visibility = Visibility.Hidden;
            }
            else
            {
                volumeMain.Visibility = Visibility.Visible;
            }
        }

        private void Play_Click(object sender, RoutedEventArgs e)
        {
            PlayVideo();
        }

        private void CenterPlay_Click(object sender, RoutedEventArgs e)
        {
            // After starting playback, the same delayed hide as mouse leave is scheduled, so the
            // controls fade once the video is playing.
            PlayVideo();
			TimerHelper.Deley(500, () => {
                volumeMain.Visibility = Visibility.Collapsed;
                if (sourceProvider.MediaPlayer.State == Vlc.DotNet.Core.Interops.Signatures.MediaStates.Playing)
                {
                    bottomTool.Visibility = Visibility.Collapsed;
                }
            }, "HidevolumeMain") ;
        }

        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            PauseVideo();
        }

        private void BottomViewbox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Clamps the bar width to 250..1000: 180 gives 250, 1400 gives 1000 and 600 stays 600.
            if (BottomViewbox.ActualWidth < 250)
            {
                bottomGrid.Width = 250;
            }
            else if (BottomViewbox.ActualWidth > 1000)
            {
                bottomGrid.Width = 1000;
            }
            else
            {
                bottomGrid.Width = BottomViewbox.ActualWidth;
            }
        }

        private void videoProgressSlider_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            isDraggingProgress = true;
        }

        private void videoProgressSlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Seeks before clearing the drag flag, so the slider holds the chosen value until the
            // jump is applied.
            TextBlock_MouseUp(null, null);
            isDraggingProgress = false;
        }

        private void TextBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (videoProgressSlider.ActualWidth > 0)
            {
                // The seek fraction comes from the mouse x over the slider width, clamped to 0..1;
                // x 150 on a 300-wide slider gives 0.5.
                double value = Mouse.GetPosition(videoProgressSlider).X / videoProgressSlider.ActualWidth;

                if (value > 1)
                {
                    value = 1;
                }
                else if (value < 0)
                {
                    value = 0;
                }

                videoProgressSlider.Value = value;
            }

            // The arguments are not used, which is why the slider handler can pass nulls; with
            // zero width the current slider value is used as is.
            sourceProvider.MediaPlayer.Position = (float)videoProgressSlider.Value;
        }

        private void fullMin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // From the normal instance, the player is paused and a second VideoPlayer is given
                // this provider before it loads, so it reuses it; IsAutoPlay makes its StartShow
                // call PlayVideo, which resumes through Play().
                if (!isFullScreenPlay)
                {
                    //在小黑板不能投屏无法全屏播放
                    if (!IfCanFullScreen)
                    {
                        TipManager.Tips("全屏视频播放只在上课模式下使用");
                        return;
                    }

                    VideoCoverImage.Visibility = Visibility.Hidden;
                    PauseVideo();
                    VideoPlayer vp = new VideoPlayer();
                    vp.isFullScreenPlay = true;
                    vp.Source = Source;
                    vp.Volume = Volume;
                    vp.IsAutoPlay = true;
                    vp.sourceProvider = sourceProvider;

                    // Set before the window opens so this instance ignores player events while the
                    // full-screen one drives the provider.
                    isBeFullScreen = true;
                    // When the view closes, this instance takes back event handling, copies back
                    // the volume chosen in full screen and refreshes progress from the player.
                    FullScreenWindow.GetInstance().ShowView(vp, (ele) => {
                        isBeFullScreen = false;
                        if (vp != null)
                        {
                            Volume = vp.Volume;
                        }
                        if (sourceProvider != null && sourceProvider.MediaPlayer != null)
                        {
                            ShowProcess(sourceProvider.MediaPlayer.Time, sourceProvider.MediaPlayer.Length);
                        }
                    });
                }
                else
                {
                    // Inside the full-screen instance the same button closes the window, which
                    // unloads it and pauses the shared player.
                    FullScreenWindow.GetInstance().HideView();
                }
            }
            catch (Exception ex)
            {
                // Failures while switching are logged instead of thrown to the caller.
                LogHelper.Log("全屏播放失败了" + ex.ToString());
            }
        }

        private void media_MouseDown(object sender, MouseButtonEventArgs e)
        {
            long timeStamp = TimeHelper.GetTimeStamp(false);
            // Two mouse downs less than 500 apart on TimeHelper's timestamp scale count as a
            // double click and toggle full screen; resetting to 0 keeps a third click from
            // toggling again.
            if (timeStamp - lastClickTime < 500)
            {
                e.Handled = true;
                lastClickTime = 0;
                fullMin_Click(null, null);
            }
            else
            {
                // A single click records its time and shows the toolbar, cancelling any pending
                // hide.
                lastClickTime = timeStamp;
                TimerHelper.CancelDelay("HidevolumeMain");

                bottomTool.Visibility = Visibility.Visible;
            }
        }
    }

    /// <summary>
    /// Holds at most one provider in a static slot, shared between controls so a new player can
    /// reuse it rather than creating another libVLC instance; Init only sets its flag.
    /// </summary>
    public class VLCManager
    {
        static bool ifInit = false;
        public static Vlc.DotNet.Wpf.VlcVideoSourceProvider recycleVideoSourceProvider = null;
        public static void Init()
        {
            if (!ifInit)
            {
                ifInit = true;
            }
        }
    }

    [ValueConversion(typeof(string), typeof(string))]
    public class ConvertOverlengthText : IValueConverter
    {
        /// <summary>
        /// The parameter is the maximum length: "Introduction" with "5" gives "Intro...".
        /// Non-strings, text within the limit and a parameter that does not parse as an int are
        /// returned unchanged.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string str;
            if (value is string s)
            {
                if (int.TryParse((string)parameter, out var length))
                {
                    if (length >= s.Length)
                    {
                        return value;
                    }
                    str = s.Substring(0, length) + "...";
                }
                else
                {
                    return value;
                }
            }
            else
            {
                return value;
            }
            return str;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    [ValueConversion(typeof(string), typeof(System.Windows.Media.Imaging.BitmapImage))]
    public class ConvertNameToBitmapImage : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Pack URI returned as the fallback image when an avatar name is empty or the network
            // is down.
            string defaultUserAvatar = "/DalviTra;component/Resource/Image/Common/empty_headimg.png";

            string snapshot_name = (value as string);
            int width = 0;
            // The parameter "avatar" selects width 120 and enables the default-avatar fallback;
            // any other parameter is parsed as the cache width.
            bool ifIsAvatar = parameter != null && parameter.Equals("avatar");
            if (ifIsAvatar)
            {
                width = 120;
            }
            else if (parameter != null) {
                width = CommonUtils.IntFromString(parameter as string);
            }

            if (string.IsNullOrEmpty(snapshot_name))
            {
                if (ifIsAvatar)
                {
                    return defaultUserAvatar;
                }
                return null;
            }

            if (snapshot_name.StartsWith("http"))
            {
                try
                {
                    // URL images are looked up in the cache by the MD5 of the URL; on a miss with
                    // network, a download is started and the URL string itself is returned for the
                    // target to load.
                    var image = ImageCacheHelper.GetImageCache(DataHelper.Md5(snapshot_name), width);
                    if (image == null)
                    {
                        if (HttpHelper.IfNetworkReachable())
                        {
                            HttpDownloadHelper.DownloadFile(snapshot_name, null);
                            return snapshot_name;
                        }
                        else
                        {
                            if (ifIsAvatar)
                            {
                                return defaultUserAvatar;
                            }
                            return null;
                        }
                    }
                    return image.bitmapImage;
                }
                catch
                {
                    // Any failure in the lookup falls back to returning the URL string.
                    return snapshot_name;
                }
            }
            else if (snapshot_name.StartsWith("/DalviTra;"))
            {
                // Application resource paths are passed through unchanged.
                return snapshot_name;
            }
            else
            {
                // Other names are cache lookups that yield null when nothing is cached.
                return ImageCacheHelper.GetImageCache(snapshot_name, width)?.bitmapImage;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    [ValueConversion(typeof(string), typeof(Brush))]
    public class StringToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Both directions delegate to ColorHelper, so its string format decides what
            // round-trips.
            return ColorHelper.StringToBrush((string)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ColorHelper.BrushToString((Brush)value);
        }
    }

    [ValueConversion(typeof(double), typeof(Thickness))]
    public class DoubleToThicknessConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double? thickness = (double?)value;
            // Builds a uniform thickness with all four sides equal; a null value gives 0.
            return new Thickness(thickness ?? 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Thickness thickness = (Thickness?)value ?? new Thickness(0);
            // Only Bottom is returned, so a non-uniform thickness loses its other sides on the way
            // back.
            return thickness.Bottom;
        }
    }

    public class RadioButtonListToIntConverter : IValueConverter
    {
        // 将源数据 value 转换成目标控件显示数据（这是对 value 值进行转换方法的实现，比较容易理解） 
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // True when the value's text equals the parameter's text: value 2 with parameter "2"
            // gives true, so a radio button is checked for its own number.
            if (value == null || parameter == null)
            {
                return false;
            }

            string checkValue = value.ToString();
            string targetValue = parameter.ToString();
            return checkValue.Equals(targetValue);
        }

        // 将目标控件中的数据 value 转换成源数据（这是对 value 值进行回转方法的实现，主要针对双向绑定而言，所以相对不太容易理解） 
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return null;
            }

            // A checked button returns its parameter as an int and an unchecked one returns null;
            // Int32.Parse throws for a parameter that is not a number.
            bool useValue = (bool)value;
            if (useValue)
            {
                return Int32.Parse(parameter.ToString());
            }
            return null;
        }
    }

}
