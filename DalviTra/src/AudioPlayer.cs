/*
 * A static audio player wraps one libvlc media player and keeps all playback settings in shared
 * static fields, so only one clip plays at a time. Play resolves a web URL or local file, stores
 * the callbacks and starts playback, and the end and time events then drive repeats, clip ranges,
 * the optional pause after the clip, and progress reports. Pause, Continue and Stop move a small
 * state machine that decides which of these steps run.
 */
using System;
using System.IO;
using Vlc.DotNet.Wpf;
using Vlc.DotNet.Core;
using DalviTra;

public static class AudioPlayer
{
    /// <summary>
    /// Created once in the static constructor; every method reads its MediaPlayer, so the player
    /// exists for the whole life of the process.
    /// </summary>
    static readonly VlcVideoSourceProvider SourceProvider;


    static AudioPlayerState _currentState;
    static string _playPath;
    /// <summary>
    /// Length of the pause after the last play, as a multiple of the clip length; 0 means the
    /// finish callback fires as soon as playback ends.
    /// </summary>
    static float _endWaitSpace = 0;
    /// <summary>
    /// Total number of plays requested, including the first one.
    /// </summary>
    static int _replayTimes = 0;
    /// <summary>
    /// Number of the play now running, starting at 1.
    /// </summary>
    static int _currentTimes = 0;
    static string _currentAudioName;
    static double _volume;
    static double _rate;
    static long _beginTime = 0;
    static long _endTime = 0;
    static long _audioLength = 0;
    /// <summary>
    /// 播放完成回调
    /// </summary>
    static Action _finishAction;
    /// <summary>
    /// 取消回调
    /// </summary>
    static Action _cancelAction;
    /// <summary>
    /// 进度回调
    /// </summary>
    static Action<long, long> _progressAction;


