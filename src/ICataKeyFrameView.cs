using System.Collections.Generic;

namespace MamClient2.CatalogueAuditPart
{
    /// <summary>管理关键帧图像的界面接口。
    /// </summary>
    public interface ICataKeyframeView
    {
        /// <summary>清除管理的所有关键帧界面
        /// </summary>
        void Clear();

        /// <summary>显示关键帧卡片对象集合。
        /// </summary>
        /// <param name="cardList"></param>
        void Display(IEnumerable<KeyFrameBindCard> cardList);

        /// <summary>设置/获取只读状态。
        /// </summary>
        bool Readonly { get; set; }

        /// <summary>添加一个图像关键帧界面。
        /// </summary>
        /// <param name="card"></param>
        void Add(KeyFrameBindCard card);

        /// <summary>获取当前管理的所有关键帧界面。
        /// </summary>
        IEnumerable<KeyFrameBindCard> AllCards { get; }

        /// <summary>是否有编目数据被修改过。
        /// </summary>
        bool IsModified { get; }

        /// <summary>保存所有修改过的节点数据。
        /// </summary>
        bool SaveAllModifiedNodes();

        /// <summary>
        /// Starts editing the name of a keyframe card.
        /// </summary>
        void BeginNameEdit();

        /// <summary>
        /// Cards currently selected by the user; may be empty.
        /// </summary>
        IList<KeyFrameBindCard> SelectedCards { get; }

        /// <summary>
        /// Removes the card whose keyframe has the given id from the view.
        /// </summary>
        void Remove(int keyFrameId);
    }
}
