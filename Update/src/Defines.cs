using System;

namespace Update
{
    /// <summary>
    /// 错误事件
    /// </summary>
    public delegate void ErrorHandler(object sender, Exception e);

    /// <summary>
    /// 操作类型
    /// </summary>
    public enum OperationType
    {
        /// <summary>
        /// 安装已下载的更新（-I）
        /// </summary>
        Inset,
        /// <summary>
        /// 只下载更新（-D）
        /// </summary>
        Down,
        /// <summary>
        /// 下载并安装（-ID）
        /// </summary>
        InsetAndDown,
    }

    /// <summary>
    /// 参数是文件路径还是字符串
    /// </summary>
    public enum IsFileOrString
    {
        IsFile,
        IsString,
    }
}
