namespace MamClient2.CatalogueAuditPart
{
    /// <summary>截取方式。
    /// </summary>
    public enum CaptureOption
    {
        /// <summary>按数量定量。
        /// </summary>
        Amount,

        /// <summary>按时间间隔定量。
        /// </summary>
        Interval
    }

    /// <summary>编目的模式。
    /// </summary>
    public enum CataAuditMode
    {
        /// <summary>没有初始化。
        /// </summary>
        None,

        /// <summary>显示历史编目数据。
        /// </summary>
        History,
        
        /// <summary>正常的编目审核模式。
        /// </summary>
        Audit
    }
}
