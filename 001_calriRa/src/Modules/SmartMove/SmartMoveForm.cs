using System.Collections.Generic;
using System.Windows.Forms;
using calriRa.Helpers;
using calriRa.Modules.SmartGoTo;

namespace calriRa.Modules.SmartMove
{
    /// <summary>
    /// The folder picker for moving items: OK moves them to the chosen folder, or, for a mail that
    /// is being sent, makes it the folder that keeps the sent copy. Cancel gives
    /// DialogResult.Cancel and leaves the items as they are.
    /// </summary>
    public class SmartMoveForm : SmartGoToForm
    {
        private readonly List<object> items;
        private readonly bool sending;

        public SmartMoveForm(List<object> items, bool sending)
            : base(true)
        {
            this.items = items;
            this.sending = sending;
            Text = resources.GetString("SmartMoveForm_Title");
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            if (SelectedFolder == null) return;

            foreach (dynamic item in items)
            {
                if (sending)
                    item.SaveSentMessageFolder = SelectedFolder;
                else
                    item.Move(SelectedFolder);
            }
            OutlookHelpers.Release(SelectedFolder);
        }
    }
}
