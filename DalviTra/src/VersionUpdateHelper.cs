/*
 * Checks for a new version, caches the answer and starts the updater.
 */
using System;
using System.IO;
using System.Diagnostics;
using DalviTra;

/// <summary>
/// Starts the external updater when update content is waiting, and fetches and caches version
/// information from the server.
/// </summary>
public class VersionUpdateHelper
{
    /// <summary>
    /// 最新的版本信息
    /// </summary>
    public static AppVersionData NewVersionData { get; private set; }

    /// <summary>
    /// 检查是否有需要更新的，更新程序
    /// </summary>
    public static void CheckIfStartUpdateExe()
    {
        // Any file or subfolder in the update folder counts as a pending update.
        var updatepath = FileManager.GetUpdatePath;
        if (Directory.Exists(updatepath))
        {
            if (Directory.GetDirectories(updatepath).Length > 0 || Directory.GetFiles(updatepath).Length > 0)
            {
                //启动更新程序
                if (StartUpdateExe("-S -I"))
                {
                    //关闭本程序
                    Process.GetCurrentProcess().Kill();
                }
            }
        }
    }

    /// <summary>
    /// 启动更新程序
    /// </summary>
    public static bool StartUpdateExe(string param)
    {
        try
        {
            // The updater executable must sit in the application's base directory. If it is
            // missing or fails to start, the failure is logged and false is returned, so the
            // caller keeps running.
            string exePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DalviTraUpdate.exe");
            if (!File.Exists(exePath))
            {
                LogHelper.Log("无法找到更新程序！");
                return false;
            }
            Process.Start(exePath, param);
        }
        catch (Exception e)
        {
            LogHelper.Log("更新程序启动失败" + e.ToString());
            return false;
        }
        // True means only that the process was started, not that the update succeeded.
        return true;
    }

    /// <summary>
    /// 检查 版本更新
    /// </summary>
    public static void CheckIfHaveNewVersion()
    {
        //检查是否有新版本
        GetNewVersionInfo((AppVersionData versionInfo) =>
        {
            // A null result also covers a failed request, so nothing is started then. This path
            // starts the updater without closing the current process.
            if (versionInfo != null && versionInfo.IfNewVersion)
            {
                StartUpdateExe("-D");
            }
        }, false);
    }
    /// <summary>
    /// 获取新版本信息
    /// </summary>
    public static void GetNewVersionInfo(Action<AppVersionData> finishAction, bool showLoading = true)
    {
        // A cached result answers at once, without a request.
        if (NewVersionData != null)
        {
            finishAction?.Invoke(NewVersionData);
        }
        else
        {
            HttpHelper.Get(HttpParam.GetVersionInfo(), (data, response) =>
            {
                if (showLoading)
                    LoadingManager.Hide();
                // Only a successful response is cached. The failure branch passes null and leaves
                // the cache empty, so the next call asks the server again.
                NewVersionData = response.GetData<AppVersionModel>().version;
                finishAction?.Invoke(NewVersionData);
            }, (msg) =>
            {
                if (showLoading)
                    LoadingManager.Hide();
                finishAction?.Invoke(null);
            });
        }
    }
}
