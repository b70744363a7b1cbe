namespace DalviTra.PPTParse
{
    /// <summary>
    /// PPT解析的状态
    /// </summary>
    public enum PPTParseStatus
    {
        /// <summary>
        /// 没有在解析
        /// </summary>
        NotBegin,

        /// <summary>
        /// 正在解析
        /// </summary>
        Started,

        /// <summary>
        /// 正在取消，解析结果作废
        /// </summary>
        Cancling,
    }
}
