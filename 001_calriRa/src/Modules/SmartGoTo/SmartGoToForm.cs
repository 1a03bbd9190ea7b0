/*
 * The constructor walks every store's folder tree once and copies each folder's decoded path,
 * entry id and store id into plain entries, releasing every COM folder as it goes. Filter rebuilds
 * the list box from those entries each time the text changes. When the form closes with OK, the
 * selected entry is resolved back into a live Folder through its ids. Because of this, no Outlook
 * folder stays open while the form is shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using calriRa.Core;
using calriRa.Helpers;

namespace calriRa.Modules.SmartGoTo
{
    /// <summary>
    /// Folder picker: lists every folder of every store, filtered by the text the user types. OK,
    /// Enter or a double click picks the selected folder; SelectedFolder is null on cancel and
    /// belongs to the caller. With useWriteFilter only folders that take mail items are listed.
    /// </summary>
    public class SmartGoToForm : Form
    {
        protected static readonly ResourceManager resources = Resources.Modules.SmartGoTo.SmartGoTo.ResourceManager;

        private readonly TextBox filterBox = new TextBox { Dock = DockStyle.Top };
        private readonly ListBox folderList = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        /// <summary>
        /// Holds strings only, so filtering never touches Outlook.
        /// </summary>
        private readonly List<FolderEntry> folders = new List<FolderEntry>();

        public Folder SelectedFolder { get; private set; }

        public SmartGoToForm(bool useWriteFilter)
        {
            Text = resources.GetString("SmartGoToForm_Title");
            ClientSize = new Size(420, 360);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;

            var okButton = new Button { Text = resources.GetString("OK"), DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            var cancelButton = new Button { Text = resources.GetString("Cancel"), DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            var buttonPanel = new Panel { Dock = DockStyle.Bottom, Height = 28, Padding = new Padding(0, 4, 0, 0) };
            buttonPanel.Controls.Add(okButton);
            buttonPanel.Controls.Add(cancelButton);
            Controls.Add(folderList);
            Controls.Add(filterBox);
            Controls.Add(buttonPanel);
            AcceptButton = okButton;
            CancelButton = cancelButton;

            filterBox.TextChanged += (sender, e) => Filter();
            // Setting DialogResult closes a modal form, so a double click goes through
            // OnFormClosing just like the OK button.
            folderList.DoubleClick += (sender, e) => DialogResult = DialogResult.OK;

            // The walk is depth-first, so each parent is listed before its subfolders.
            AddFolders(Globals.NameSpace.Folders, useWriteFilter);
            Filter();
        }

        private void AddFolders(Folders parentFolders, bool useWriteFilter)
        {
            foreach (Folder folder in parentFolders)
            {
                // With the write filter, a folder that does not take mail is left out, but its
                // subfolders are still searched.
                if (!useWriteFilter || folder.DefaultItemType == OlItemType.olMailItem)
                    folders.Add(new FolderEntry(OutlookHelpers.DecodePath(folder.FolderPath), folder.EntryID, folder.StoreID));
                // Recursion happens before the release because it needs folder.Folders; the nested
                // call releases that collection itself.
                AddFolders(folder.Folders, useWriteFilter);
                OutlookHelpers.Release(folder);
            }
            OutlookHelpers.Release(parentFolders);
        }

        private void Filter()
        {
            folderList.BeginUpdate();
            folderList.Items.Clear();
            // Case-insensitive substring match, e.g. "inb" finds a path ending in "Inbox"; empty
            // text matches every folder, because IndexOf returns 0 for it.
            folderList.Items.AddRange(folders.Where(f => f.Path.IndexOf(filterBox.Text, StringComparison.OrdinalIgnoreCase) >= 0).ToArray());
            // The first match is preselected so that Enter picks it without using the mouse.
            if (folderList.Items.Count > 0) folderList.SelectedIndex = 0;
            folderList.EndUpdate();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                // GetFolderFromID logs the error and gives null when the ids no longer resolve,
                // which the next line turns into a cancel.
                if (folderList.SelectedItem is FolderEntry entry)
                    SelectedFolder = OutlookHelpers.GetFolderFromID(entry.EntryID, entry.StoreID);
                // OK without a folder is a cancel.
                if (SelectedFolder == null) DialogResult = DialogResult.Cancel;
            }
            base.OnFormClosing(e);
        }

        private class FolderEntry
        {
            public string Path { get; private set; }
            public string EntryID { get; private set; }
            public string StoreID { get; private set; }

            public FolderEntry(string path, string entryId, string storeId)
            {
                Path = path;
                EntryID = entryId;
                StoreID = storeId;
            }

            /// <summary>
            /// The list box shows each entry through ToString.
            /// </summary>
            public override string ToString()
            {
                return Path;
            }
        }
    }
}
