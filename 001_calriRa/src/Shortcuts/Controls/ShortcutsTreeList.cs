/*
 * A TreeList that replaces the standard find panel with its own subclass, whose padding and
 * spacing are zeroed and whose height is fitted closely to the search box.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using System.Windows.Forms;

namespace calriRa.Shortcuts.Controls
{
    public class ShortcutsTreeList : TreeList
    {
        public ShortcutsTreeList()
            : base()
        {
        }

        protected override DevExpress.Utils.IFindPanel CreateFindPanelCore()
        {
            // The override hands the standard find panel's place to the subclass below, passing
            // null for its properties.
            return new ShortcutsFindControl(this, null);
        }
    }

    public class ShortcutsFindControl : FindControl
    {
        public ShortcutsFindControl(TreeList client, object properties)
            : base(client, properties)
        {
            // Configure padding settings
            lciFind.Padding = new DevExpress.XtraLayout.Utils.Padding(0);
            lciFind.Spacing = new DevExpress.XtraLayout.Utils.Padding(0);
            lcGroupMain.Padding = new DevExpress.XtraLayout.Utils.Padding(0);
            lcGroupMain.Spacing = new DevExpress.XtraLayout.Utils.Padding(0);
            Padding = new System.Windows.Forms.Padding(1, 1, 0, 2);

            // Configure height
            Height = FindEdit.Height + 5;
        }
    }
}