    /// <summary>
    /// Loads libvlc from the "libvlc/win-x86" folder under the startup path and needs a running WPF
    /// Application, because the player and both handlers use its Dispatcher.
    /// </summary>
    static AudioPlayer()
    {
        DirectoryInfo libDirectory = new DirectoryInfo(System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, @"libvlc/win-x86/"));
        SourceProvider = new VlcVideoSourceProvider(System.Windows.Application.Current.Dispatcher);
        SourceProvider.CreatePlayer(libDirectory);
        SourceProvider.MediaPlayer.EndReached += MediaPlayer_EndReached;
        SourceProvider.MediaPlayer.TimeChanged += MediaPlayer_TimeChanged;
    }

    /// <summary>
    /// 播放完成
    /// </summary>
    private static void MediaPlayer_EndReached(object sender, VlcMediaPlayerEndReachedEventArgs e)
    {
        // Runs on the UI dispatcher so the counters and state are changed on one thread. Example
        // with times = 2: the first end raises the count to 2, which is not above 2, so the clip
        // replays; the second end raises it to 3 and finishes.
        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
        {
            _currentTimes += 1;
            if (_currentTimes > _replayTimes)
            {
                if (_endWaitSpace == 0)
                {
                    _currentState = AudioPlayerState.NoStart;
                    _finishAction?.Invoke();
                }
                else
                {
                    _currentState = AudioPlayerState.WaitingDelayTime;
                    // The wait is the clip length times the multiplier plus 500 ms. For example, a
                    // 4000 ms clip with space 0.5 waits 2500 ms; the audio name is the same key
                    // that Stop, Pause and Continue pass to CancelDelay.
                    TimerHelper.Deley((int)(GetAudioLenght() * _endWaitSpace + 500), () =>
                    {
                        _currentState = AudioPlayerState.NoStart;
                        _finishAction?.Invoke();
                    }, _currentAudioName);     //加上0.5秒的误差秒
                }
            }
            else
            {
                // An empty path means no file was found, so no replay is attempted.
                if (!string.IsNullOrEmpty(_playPath))
                {
                    ToStartPlay();
                }
            }
        }));
    }

    /// <summary>
    /// 进度变化
    /// </summary>
    private static void MediaPlayer_TimeChanged(object sender, VlcMediaPlayerTimeChangedEventArgs e)
    {
        // Sent at Send priority so the end-time check and the progress callback run ahead of other
        // queued UI work.
        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
        {
            if (_currentState != AudioPlayerState.NoStart)
            {
                if (_currentState == AudioPlayerState.Pausing)
                {
                    // Pause is issued again on every tick while the state is Pausing.
                    SourceProvider.MediaPlayer.Pause();
                }
                // Enforces the clip range. When playback reaches end_time, the player is stopped
                // and the end handler is called directly, so a clipped play counts toward repeats
                // and the pause after the clip exactly like a natural end.
                if (_endTime > 0 && SourceProvider.MediaPlayer.Time >= _endTime)
                {
                    SourceProvider.MediaPlayer.Stop();
                    MediaPlayer_EndReached(null, null);
                    return;
                }
                if (_progressAction != null)
                {
                    // Reports the time into the clip (from its begin time) against the clip length,
                    // both in milliseconds, from GetAudioLenght.
                    _progressAction(SourceProvider.MediaPlayer.Time - _beginTime, GetAudioLenght());
                }
            }
        }), System.Windows.Threading.DispatcherPriority.Send);
    }



    /// <summary>
    /// 开始
    /// </summary>
    /// <param name="audioName"></param>
    /// <param name="finish"></param>
    public static void Play(string audioName, Action finish = null, Action cancel = null, Action<long, long> progress = null, double volume = 1f, double rate = 1f)
    {
        // One play with no pause after it, at the whole media length.
        Play(audioName, 1, 0, finish, cancel, progress, volume, rate);
    }
    /// <summary>
    /// 开始
    /// </summary>
    /// <param name="audioName"></param>
    /// <param name="finish"></param>
    public static void Play(string audioName, int times, float space, Action finish = null, Action cancel = null, Action<long, long> progress = null, double volume = 1f, double rate = 1f, long begin_time = 0, long end_time = 0)
    {
        if (string.IsNullOrEmpty(audioName))
            return;

        // Stopping first fires the previous clip's cancel callback before the new callbacks
        // overwrite _cancelAction.
        if (_currentState != AudioPlayerState.NoStart)
            Stop();

        _currentTimes = 1;
        _replayTimes = times;
        _endWaitSpace = space;
        _currentAudioName = audioName;
        _volume = volume;
        _rate = rate;
        _beginTime = begin_time;
        _endTime = end_time;

        _finishAction = finish;
        _cancelAction = cancel;
        _progressAction = progress;

        //网络音频
        if (audioName.StartsWith("https://") || audioName.StartsWith("http://"))
        {
            _playPath = audioName;
            ToStartPlay();
            return;
        }

        //本地音频
        _playPath = FileManager.GetPresentationPath(audioName);
        if (!FileManager.IsFileExist(_playPath))
            _playPath = FileManager.GetTempPath(audioName);
        if (FileManager.IsFileExist(_playPath))
        {
            ToStartPlay();
        }
        else
        {
            // With no file, a tip is shown and finish is still invoked so callers waiting on
            // completion move on. The state stays NoStart.
            _playPath = "";
            TipManager.Tips("没有音频");
            _finishAction?.Invoke();
        }
    }
    private static void ToStartPlay()
    {
        // The state must be Playing before the seek and before any SetProgress call, because those
        // setters do nothing in NoStart.
        _currentState = AudioPlayerState.Playing;
        // The stored volume is 0 to 1 and libvlc takes 0 to 100. For example, 0.8 becomes 80.
        SourceProvider.MediaPlayer.Audio.Volume = (int)(_volume * 100);
        SourceProvider.MediaPlayer.Rate = (float)_rate;
        SourceProvider.MediaPlayer.Play(new Uri(_playPath, UriKind.RelativeOrAbsolute));
        // Seeks to the clip start after Play on every start, including each replay.
        SourceProvider.MediaPlayer.Time = _beginTime;
    }
    /// <summary>
    /// 停止
    /// </summary>
    /// <param name="audioName">片段名称,当为null时，不检验是否同一个片段名称</param>
    /// <returns></returns>
    public static bool Stop(string audioName = null)
    {
        if (SourceProvider != null && _currentState != AudioPlayerState.NoStart)
        {
            // A name limits the stop to that clip, so a caller can stop only its own audio. Null
            // stops whatever is playing.
            if (audioName == null || _currentAudioName.Equals(audioName))
            {
                if (_currentState == AudioPlayerState.Pausing || _currentState == AudioPlayerState.Playing)
                {
                    _currentState = AudioPlayerState.NoStart;
                    SourceProvider.MediaPlayer.Stop();
                }
                else if (_currentState == AudioPlayerState.WaitingDelayTime || _currentState == AudioPlayerState.WaitingDelayTimeAndPausing)
                {
                    _currentState = AudioPlayerState.NoStart;
                    TimerHelper.CancelDelay(_currentAudioName);
                }
                //执行回调
                _cancelAction?.Invoke();
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 暂停
    /// </summary>
    public static bool Pause()
    {
        if (SourceProvider != null && _currentState != AudioPlayerState.NoStart)
        {
            if (_currentState == AudioPlayerState.Pausing || _currentState == AudioPlayerState.Playing)
            {
                _currentState = AudioPlayerState.Pausing;
                SourceProvider.MediaPlayer.Pause();
            }
            else if (_currentState == AudioPlayerState.WaitingDelayTime || _currentState == AudioPlayerState.WaitingDelayTimeAndPausing)
            {
                // Pausing during the pause after the clip cancels the timer instead of freezing
                // it, so the remaining wait is lost.
                _currentState = AudioPlayerState.WaitingDelayTimeAndPausing;
                TimerHelper.CancelDelay(_currentAudioName);
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// 继续
    /// </summary>
    public static bool Continue()
    {
        if (SourceProvider != null && _currentState != AudioPlayerState.NoStart)
        {
            if (_currentState == AudioPlayerState.Pausing || _currentState == AudioPlayerState.Playing)
            {
                _currentState = AudioPlayerState.Playing;
                SourceProvider.MediaPlayer.Play();
            }
            else if (_currentState == AudioPlayerState.WaitingDelayTime || _currentState == AudioPlayerState.WaitingDelayTimeAndPausing)
            {
                // From either waiting state, continuing ends the wait at once, cancels the timer
                // so it cannot report finish again, and reports finish.
                _currentState = AudioPlayerState.NoStart;
                TimerHelper.CancelDelay(_currentAudioName);
                _finishAction?.Invoke();
            }
            return true;
        }
        return false;
    }



    /// <summary>
    /// 获取当前播放信息
    /// </summary>
    public static AudioPlayerData GetPlayerData()
    {
        // A snapshot that includes the callbacks, so restoring it later resumes with the same
        // listeners. Time and Progress are read live from the player, not from the fields.
        return new AudioPlayerData()
        {
            PlayPath = _playPath,
            EndWaitSpace = _endWaitSpace,
            ReplayTimes = _replayTimes,
            CurrentTimes = _currentTimes,
            CurrentAudioName = _currentAudioName,
            Rate = _rate,
            Volume = _volume,
            BeginTime = _beginTime,
            EndTime = _endTime,
            AudioLength = _audioLength,
            Time = SourceProvider.MediaPlayer.Time,
            Progress = SourceProvider.MediaPlayer.Position,
            FinishAction = _finishAction,
            CancelAction = _cancelAction,
            ProgressAction = _progressAction,
        };
    }
    /// <summary>
    /// 恢复并播放
    /// </summary>
    public static void RecoverAndPlay(AudioPlayerData data)
    {
        _playPath = data.PlayPath;
        _endWaitSpace = data.EndWaitSpace;
        _replayTimes = data.ReplayTimes;
        _currentTimes = data.CurrentTimes;
        _currentAudioName = data.CurrentAudioName;
        _rate = data.Rate;
        _volume = data.Volume;
        _beginTime = data.BeginTime;
        _endTime = data.EndTime;
        _audioLength = data.AudioLength;

        _finishAction = data.FinishAction;
        _cancelAction = data.CancelAction;
        _progressAction = data.ProgressAction;
        if (!string.IsNullOrEmpty(_playPath))
        {
            // Playback restarts from the clip start and then seeks to the saved position fraction
            // (0 to 1 of the media). This works because ToStartPlay has already set the state to
            // Playing.
            ToStartPlay();
            SetProgress(data.Progress);
        }
        else
        {
            _currentState = AudioPlayerState.NoStart;
        }
    }


    /// <summary>
    /// 设置播放速率
    /// </summary>
    /// <param name="rate">播放速率</param>
    public static void SetRate(double rate)
    {
        if (SourceProvider != null && _currentState != AudioPlayerState.NoStart)
        {
            // The rate is stored so that replays started by ToStartPlay keep it.
            _rate = rate;
            SourceProvider.MediaPlayer.Rate = (float)rate;
        }
    }
    /// <summary>
    /// 设置播放音量
    /// </summary>
    /// <param name="volume">音量值，范围0-100</param>
    public static bool SetVolume(int volume)
    {
        if (SourceProvider != null && _currentState != AudioPlayerState.NoStart)
        {
            // Stored as a fraction so ToStartPlay reapplies the same value on replays. For
            // example, 50 is stored as 0.5 and sent back as 50.
            _volume = volume / 100d;
            SourceProvider.MediaPlayer.Audio.Volume = volume;
            return true;
        }
        return false;
    }
    /// <summary>
    /// 设置播放进度
    /// </summary>
    public static bool SetProgress(double progress)
    {
        if (SourceProvider != null && _currentState != AudioPlayerState.NoStart)
        {
            // Position is a fraction of the whole media, not of the clip range.
            SourceProvider.MediaPlayer.Position = (float)progress;
            return true;
        }
        return false;
    }    
    /// <summary>
    /// 设置时间
    /// </summary>
    public static bool SetTime(long time)
    {
        if (SourceProvider != null && _currentState != AudioPlayerState.NoStart)
        {
            SourceProvider.MediaPlayer.Time = time;
            return true;
        }
        return false;
    }
    /// <summary>
    /// 当前音频长度
    /// </summary>
    /// <returns></returns>
    public static long GetAudioLenght()
    {
        // A clip range gives end minus begin; for example, begin 2000 and end 5000 give 3000 ms.
        // Otherwise the media length is used. The result is cached in _audioLength, and that
        // cached value is returned when neither source applies.
        if (_endTime > 0)
            _audioLength = _endTime - _beginTime;
        else if (SourceProvider?.MediaPlayer != null)
            _audioLength = SourceProvider.MediaPlayer.Length;
        return _audioLength;
    }
    /// <summary>
    /// 播放状态
    /// </summary>
    /// <returns></returns>
    public static AudioPlayerState GetPlayState(string audioName = null)
    {
        if (audioName == null)
            return _currentState;
        else
        {
            // A name that doesn't match the current clip reports NoStart, even while another clip
            // plays.
            if (_currentAudioName != null && _currentAudioName.Equals(audioName))
                return _currentState;
            else
                return AudioPlayerState.NoStart;
        }
    }
}
