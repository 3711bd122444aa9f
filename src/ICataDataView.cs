/*
 * Contract for a view that shows one catalogue node's data, with a read-only switch and saving of
 * unsaved edits.
 */
using Mam.EntityTransfer;

namespace MamClient2.CatalogueAuditPart
{
    public interface ICataDataView
    {
        void Clear();
        IMarkLabelContainer Display(CataTreeNode node);

        bool Readonly { get; set; }

        bool IsModified { get; }

        bool SaveAllModifiedNodes();

        void DeleteNode(int nodeId);
    }
}
