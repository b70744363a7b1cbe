/*
 * Drives the reading page of a picture book: it shows a cover, then a list of pages, plays each
 * page's narration clips through AudioPlayer, and highlights words as playback crosses their cue
 * times. LoadData fills the page list and opens on the cover (index -1). The previous and next
 * commands first move CurrentPageIndex, whose setter clamps the index and updates the cover and
 * button flags, and then assign CurrentPageData, whose change rebuilds the image and audio lists
 * and the page style. Playback callbacks move things on: a finished clip starts the page's next
 * clip, and then, in auto mode, the next page. The reading position (section, word and audio
 * indices) is shared state that is cleared whenever page data changes or playback is cancelled.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using DalviTra.Main.GlobalInfo;
using DalviTra.Main.GlobalInfo.LocalInfo;
using DalviTra.Main.Helper;
using DalviTra.Main.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;

namespace DalviTra.BookReading
{
    public sealed class ReadPageVM : BookBaseVM
    {
        public ReadPageVM(BookReadingShapeVM brShapeVM) : base(brShapeVM)
        {
            PageType = BookPageType.Read;
            // Every 400 ms the timer flips the flag of the pronunciation now playing, so the bound
            // button blinks; currentPlayType USA toggles the US flag and any other value toggles
            // the English one.
            twinkleTimer = new DispatcherTimer();
            twinkleTimer.Tick += (sender, e) =>
            {
                switch (currentPlayType)
                {
                    case TranslatePlayType.USA:
                        IsTranslatePlayUSA = !IsTranslatePlayUSA;
                        break;
                    default:
                        IsTranslatePlayEng = !IsTranslatePlayEng;
                        break;
                }
            };
            twinkleTimer.Interval = new TimeSpan(0, 0, 0, 0, 400);

            // Subscribes this instance to the listed message IDs so they are delivered to
            // ProcessEvent.
            Register(new List<ushort>
            {
                MsgID.BookPageChanged,
                MsgID.ReadToWordChanged,
                MsgID.ReadProgressChanged,
                MsgID.ReadFingListGoTop
            });
        }

        /// <summary>
        /// Set for each page in OnPageDataChanged from whether the page has images and text
        /// sections; in auto mode LoadMediaData skips narration on OnlyImage pages.
        /// </summary>
        private enum PageStyle
        {
            TextAndImage, OnlyImage, OnlyText
        }

        /// <summary>
        /// 当前读页面的样式
        /// </summary>
        private PageStyle CurrentPageStyle;

        /// <summary>
        /// 连续点击两次播放按钮问题
        /// </summary>
        private static readonly object lockObjcet = new object();

        /// <summary>
        /// 闪烁定时器
        /// </summary>
        private readonly DispatcherTimer twinkleTimer;

        /// <summary>
        /// 当前播放的语言
        /// </summary>
        private TranslatePlayType currentPlayType;

        /// <summary>
        /// 音频索引
        /// </summary>
        private int audioIndex;

        #region 处理外部事件

        /// <summary>
        /// On a page change in the book reader, narration stops, the reading position and word
        /// highlights are cleared and the scroll reset messages go out; switching to the prepare or
        /// play page also closes the directory.
        /// </summary>
        public override void ProcessEvent(MsgBase msg)
        {
            switch (msg.msgId)
            {
                case MsgID.BookPageChanged:
                    StopAudio();
                    ResetReadingAndAudio();
                    RecoverScroll();
                    switch (((PageChangeMessage)msg.data).NewPage)
                    {
                        case DalviTra.PageType.PreparePage:
                            IsShowDirectory = false;
                            break;
                        case DalviTra.PageType.PlayPage:
                            IsShowDirectory = false;
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// 检查音频播放状态
        /// </summary>
        private bool AudioPlayerIsPlaying { get { return AudioPlayer.GetPlayState() == AudioPlayerState.Playing; } }

        /// <summary>
        /// 速度集合
        /// </summary>
        public List<string> SpeedList
        {
            get
            {
                // Builds a new list on each read; SpeedChangeClick relies on its order, from
                // fastest to slowest, to step through the rates.
                return new List<string> { "1.5", "1.25", "1.0", "0.75" };
            }
        }

        /// <summary>
        /// 拿到当前页的音频
        /// </summary>
        public BookReadingReadPageAudioModel AudioData
        {
            // Returns the clip at audioIndex from the current page's audio_list, or null when
            // there is no page, no list or the index is out of range; with two clips, for example,
            // an audioIndex of 2 gives null.
            get
            {
                var page = CurrentPageData;
                if (page != null)
                {
                    var datas = page.audio_list;
                    if (datas != null && 0 <= audioIndex && audioIndex < datas.Count)
                    {
                        return datas[audioIndex];
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// 拿到当前绘本的封面数据
        /// </summary>
        public BookReadingCoverModel CoverData { get { return CurrentBookReading.BookReadingData?.cover; } }

        /// <summary>
        /// 拿到全部文本图片资源
        /// </summary>
        private ObservableCollection<string> imageResource = new ObservableCollection<string>();
        public ObservableCollection<string> ImageResource
        {
            get { return imageResource; }
            set { Set(ref imageResource, value); }
        }

        /// <summary>
        /// 拿到全部音频资源
        /// </summary>
        private ObservableCollection<string> audioList = new ObservableCollection<string>();
        public ObservableCollection<string> AudioList
        {
            get { return audioList; }
            set { Set(ref audioList, value); }
        }

        /// <summary>
        /// 拿到全部的阅读页数据集合
        /// </summary>
        public List<BookReadingReadPageModel> ReadPageList { get; private set; } = new List<BookReadingReadPageModel>();

        /// <summary>
        /// 转发当前阅读页数据
        /// </summary>
        private BookReadingReadPageModel currentPageData = new BookReadingReadPageModel();
        public BookReadingReadPageModel CurrentPageData
        {
            get { return currentPageData; }
            set
            {
                // Only a different reference triggers the update: the field is cleared and a
                // garbage collection is requested before the new page is stored, then
                // OnPageDataChanged rebuilds the page's resources. Assigning null, as OnUnloaded
                // does, also runs OnPageDataChanged, which stops audio and empties both resource
                // lists.
                if (currentPageData != value)
                {
                    currentPageData = null;

                    GC.Collect();

                    Set(ref currentPageData, value);
                    OnPageDataChanged(value);
                }
            }
        }

        private bool isShowTranslationBtn = false;
        public bool IsShowTranslationBtn
        {
            get { return isShowTranslationBtn; }
            set { Set(ref isShowTranslationBtn, value); }
        }

        /// <summary>
        /// 展示目录界面
        /// </summary>
        public bool IsShowDirectory
        {
            get
            {
                // Reads and writes go through the static BookReadingShapeVM.Instance; the change
                // notification is raised on every set, even when the value is unchanged.
                return BookReadingShapeVM.Instance.IsShowDirectory;
            }
            set
            {
                if (BookReadingShapeVM.Instance.IsShowDirectory != value)
                {
                    BookReadingShapeVM.Instance.IsShowDirectory = value;
                }
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// 展示目录按钮
        /// </summary>
        public bool IsShowDirectoryBtn
        {
            get
            {
                return BookReadingShapeVM.Instance.IsShowDirectoryBtn;
            }
            set
            {
                if (BookReadingShapeVM.Instance.IsShowDirectoryBtn != value)
                {
                    BookReadingShapeVM.Instance.IsShowDirectoryBtn = value;
                }
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// 是否正在播放
        /// </summary>
        private bool isPlaying;
        public bool IsPlaying
        {
            get { return isPlaying; }
            set { Set(ref isPlaying, value); }
        }

        /// <summary>
        /// 当前选择的播放速度
        /// </summary>
        private string currentSpeed = "1.0";
        public string CurrentSpeed
        {
            get { return currentSpeed; }
            set
            {
                // The early return keeps the rate from being sent to the player again when the
                // same speed is assigned, for example the reset to "1.0" in LoadData.
                if (currentSpeed == value) { return; }
                Set(ref currentSpeed, value);
                CurrentSpeedChange(value);
            }
        }

        /// <summary>
        /// 是否自动播放
        /// </summary>
        private bool isAuto = true;
        public bool IsAuto
        {
            get { return isAuto; }
            set
            {
                // IsAutoChange runs on every set, even when the value is unchanged; turning auto
                // mode on while nothing is playing executes the play command.
                Set(ref isAuto, value);
                IsAutoChange(value);
            }
        }

        /// <summary>
        /// 封面图片
        /// </summary>
        private string coverImg;
        public string CoverImg
        {
            get { return coverImg; }
            set { Set(ref coverImg, value); }
        }

        /// <summary>
        /// 是否显示封面
        /// </summary>
        private bool isShowCover = false;
        public bool IsShowCover
        {
            get { return isShowCover; }
            set { Set(ref isShowCover, value); }
        }

        /// <summary>
        /// 是否显示翻译
        /// </summary>
        private bool isTranslation = false;
        public bool IsTranslation
        {
            get { return isTranslation; }
            set { Set(ref isTranslation, value); }
        }
        /// <summary>
        /// 是否能点击上一页
        /// </summary>
        private bool isEnabledPrevious = false;
        public bool IsEnabledPrevious
        {
            get
            {
                return isEnabledPrevious;
            }
            set
            {
                if (isEnabledPrevious != value)
                {
                    isEnabledPrevious = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// 是否能点击下一页
        /// </summary>
        private bool isEnabledNext = true;
        public bool IsEnabledNext
        {
            get
            {
                return isEnabledNext;
            }
            set
            {
                if (isEnabledNext != value)
                {
                    isEnabledNext = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// 当前第几页
        /// </summary>
        private int currentPageIndex;
        public int CurrentPageIndex
        {
            get
            {
                return currentPageIndex;
            }
            // Clamps the requested index and updates the cover and navigation flags. A negative
            // index means the cover: the cover is shown, Previous is disabled, Next is enabled
            // when any page exists, and the stored index becomes 0. Otherwise the cover is hidden.
            // With 5 pages (max 4), an index of 2 enables both buttons, 4 enables only Previous,
            // and 7 is clamped to 4 with only Previous enabled. With no page list, both buttons
            // are disabled and the index is 0.
            set
            {
                var tmp = value;
                if (tmp < 0)
                {
                    IsEnabledPrevious = false;
                    IsEnabledNext = ReadPageList?.Count > 0;
                    IsShowCover = true;
                    tmp = 0;
                }
                else
                {
                    if (IsShowCover) { IsShowCover = false; }

                    if (ReadPageList != null)
                    {//数据存在
                        var max = ReadPageList.Count - 1;
                        if (tmp == max)
                        {
                            IsEnabledPrevious = true;
                            IsEnabledNext = false;
                        }
                        else if (tmp < max)
                        {
                            IsEnabledPrevious = true;
                            IsEnabledNext = true;
                        }
                        else
                        {
                            IsEnabledPrevious = true;
                            IsEnabledNext = false;
                            tmp = max;
                        }
                    }
                    else
                    {//一页不存在
                        IsEnabledPrevious = false;
                        IsEnabledNext = false;
                        tmp = 0;
                    }
                }

                currentPageIndex = tmp;
            }
        }

        /// <summary>
        /// 当前播放英式发音
        /// </summary>
        private bool isTranslatePlayEng = false;
        public bool IsTranslatePlayEng
        {
            get
            {
                return isTranslatePlayEng;
            }
            set
            {
                Set(ref isTranslatePlayEng, value);
            }
        }

        /// <summary>
        /// 当前播放美语翻译
        /// </summary>
        private bool isTranslatePlayUSA = false;
        public bool IsTranslatePlayUSA
        {
            get
            {
                return isTranslatePlayUSA;
            }
            set
            {
                Set(ref isTranslatePlayUSA, value);
            }
        }

        /// <summary>
        /// level
        /// </summary>
        private string levelText;
        public string LevelText
        {
            get { return levelText; }
            set { Set(ref levelText, value); }
        }

        /// <summary>
        ///生字
        /// </summary>
        private string wordsText;
        public string WordsText
        {
            get { return wordsText; }
            set { Set(ref wordsText, value); }
        }

        /// <summary>
        /// 主题
        /// </summary>
        private string themeText;
        public string ThemeText
        {
            get { return themeText; }
            set { Set(ref themeText, value); }
        }

        /// <summary>
        /// 简介
        /// </summary>
        private string introText;
        public string IntroText
        {
            get { return introText; }
            set { Set(ref introText, value); }
        }

        private void IsAutoChange(bool value)
        {
            // Only switching auto mode on has an effect: if the player is not playing, the play
            // command runs, toggles IsPlaying and starts or resumes the current clip. Switching
            // auto off leaves playback running.
            if (value && !AudioPlayerIsPlaying) { OnPlayCommand.Execute(null); }
        }

        private void CurrentSpeedChange(string value)
        {
            // Applies the new rate to the player at once, so a clip already playing changes speed;
            // clips started later get the rate from PalyAudio.
            AudioPlayer.SetRate(Convert.ToDouble(value));
        }

        /// <summary>
        /// 速度改变
        /// </summary>
        private RelayCommand speedChangeClick;
        public RelayCommand SpeedChangeClick
        {
            get
            {
                return speedChangeClick ?? (speedChangeClick = new RelayCommand(() =>
                {
                    // Steps one entry toward the front of SpeedList and wraps from the first entry
                    // to the last. Starting at "1.0" (index 2), clicks give 1.25, 1.5, 0.75 and
                    // then 1.0 again. A value not in the list (IndexOf returns -1) also jumps to
                    // the last entry, 0.75.
                    var index = SpeedList.IndexOf(currentSpeed);
                    if (index <= 0)
                    {
                        CurrentSpeed = SpeedList[SpeedList.Count - 1];
                    }
                    else
                    {
                        CurrentSpeed = SpeedList[index - 1];
                    }
                }));
            }
        }

        /// <summary>
        /// 点击上一页
        /// </summary>
        private RelayCommand onPreviousCommand;
        public RelayCommand OnPreviousCommand
        {
            get
            {
                return onPreviousCommand ?? (onPreviousCommand = new RelayCommand(() =>
                {
                    StopAudio();

                    // Decrementing from 0 gives -1, which the CurrentPageIndex setter turns into
                    // showing the cover, so the cover narration is loaded instead of a page.
                    CurrentPageIndex--;
                    if (IsShowCover)
                    {
                        LoadMediaData(CoverData?.audio_url);
                    }
                    else
                    {
                        // Indexing errors from ReadPageList are caught and shown to the user as a
                        // tip instead of being thrown.
                        try
                        {
                            CurrentPageData = ReadPageList[CurrentPageIndex];
                            LoadMediaData(AudioData?.audio_url);
                        }
                        catch (Exception ex)
                        {
                            TipManager.Tips(ex.Message);
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// 点击下一页
        /// </summary>
        private RelayCommand onNextCommand;
        public RelayCommand OnNextCommand
        {
            get
            {
                return onNextCommand ?? (onNextCommand = new RelayCommand(() =>
                 {
                     StopAudio();
                     // In manual mode the play state is cleared for the new page; in auto mode
                     // LoadMediaData starts the new page's narration.
                     if (!IsAuto) { IsPlaying = false; }

                     // From the cover the first page is index 0. Otherwise the index is
                     // incremented and the setter clamps it at the last page, where assigning the
                     // same page object does not run OnPageDataChanged again.
                     if (IsShowCover) { CurrentPageIndex = 0; }
                     else { CurrentPageIndex++; }

                     try
                     {
                         CurrentPageData = ReadPageList[CurrentPageIndex];
                         LoadMediaData(AudioData?.audio_url);
                     }
                     catch (Exception ex)
                     {
                         TipManager.Tips(ex.Message);
                     }
                 }));
            }
        }

        /// <summary>
        /// 播放按钮
        /// </summary>
        private RelayCommand onPlayCommand;
        public RelayCommand OnPlayCommand
        {
            get
            {
                return onPlayCommand ?? (onPlayCommand = new RelayCommand(() =>
                {
                    // IsPlaying is toggled first and then decides the action: true means start or
                    // resume, false means pause.
                    IsPlaying = !IsPlaying;
                    var url = IsShowCover ? CoverData?.audio_url : AudioData?.audio_url;
                    if (IsPlaying)
                    {
                        // With no clip for the page or cover, the toggle is undone and a tip is
                        // shown. In auto mode the next page opens after a delay of 1000, so
                        // reading continues past pages without audio.
                        if (string.IsNullOrEmpty(url))
                        {
                            IsPlaying = false;

                            TipManager.Tips("当前页面没有资源");

                            if (IsAuto) { TimerHelper.Deley(1000, () => { OnNextCommand.Execute(null); }); }
                            return;
                        }


                        // NoStart means no clip is loaded yet, so the URL is played from the start
                        // with the finish, cancel and progress callbacks; any other state resumes
                        // the loaded clip.
                        var state = AudioPlayer.GetPlayState();
                        switch (state)
                        {
                            case AudioPlayerState.NoStart:
                                PalyAudio(url);
                                break;
                            default:
                                ContinueAudio();
                                break;
                        }
                    }
                    else
                    {
                        // A pause is sent only when the player reports Playing; otherwise the
                        // toggle just clears IsPlaying.
                        if (AudioPlayer.GetPlayState() == AudioPlayerState.Playing)
                        {
                            PauseAudio();
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// 播放英文
        /// </summary>
        private RelayCommand<string> onPlayEngCommand;
        public RelayCommand<string> OnPlayEngCommand
        {
            get
            {
                return onPlayEngCommand ?? (onPlayEngCommand = new RelayCommand<string>(url =>
                {
                    // An empty URL acts as a stop: the blinking ends, both pronunciation flags are
                    // cleared and any audio stops.
                    if (string.IsNullOrEmpty(url))
                    {
                        twinkleTimer.Stop();
                        IsTranslatePlayEng = false;
                        IsTranslatePlayUSA = false;
                        StopAudio();
                        return;
                    }
                    IsTranslatePlayEng = true;
                    currentPlayType = TranslatePlayType.ENG;
                    if (IsTranslatePlayEng)
                    {
                        // Page narration is stopped before the pronunciation clip plays through
                        // AudioPlayer. Both the finish and the cancel callback clear both flags
                        // and end the blinking.
                        StopAudio();

                        twinkleTimer.Start();

                        AudioPlayer.Play(url, () =>
                        {
                            IsTranslatePlayEng = false;
                            IsTranslatePlayUSA = false;
                            twinkleTimer.Stop();
                        }, () =>
                        {
                            IsTranslatePlayEng = false;
                            IsTranslatePlayUSA = false;
                            twinkleTimer.Stop();
                        });
                    }
                }));
            }
        }

        /// <summary>
        /// 播放美语
        /// </summary>
        private RelayCommand<string> onPlayUSACommand;
        public RelayCommand<string> OnPlayUSACommand
        {
            get
            {
                return onPlayUSACommand ?? (onPlayUSACommand = new RelayCommand<string>(url =>
                 {
                     if (string.IsNullOrEmpty(url))
                     {
                         IsTranslatePlayEng = false;
                         IsTranslatePlayUSA = false;
                         twinkleTimer.Stop();
                         StopAudio();
                         return;
                     }
                     // Works the same way as the English command but records USA, so the blink
                     // timer toggles the US flag.
                     IsTranslatePlayUSA = true;
                     currentPlayType = TranslatePlayType.USA;
                     if (IsTranslatePlayUSA)
                     {
                         StopAudio();

                         twinkleTimer.Start();

                         AudioPlayer.Play(url, () =>
                         {
                             IsTranslatePlayEng = false;
                             IsTranslatePlayUSA = false;
                             twinkleTimer.Stop();
                         }, () =>
                         {
                             IsTranslatePlayEng = false;
                             IsTranslatePlayUSA = false;
                             twinkleTimer.Stop();
                         });
                     }
                 }));
            }
        }

        /// <summary>
        /// 句子数
        /// </summary>
        private int sections_index;
        /// <summary>
        /// 单词数
        /// </summary>
        private int words_index;
        /// <summary>
        /// 上一个单词
        /// </summary>
        private BookReadingReadPageWordModel last_word;

        /// <summary>
        /// 注册监听单词播放标记器状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Word_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var word_item = (BookReadingReadPageWordModel)sender;
        }

        /// <summary>
        /// 注册单词数据监听
        /// </summary>
        private void RegistChildEvent()
        {
            // Attaches Word_PropertyChanged to each word of the current page's sections.
            if (currentPageData?.sections == null) { return; }
            foreach (var section_item in currentPageData.sections)
            {
                if (section_item.words == null) { return; }
                foreach (var word_item in section_item.words)
                {
                    word_item.PropertyChanged += Word_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// 修改当前播放的音频
        /// </summary>
        /// <returns>是否成功修改音频</returns>
        private bool ChangeAudio()
        {
            // Moves to the page's next narration clip. On the cover, or past the last clip (with 3
            // clips, index 2 becomes 3), the index goes back to 0 and false tells the caller the
            // page is done. Otherwise the next clip plays and true is returned.
            audioIndex++;
            if (IsShowCover || audioIndex >= CurrentPageData.audio_list.Count)
            {
                audioIndex = 0;
                return false;
            }
            else
            {
                PalyAudio(AudioData?.audio_url);
                return true;
            }
        }

        /// <summary>
        /// 重置阅读进度和音频索引
        /// </summary>
        private void ResetReadingAndAudio()
        {
            // Sends the word walk in Player_progressAction back to the first word of the first
            // section, and narration back to the first clip.
            sections_index = 0;
            words_index = 0;
            audioIndex = 0;
            last_word = null;

            RecoverScroll();

            // Clears the highlight on every word of the page, so a replay starts with no words
            // marked.
            if (CurrentPageData?.sections == null || CurrentPageData.sections.Count == 0) { return; }
            foreach (var section in CurrentPageData.sections)
            {
                if (section.words == null) { continue; }
                foreach (var word in section.words)
                {
                    word.IsReaded = false;
                }
            }
        }

        /// <summary>
        /// 重置滚动区域
        /// </summary>
        private void RecoverScroll()
        {
            Send(MsgID.ReadFingListGoTop, null);
            Send(MsgID.ReadFingListRecoverSelect, null);
        }

        /// <summary>
        /// 播放时间进度改变
        /// </summary>
        /// <param name="time">当前播放时间</param>
        /// <param name="length">总播放时间</param>
        private void Player_progressAction(long time, long length)
        {
            // Receives the playback position and length. It advances at most one word per call, in
            // reading order, and only when the time lies inside that word's cue_start_ms to
            // cue_end_ms window, so words light up one after another as the audio passes them.
            if (IsShowCover) { return; }
            var sections = CurrentPageData.sections;
            // A sections_index equal to the section count means every word has been read, so later
            // progress reports are ignored.
            if (sections == null || sections_index == sections.Count)
            {
                return;
            }
            var section = sections[sections_index];
            if (section.words == null || section.words.Count == 0) { return; }
            var word = section.words[words_index];
            var subject = Subject;
            // For English books a word is matched only while the playing clip's page_number equals
            // the word's page_number.
            if (subject == UserSubject.English && AudioData.page_number != word.page_number)
            {
                return;
            }
            try
            {
                // The static lockObjcet serialises the cue check and the index advance.
                lock (lockObjcet)
                {
                    if (word.cue_start_ms <= time && time <= word.cue_end_ms)
                    {
                        // The previous word loses its highlight, so only the word being spoken is
                        // marked.
                        if (last_word != null) { last_word.IsReaded = false; }
                        word.IsReaded = true;
                        Send(MsgID.ReadToWordChanged, null);

                        words_index++;
                        // After a section's last word, reading moves to the first word of the next
                        // section. Past the final section, sections_index stays at the section
                        // count, which the guard above treats as finished.
                        if (words_index >= section.words.Count)
                        {
                            //切换到下一句
                            words_index = 0;
                            sections_index++;
                            if (sections_index >= sections.Count)
                            {
                                sections_index = sections.Count;
                            }
                        }

                        last_word = word;

                        // Progress is the share of sections completed: with 4 sections, finishing
                        // the second gives 2 / 4 = 0.5, and finishing the last gives 1.
                        var progress = (sections_index / (float)sections.Count);
                        Send(MsgID.ReadProgressChanged, progress);
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions inside the callback are written to the console and do not reach the
                // player.
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// 播放完成
        /// </summary>
        private void Player_finishAction()
        {
            // The order matters. The page's next clip is tried first. Only when the page has no
            // more clips does auto mode turn the page, and on the last page auto mode is switched
            // off. The reset then clears the reading position for the page now shown.
            StopAudio();
            if (ChangeAudio()) { return; }//切换改变播放的音频
            if (IsAuto && IsEnabledNext) { OnNextCommand.Execute(null); }//跳转到下一页
            // Setting IsAuto to false runs IsAutoChange, which does nothing for false.
            if (!IsEnabledNext) { IsAuto = false; }
            ResetReadingAndAudio();
        }

        /// <summary>
        /// 播放被取消
        /// </summary>
        private void Player_cancelAction()
        {
            // After a cancel, the player is stopped, IsPlaying is read back from it, and the
            // reading position and highlights are cleared.
            AudioPlayer.Stop();
            IsPlaying = AudioPlayerIsPlaying;

            ResetReadingAndAudio();
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        /// <param name="audioUrl"></param>
        private void LoadMediaData(string audioUrl)
        {
            // In auto mode an image-only page has no narration to wait for, so the next page opens
            // after a delay of 2000 instead. In manual mode nothing plays until the play command
            // runs.
            if (IsAuto && IsEnabledNext && CurrentPageStyle == PageStyle.OnlyImage)
            {
                TimerHelper.Deley(2000, () => { OnNextCommand.Execute(null); });
                return;
            }
            if (IsAuto)
            {
                PalyAudio(audioUrl);
            }
        }

        /// <summary>
        /// 播放音频
        /// </summary>
        /// <param name="audio_url"></param>
        private void PalyAudio(string audio_url)
        {
            // The finish, cancel and progress callbacks are wired here, so only clips started
            // through this method move the highlights and turn pages; the rate comes from
            // CurrentSpeed.
            AudioPlayer.Play(audio_url, Player_finishAction, Player_cancelAction, Player_progressAction, rate: Convert.ToDouble(CurrentSpeed));
            // IsPlaying is read back from the player after each call here and in the continue,
            // pause and stop helpers, not assumed.
            IsPlaying = AudioPlayerIsPlaying;
        }

        /// <summary>
        /// 继续音频
        /// </summary>
        private void ContinueAudio()
        {
            AudioPlayer.Continue();
            IsPlaying = AudioPlayerIsPlaying;
        }

        /// <summary>
        /// 暂停音频
        /// </summary>
        private void PauseAudio()
        {
            AudioPlayer.Pause();
            IsPlaying = AudioPlayerIsPlaying;
        }

        /// <summary>
        /// 停止音频
        /// </summary>
        private void StopAudio()
        {
            AudioPlayer.Stop();
            IsPlaying = AudioPlayerIsPlaying;
        }

        #endregion 处理外部事件

        #region 基类方法

        public override void LoadData()
        {
            base.LoadData();

            // Restores the default speed and turns auto mode on by calling Set on the field. This
            // skips IsAutoChange, so no play command runs before the page list is loaded.
            CurrentSpeed = "1.0";
            Set(ref isAuto, true, nameof(IsAuto));

            var currentData = CurrentBookReading.BookReadingData;
            if (currentData != null)
            {
                // The translation button is shown only for English. English uses zoom 1 and
                // English labels, Chinese uses zoom 0.8 and Chinese labels, and other subjects
                // keep the labels they already had.
                IsShowTranslationBtn = false;
                switch (Subject)
                {
                    case UserSubject.English:
                        IsShowTranslationBtn = true;
                        BookReadingShapeVM.Instance.ZoomValue = 1;
                        LevelText = $"level: {CoverData.level}";
                        WordsText = $"words: {CoverData.words_num}";
                        ThemeText = $"theme: {CoverData.theme}";
                        IntroText = $"introduction: ";
                        break;
                    case UserSubject.Chinese:
                        BookReadingShapeVM.Instance.ZoomValue = 0.8;
                        LevelText = $"等级：{CoverData.level}";
                        WordsText = $"生字：{CoverData.words_num}";
                        ThemeText = $"主题：{CoverData.theme}";
                        IntroText = $"简介：";
                        break;
                }


                ReadPageList = CurrentBookReading.BookReadingData.pages;

                if (ReadPageList?.Count > 0)
                {
                    // Loading the first page builds its resources and page style; the cover is
                    // then shown over it by setting the index to -1 below.
                    CurrentPageData = ReadPageList[0];

                    // Sets IsTranslationEnabled to false on every word of every page, so
                    // translations start hidden.
                    var showEnglish = false;
                    foreach (var page in ReadPageList)
                    {
                        if (page.sections == null) { continue; }
                        foreach (var section in page.sections)
                        {
                            if (section.words == null) { continue; }
                            foreach (var word in section.words)
                            { word.IsTranslationEnabled = showEnglish; }
                        }
                    }
                }
            }

            //加载封面
            CoverImg = CoverData?.image_url;
            // An index of -1 selects the cover in the CurrentPageIndex setter and disables
            // Previous; the cover narration then goes through LoadMediaData with auto mode on.
            CurrentPageIndex = -1;
            LoadMediaData(CoverData?.audio_url);

            // AudioData and CoverData are computed properties, so their changes are announced
            // explicitly.
            RaisePropertyChanged(nameof(AudioData));
            RaisePropertyChanged(nameof(CoverData));
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();

            // Stops the blinking and clears the page, which through OnPageDataChanged empties the
            // image and audio lists. It then hides translation and the directory and stops audio.
            twinkleTimer?.Stop();
            CurrentPageData = null;
            IsTranslation = false;
            IsShowDirectory = false;
            StopAudio();

            RaisePropertyChanged(nameof(AudioData));
            RaisePropertyChanged(nameof(CoverData));
        }

        protected override void OnChapterChanged(BookReadingChapterModel value)
        {
            base.OnChapterChanged(value);

            try
            {
                // The chapter is matched to a page by page_number and the first match is used; a
                // missing page is only logged and the current page stays as it is.
                var page = ReadPageList.FirstOrDefault(p => p.page_number == value.page_number);
                if (page != null)
                {
                    CurrentPageIndex = ReadPageList.IndexOf(page);
                    CurrentPageData = ReadPageList[CurrentPageIndex];
                    LoadMediaData(AudioData?.audio_url);
                }
                else
                {
                    Console.WriteLine($"未匹配到章节对应的Read数据");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }

            // The custom format # writes the number without padding and writes nothing for 0;
            // chapter_num 3 gives "Chapter 3 " followed by the chapter name.
            ChapterTitle = $"Chapter {CurrentChapter.chapter_num:#} {CurrentChapter.chapter_name}";

            RaisePropertyChanged(nameof(AudioData));
            RaisePropertyChanged(nameof(CoverData));
        }

        protected override void OnPageDataChanged(BookReadingReadPageModel value)
        {
            base.OnPageDataChanged(value);

            // Any page change stops narration and resets the reading position before the new
            // page's resources are built.
            StopAudio();
            ResetReadingAndAudio();

            //清理缓存
            ImageResource.Clear();
            AudioList.Clear();

            if (value != null)
            {
                //生成全部图片资源
                if (value.image_resource != null && value.image_resource.Count > 0)
                {
                    // Copies every image URL into ImageResource and writes the first one back to
                    // the page's image_url.
                    for (int i = 0; i < value.image_resource.Count; i++)
                    {
                        var item = value.image_resource[i];
                        ImageResource.Add(item.image_url);
                        if (i == 0)
                        {
                            value.image_url = item.image_url;
                        }
                    }
                }

                //生成全部音频资源
                if (value.audio_list != null && value.audio_list.Count > 0)
                {
                    // Copies every clip URL into AudioList and writes the first one back to the
                    // page's audio_url.
                    for (int i = 0; i < value.audio_list.Count; i++)
                    {
                        var item = value.audio_list[i];
                        AudioList.Add(item.audio_url);
                        if (i == 0)
                        {
                            value.audio_url = item.audio_url;
                        }
                    }
                }

                var resources = value.image_resource;
                var sections = value.sections;

                // Style rule: images and sections give TextAndImage, sections alone give OnlyText,
                // and anything else, including a page with neither, gives OnlyImage.
                bool hasImages = resources != null && resources.Count > 0;
                bool hasSections = sections != null && sections.Count > 0;

                if (hasImages && hasSections)
                {
                    //图文模式
                    CurrentPageStyle = PageStyle.TextAndImage;
                }
                else
                {
                    //只显示图片或者只显示文字
                    CurrentPageStyle = hasSections ? PageStyle.OnlyText : PageStyle.OnlyImage;
                }
            }

            // Handlers are attached to the new page's words, the scroll reset is sent, and
            // CurrentPageData is announced again after the lists are rebuilt.
            RegistChildEvent();
            RecoverScroll();

            RaisePropertyChanged(nameof(CurrentPageData));
        }

        #endregion 基类方法
    }
}
