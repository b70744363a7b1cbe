using Microsoft.Data.Sqlite;
using System;

namespace DalviTra.Database
{
    /// <summary>
    /// 本地数据库（SQLite 文件，路径见 FileManager.GetDBPath）：打开连接，新文件时建表
    /// </summary>
    public static class DbHelper
    {
        /// <summary>
        /// 表结构：课件、课件组、配置、下载任务，字段与 PresentationDbModel、PresentationGroupDbModel、ConfigModel、DownloadDBModel 相同
        /// </summary>
        const string SCHEMA =
            "CREATE TABLE IF NOT EXISTS presentation (sid TEXT PRIMARY KEY, name TEXT, size INTEGER, update_time INTEGER, unzip_path TEXT, zip_path TEXT, " +
            "user_id INTEGER, author TEXT, group_id INTEGER, version INTEGER, app_version INTEGER, is_synchro INTEGER, is_recycle INTEGER, resource_md5 TEXT, resource TEXT);" +
            "CREATE TABLE IF NOT EXISTS presentation_group (id INTEGER PRIMARY KEY, parent_id INTEGER, group_name TEXT, update_time INTEGER, user_id INTEGER, is_recycle INTEGER);" +
            "CREATE TABLE IF NOT EXISTS config (name TEXT PRIMARY KEY, value TEXT);" +
            "CREATE TABLE IF NOT EXISTS download (id TEXT PRIMARY KEY, sid TEXT, name TEXT, url TEXT, path TEXT, type INTEGER, percent INTEGER, state INTEGER, user_id INTEGER);";

        static readonly object locker = new object();
        static string schemaPath;

        /// <summary>
        /// 在打开的连接上执行操作；出错时记录日志，返回 fallback
        /// </summary>
        public static T Run<T>(Func<SqliteConnection, T> action, T fallback)
        {
            lock (locker)
            {
                try
                {
                    string path = FileManager.GetDBPath();
                    using (SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder() { DataSource = path }.ToString()))
                    {
                        connection.Open();
                        if (schemaPath != path)
                        {
                            Command(connection, SCHEMA).ExecuteNonQuery();
                            schemaPath = path;
                        }
                        return action(connection);
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Log(e);
                    return fallback;
                }
            }
        }

        /// <summary>
        /// 带参数的 SQL 命令，parameters 依次为参数名和值
        /// </summary>
        public static SqliteCommand Command(SqliteConnection connection, string sql, params object[] parameters)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i + 1 < parameters.Length; i += 2)
            {
                command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
            }
            return command;
        }
    }
}
