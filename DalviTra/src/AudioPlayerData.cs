/*
 * Holds the settings and state of one audio playback: source path, gap between files, repeat
 * count, rate, volume, progress and time marks in milliseconds. It also holds callbacks for
 * finish, cancel and progress changes. It only stores values and plays nothing itself, and Dispose
 * returns it to an empty state so the instance can be reused.
 */
using System;

public class AudioPlayerData : IDisposable
{
    #region 属性
    /// <summary>
    /// 播放的路径
    /// 单个文件或文件夹
    /// </summary>
    public string PlayPath { get; set; }

    /// <summary>
    /// 播放的媒体文件之间的间隔(/s)
    /// </summary>
    public float EndWaitSpace { get; set; }

    /// <summary>
    /// 循环次数
    /// </summary>
    public int ReplayTimes { get; set; }

    /// <summary>
    /// 当前次数
    /// </summary>
    public int CurrentTimes { get; set; }

    /// <summary>
    /// 当前正在播放的音频的路径
    /// </summary>
    public string CurrentAudioName { get; set; }

    /// <summary>
    /// 媒体播放速率
    /// 0.25~1.75
    /// </summary>
    public double Rate { get; set; }

    /// <summary>
    /// 媒体播放音量
    /// 0~100
    /// </summary>
    public double Volume { get; set; }

    /// <summary>
    /// 当前媒体播放进度
    /// 0~1
    /// </summary>
    public float Progress { get; set; }

    /// <summary>
    /// 当前音频播放的时间点,播放进度
    /// 单位ms
    /// </summary>
    public long Time { get; set; }

    /// <summary>
    /// 开始播放标记
    /// ms
    /// </summary>
    public long BeginTime { get; set; }

    /// <summary>
    /// 结束播放标记
    /// ms
    /// </summary>
    public long EndTime { get; set; }

    /// <summary>
    /// 当前文件的总时长
    /// 单位ms
    /// </summary>
    public long AudioLength { get; set; }
    #endregion
    #region 回调
    /// <summary>
    /// 播放完成回调
    /// </summary>
    public Action FinishAction { get; set; }
    /// <summary>
    /// 播放取消回调
    /// </summary>
    public Action CancelAction { get; set; }
    /// <summary>
    /// 声音播放进度发生变化回调
    /// </summary>
    public Action<long, long> ProgressAction { get; set; }

    /// <summary>
    /// Clearing the delegates drops this object's references to whatever the callbacks capture.
    /// BeginTime and EndTime are left unchanged.
    /// </summary>
    public void Dispose()
    {
        PlayPath = null;
        EndWaitSpace = 0;
        ReplayTimes = 0;
        CurrentTimes = 0;
        CurrentAudioName = null;
        Rate = 0;
        Volume = 0;
        Progress = 0;
        Time = 0;
        AudioLength = 0;
        FinishAction = null;
        CancelAction = null;
        ProgressAction = null;
    }
    #endregion
}
