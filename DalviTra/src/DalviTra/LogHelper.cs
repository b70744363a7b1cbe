using System;
using System.IO;

namespace DalviTra
{
    /// <summary>
    /// 日志：写入本地的 logFile.txt
    /// </summary>
    public static class LogHelper
    {
        private static readonly object locker = new object();

        public static void Log(string message)
        {
            try
            {
                lock (locker)
                {
                    File.AppendAllText(FileManager.GetLogPath(), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message + Environment.NewLine);
                }
            }
            catch
            {
                //日志写不进去时不影响程序运行
            }
        }

        public static void Log(Exception e)
        {
            Log(e == null ? "null" : e.ToString());
        }
    }
}
