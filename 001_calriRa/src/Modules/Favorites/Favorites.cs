/*
 * Keeps one remembered favorites folder that selected items can be moved to or that the explorer
 * can jump to. The folder is stored in settings as its EntryID. GetFavoritesFolder resolves that
 * ID, and when none is stored or it gives no folder, it asks the user through SmartGoToForm and
 * stores the pick, so the first move or go-to also sets the favorite. SelectFavoritesFolder always
 * asks and overwrites the stored choice.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using calriRa.Core;
using calriRa.Helpers;
using calriRa.Model;
using calriRa.Modules.SmartGoTo;
using calriRa.Ribbon;
using Exception = System.Exception;

namespace calriRa.Modules.Favorites
{
    public class Favorites : Module
    {
        public override void Execute(string id, object sender, string tag)
        {
            switch (id)
            {
                case "MoveToFavorites":
                    MoveToFavorites();
                    break;

                case "GoToFavorites":
                    GoToFavorites();
                    break;

                case "SelectFavoritesFolder":
                    SelectFavoritesFolder();
                    break;
            }
        }

        /// <summary>
        /// Switches the active explorer to the favorites folder; when the active window is an
        /// inspector nothing changes. Errors here are reported as warnings rather than only logged.
        /// </summary>
        private void GoToFavorites()
        {
            Folder folder = null;
            object explorerOrInspector = null;

            try
            {
                folder = GetFavoritesFolder();

                if (folder != null)
                {
                    explorerOrInspector = Globals.OlApp.ActiveWindow();

                    if (explorerOrInspector is Explorer explorer)
                    {
                        explorer.CurrentFolder = folder;
                    }
                }
            }
            catch (Exception ex)
            {
                UiHelpers.ReportError(ex, System.Diagnostics.EventLogEntryType.Warning);
            }
            finally
            {
                if (explorerOrInspector != null)
                {
                    Marshal.ReleaseComObject(explorerOrInspector);
                }

                if (folder != null)
                {
                    Marshal.ReleaseComObject(folder);
                }
            }
        }

        /// <summary>
        /// Moves the selected items to the favorites folder. It refuses while an inline reply is
        /// open or when nothing is selected, and if the folder prompt gives no folder, nothing is
        /// moved.
        /// </summary>
        private void MoveToFavorites()
        {
            if (OutlookHelpers.IsInlineResponseActive())
            {
                UiHelpers.ShowInformation(ResourceManager.GetString("MoveToFavorites_InlineResponse"));
                return;
            }

            List<object> items = null;
            Folder folder = null;

            try
            {
                items = OutlookHelpers.GetSelectedItems();

                if (items.Count == 0)
                {
                    UiHelpers.ShowInformation(ResourceManager.GetString("MoveToFavorites_InvalidSelection"));
                    return;
                }

                folder = GetFavoritesFolder();

                if (folder != null)
                {
                    // markAsReadUponMoving defaults to true. Each item is then marked read before
                    // its move, and an item that cannot be marked is still moved.
                    bool markAsRead = Settings.Read("markAsReadUponMoving", true);

                    foreach (dynamic item in items)
                    {
                        if (markAsRead)
                        {
                            try
                            {
                                item.UnRead = false;
                            }
                            catch { }
                        }

                        try
                        {
                            // A COMException with this one error code ends only this item's move,
                            // so the loop goes on with the remaining items. Other errors leave the
                            // loop and are logged below.
                            item.Move(folder);
                        }
                        catch (COMException ex) when (ex.ErrorCode == -2147352567)
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UiHelpers.LogError(ex);
            }
            finally
            {
                if (folder != null)
                {
                    Marshal.ReleaseComObject(folder);
                }

                if (items != null)
                {
                    // Each selected item is released here, whether or not it was moved.
                    foreach (object item in items)
                    {
                        Marshal.ReleaseComObject(item);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the user closes the picker without choosing, and callers then do
        /// nothing. The caller releases the returned folder.
        /// </summary>
        private Folder GetFavoritesFolder()
        {
            string folderID = Settings.Read("favoritesFolder", defaultValue: null);
            Folder folder = null;

            if (!string.IsNullOrWhiteSpace(folderID))
            {
                folder = OutlookHelpers.GetFolderFromID(folderID);
            }

            if (folder == null)
            {
                using (var smartGoToForm = new SmartGoToForm(useWriteFilter: true))
                {
                    smartGoToForm.ShowDialog(OutlookHelpers.GetActiveIWin32Window());
                    folder = smartGoToForm.SelectedFolder;

                    if (folder != null) Settings.Write("favoritesFolder", folder.EntryID);
                }
            }

            return folder;
        }

        /// <summary>
        /// Replaces the stored favorite with the user's pick; closing the picker without a choice
        /// keeps the previous setting.
        /// </summary>
        private void SelectFavoritesFolder()
        {
            using (var smartGoToForm = new SmartGoToForm(useWriteFilter: true))
            {
                smartGoToForm.ShowDialog(OutlookHelpers.GetActiveIWin32Window());
                Folder folder = smartGoToForm.SelectedFolder;

                if (folder != null)
                {
                    Settings.Write("favoritesFolder", folder.EntryID);
                    Marshal.ReleaseComObject(folder);
                }
            }
        }
    }
}
