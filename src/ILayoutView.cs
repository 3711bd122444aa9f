/*
 * Layout view contract: displays a material and shows or hides the audit command panel.
 */
using Mam.Entity;

namespace MamClient2.CatalogueAuditPart
{
    public interface ILayoutView
    {
        void Display(Material mat);
        bool AuditCommandPanelVisible { set; get; }
    }
}
