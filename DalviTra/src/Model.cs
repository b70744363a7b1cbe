/*
 * Holds a version-check result: AppVersionModel wraps a status code and message around
 * AppVersionData, which carries download links, checksum, size, a forced-upgrade flag and feature
 * points, and reports whether it is newer than GlobalConfig.VersionId.
 */
using System.Collections.Generic;

/// <summary>
/// 这是一个版本信息的Model
/// </summary>
public class AppVersionModel
{
    public int code { get; set; }
    public string msg { get; set; }
    public AppVersionData version { get; set; }
}


/// <summary>
/// 版本信息内部的信息
/// </summary>
public class AppVersionData
{
    public string app_url { get; set; }
    public string down_url { get; set; }
    /// <summary>
    /// XP系统用的更新包
    /// </summary>
    public string downxp_url { get; set; }
    public string content { get; set; }
    public bool if_forced_upgrade { get; set; }
    public int last_modify_time { get; set; }
    public string md5 { get; set; }
    public int size { get; set; }
    public string version_code { get; set; }
    /// <summary>
    /// Parsed on every read, and int.Parse throws if version_code is null or not an integer; "105"
    /// yields 105.
    /// </summary>
    public int version_id { get { return int.Parse(version_code); } }
    public string version_name { get; set; }
    public List<FunctionPointModel> points { get; set; }
    /// <summary>
    /// A version counts as new only when strictly greater, so 105 against 104 is new and 104
    /// against 104 is not.
    /// </summary>
    public bool IfNewVersion { get { return this.version_id > GlobalConfig.VersionId; } }
}




public class FunctionPointModel
{
    public int order { get; set; }
    public string img_url { get; set; }
    public string title { get; set; }
    public string introduce { get; set; }
}
