/*
 * Lets the user pick a folder in a dialog and switches the active Outlook explorer to it. Execute
 * routes the "ToFolder" id to ToFolder, which shows SmartGoToForm owned by the active window,
 * applies the chosen folder on OK, logs any exception and finally releases the COM references it
 * took.
 */
using System;
using calriRa.Core;
using calriRa.Helpers;
using Microsoft.Office.Interop.Outlook;

namespace calriRa.Modules.SmartGoTo
{
    public class SmartGoTo : Module
    {
        public override void Execute(string id, object sender, string tag)
        {
            // Any id other than "ToFolder" matches no case and does nothing.
            switch (id)
            {
                case "ToFolder":
                    ToFolder();
                    break;
            }
        }

        private void ToFolder()
        {
            Folder selectedFolder = null;
            dynamic window = null;
            try
            {
                window = Globals.OlApp.ActiveWindow();
                var explorer = window as Explorer;
                // Any other kind of window ends the command here, and the finally block still
                // releases the window reference.
                if (explorer == null)
                    return;

                using (var f = new SmartGoToForm(false))
                {
                    // Any result other than OK, such as Cancel, returns without changing the
                    // current folder.
                    if (f.ShowDialog(OutlookHelpers.GetActiveIWin32Window()) != System.Windows.Forms.DialogResult.OK)
                        return;

                    selectedFolder = f.SelectedFolder;
                    explorer.CurrentFolder = selectedFolder;
                }
            }
            catch (System.Exception ex)
            {
                UiHelpers.LogError(ex);
            }
            finally
            {
                // The explorer is the window reference cast, so releasing window covers it. The
                // null checks cover early returns and failures that happen before either variable
                // is set.
                if (selectedFolder != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(selectedFolder);
                if (window != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(window);
            }
        }
    }
}
