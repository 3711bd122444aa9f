/*
 * Contract for the catalogue state service: it holds the current material, exposes update and
 * audit permissions, reads and changes catalogue nodes, their entity data and key frames, and
 * records pass or return audit decisions through an AuditCenter.
 */
using System.Collections.Generic;
using Mam;
using Mam.Entity;
using Mam.EntityTransfer;

namespace MamClient2.CatalogueAuditPart
{
    /// <summary>编目状态服务
    /// </summary>
    public interface ICatalogStateService
    {
        bool EnableUpdate { get; }
        bool EnableAudit { get; }

        void SetMaterial(Material mat);

        void SubmitCatalogue();

        Material Mat { get; }

        //应用程序当前编目状态
        bool CanUpdate { get; }
        bool CanAudit { get; }

        /// <summary>
        /// Each entry pairs a catalogue node with its entity data, which is typed only as object,
        /// matching UpdateNodeEntityData.
        /// </summary>
        ICollection<KeyValuePair<MamCatalogNode, object>> GetAllNodes(int matId);

        KeyValuePair<MamCatalogNode, object> AddNode(MamCatalogNode node);

        int DelNode(int nodeId);

        void UpdateNode(MamCatalogNode node);

        void UpdateNodeEntityData(int nodeId, object nodeData);

        ICollection<MamKeyFrame> GetNodeKeyFrames(int cataNodeId);

        MamKeyFrame AddKeyFrame(int matId, int nodeId, double posi, string name, System.Drawing.Image img);

        bool DelKeyFrame(int keyFrameId);

        void UpdateKeyFrame(MamKeyFrame keyFrame);

        //审核器
        AuditCenter AuditCenter { get; }

        void Pass(string msg);
        /// <summary>
        /// Unlike Pass, returning a catalogue also takes an ActionNodeType along with the message.
        /// </summary>
        void Unpass(string msg, ActionNodeType nodeType);
    }
}
