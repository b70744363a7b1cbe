namespace Update.Manager
{
    /// <summary>
    /// 更新文件信息（UpdateInfo.xml 中的一项）
    /// </summary>
    public class FInfo
    {
        /// <summary>
        /// 相对于程序目录的路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 文件的MD5
        /// </summary>
        public string MD5 { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }
    }
}
