namespace MamClient2.CatalogueAuditPart
{
    /// <summary>编目批注状态监听器
    /// </summary>
    public interface IMarkLabelStateListener
    {
        //清除所有编目批注标记
        void Clear();

        /// <summary>显示编目批注的批量数据
        /// </summary>
        /// <param name="pack"></param>
        void Display(CataAuditDataPackage pack);
    }
}
