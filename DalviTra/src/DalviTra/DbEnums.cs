namespace DalviTra
{
    /// <summary>
    /// 查询时按回收状态筛选（值与 is_recycle 相同）
    /// </summary>
    public enum DbInEnum
    {
        /// <summary>不论是否在回收站</summary>
        All = -1,
        /// <summary>不在回收站</summary>
        NoRecycle = 0
    }

    /// <summary>
    /// 查询时取出的内容
    /// </summary>
    public enum DbOutEnum
    {
        /// <summary>全部信息</summary>
        All = 0,
        /// <summary>课件摘要（不含资源列表）</summary>
        PresentationAbstract = 1
    }

    /// <summary>
    /// 是否在回收站（is_recycle）
    /// </summary>
    public enum RecycleEnum
    {
        No = 0,
        Yes = 1
    }

    /// <summary>
    /// 课件是否已同步到网络（is_synchro）
    /// </summary>
    public enum PresentationSynchroEnum
    {
        NoSync = 0,
        IsSync = 1
    }
}
