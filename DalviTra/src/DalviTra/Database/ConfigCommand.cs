using System;
using System.Globalization;

namespace DalviTra.Database
{
    /// <summary>
    /// 本地配置（config 表：name / value，即 ConfigModel）
    /// </summary>
    public class ConfigCommand
    {
        private static ConfigCommand instance;
        public static ConfigCommand Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ConfigCommand();
                }
                return instance;
            }
        }

        /// <summary>
        /// 读取配置，没有时返回null
        /// </summary>
        public string Get(string name)
        {
            return DbHelper.Run(connection => DbHelper.Command(connection, "SELECT value FROM config WHERE name = @name", "@name", name).ExecuteScalar() as string, null);
        }

        /// <summary>
        /// 写入配置（覆盖原值）
        /// </summary>
        public void Set<T>(string name, T value)
        {
            DbHelper.Run(connection => DbHelper.Command(connection, "INSERT OR REPLACE INTO config (name, value) VALUES (@name, @value)",
                "@name", name, "@value", Convert.ToString(value, CultureInfo.InvariantCulture)).ExecuteNonQuery(), 0);
        }
    }
}
