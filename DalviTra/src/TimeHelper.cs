/*
 * Converts between DateTime values and Unix-style second or millisecond counts, and turns
 * timestamps into display text such as minutes ago, yesterday or a weekday. Most conversions
 * measure from dtStart, the 1970 epoch converted once to local time, so their results are local
 * wall-clock values. DateTimeToUnixTimestamp and UnixTimestampToDateTime instead build an epoch
 * with the caller's DateTimeKind.
 */
using System;

public class TimeHelper
{
    static DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));

    public static long GetTimeStamp(bool inSeconds = true)
    {
        // UtcNow against the UTC epoch makes the count independent of the local zone.
        // Convert.ToInt64 rounds to the nearest unit instead of truncating.
        TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
        long ret;
        if (inSeconds)
            ret = Convert.ToInt64(ts.TotalSeconds);
        else
            ret = Convert.ToInt64(ts.TotalMilliseconds);
        return ret;
    }
    //根据毫秒时间戳获取一个Id
    public static int GetOneId()
    {
        // Taking the value modulo 10^9 keeps it below int.MaxValue. Calls in the same millisecond
        // return the same id, and values repeat every 10^9 ms, about 11.6 days.
        return (int)(GetTimeStamp(false) % 1000000000);
    }

    /// 获取时间戳格式化的字符串(年月日时分秒)
    public static string GetTimeFormatString()
    {
        return String.Format("{0:yyyyMMddHHmmssffff}", DateTime.Now);
    }

    //时间戳转时间字符串
    public static string GetTimeFormatStringFromTimeStamp( long timpStamp)
    {
        // A second is 10,000,000 ticks, so 86400 adds one day to the local epoch date. The time of
        // day is dropped.
        long lTime = timpStamp * 10000000;
        TimeSpan toNow = new TimeSpan(lTime);
        DateTime targetDt = dtStart.Add(toNow);
        return targetDt.ToString("yyyy-MM-dd");
    }

    //根据时间戳返回友好的时间字符串
    public static string GetDateTimeFormatStringFromTimeStamp(long timpStamp)
    {
        DateTime dtPosted = new DateTime();
        // The unit is picked by digit count: 10 digits means seconds, 13 means milliseconds. Any
        // other length, including a negative value, returns an empty string.
        if (timpStamp.ToString().Length == 10)//精确到秒
        {
             dtPosted = dtStart.AddSeconds(timpStamp).ToLocalTime();
        }else if (timpStamp.ToString().Length == 13)//精确到毫秒
        {
             dtPosted = dtStart.AddMilliseconds(timpStamp).ToLocalTime();
        }else//错误
        {

            return "";
        }
        return GetTimeBefore(dtPosted);
    }

    static string GetTimeBefore(DateTime dt)
    {
        TimeSpan ts = DateTime.Now - dt;
        Double dTotalSecond = Math.Floor(ts.TotalSeconds);
        Double dTotalMinutes = Math.Floor(ts.TotalMinutes);
        Double dTotalHours = Math.Floor(ts.TotalHours);
        Double dTotalDays = Math.Floor(ts.TotalDays);
        // The tests run in order on floored totals, and anything under a minute falls through to
        // the seconds text. Example: 90 minutes gives hours 1, so the hours-ago text. "Yesterday"
        // means one whole elapsed day, not the calendar day. A future time fails every test and,
        // with this clamp, reads as 1 second ago.
        if (dTotalSecond < 1)
            dTotalSecond = 1;
        if (1 <= dTotalMinutes && dTotalMinutes < 60)
            return string.Format("{0}分钟前", dTotalMinutes);
        else if (1 <= dTotalHours && dTotalHours < 2)
            return string.Format("{0}小时前", dTotalHours);
        else if (2 <= dTotalHours && dTotalHours < 24)
            return string.Format("{0:HH:mm}", dt);
        else if (dTotalDays == 1)
            return string.Format("昨天 {0:HH:mm}", dt);
        else if (2 <= dTotalDays && dTotalDays < 7)
        {
            // DayOfWeek numbers Sunday as 0, so the table starts with Sunday.
            string[] weekdays = { "日", "一", "二", "三", "四", "五", "六" };
            int index = (int)dt.DayOfWeek;
            return string.Format("星期{0} {1:HH:mm}", weekdays[index], dt);
        }
        else if (7 <= dTotalDays)
            return dt.ToString("yyyy年MM月dd日 HH:mm");
        return string.Format("{0}秒钟前", dTotalSecond);
    }

    public string GetSecondString(int second)
    {
        // Hours do not wrap at 24. Example: 3725 gives 01:02:05.
        return string.Format("{0:D2}", (second) / 3600) + ":" + (string.Format("{0:D2}", ((second) % 3600) / 60) + ":" + (string.Format("{0:D2}", ((second) % 60))));
    }

    /// <summary>
    /// 将Unix时间戳格式转换为c# DateTime时间格式
    /// </summary>
    /// <param name="d">时间戳(秒)</param>
    /// <returns>DateTime</returns>
    public static DateTime ConvertIntDateTime(double d)
    {
        DateTime time = DateTime.MinValue;
        DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0, 0));
        time = startTime.AddSeconds(d);
        return time;
    }

    /// <summary>
    /// 将c# DateTime时间格式转换为Unix时间戳格式
    /// </summary>
    /// <param name="time">时间</param>
    /// <returns>double</returns>
    public static double ConvertDateTimeInt(System.DateTime time)
    {
        DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        // DateTime subtraction ignores Kind, so time must be a local time for the result to count
        // seconds from the Unix epoch.
        return (time - startTime).TotalSeconds;
    }


    /// <summary>  
    /// DateTime时间格式转换为Unix时间戳格式  
    /// </summary>  
    /// <param name="dateTime">时间</param>  
    public static long DateTimeToUnixTimestamp(DateTime dateTime)
    {
        // The epoch takes the input's Kind. A UTC input gives Unix seconds, while a local input
        // counts from local midnight on the epoch day.
        DateTime timeStampStartTime = new DateTime(1970, 1, 1, 0, 0, 0, dateTime.Kind);
        return Convert.ToInt64((dateTime - timeStampStartTime).TotalSeconds);
    }

    /// <summary>  
    /// 时间戳转为DateTime格式，时间类型与target相同  
    /// </summary>  
    /// <param name="timestamp">时间戳(秒)</param>  
    public static DateTime UnixTimestampToDateTime(DateTime target, long timestamp)
    {
        // Only target's Kind is used; its date and time play no part.
        var timeStampStartTime = new DateTime(1970, 1, 1, 0, 0, 0, target.Kind);
        return timeStampStartTime.AddSeconds(timestamp);
    }
}
