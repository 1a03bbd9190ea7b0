using calriRa.Core;
using calriRa.Helpers;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using static calriRa.Core.Globals;
using static calriRa.Core.Settings;
using static calriRa.Helpers.OutlookHelpers;
using static calriRa.Helpers.UiHelpers;

namespace calriRa.Modules.Recent
{
	/// <summary>
	/// Moves selected items into a configured folder, or shows that folder. The folder is
	/// identified by a stored entry ID.
	/// </summary>
	public class Recent : Module
	{
		#region Overrides

		public override void Execute(string id, object sender, string tag)
		{
			switch (id)
			{
				case "MoveToRecent": MoveToRecent(); break;
				case "GoToRecent":
					GoToRecent();
					break;
			}
		}

		#endregion

		#region Module Methods

		private void GoToRecent()
		{
			Folder recentFolder = null;
			object activeWindow = null;

			try
			{
				recentFolder = GetRecentFolder();

				if (recentFolder != null)
				{
					activeWindow = OlApp.ActiveWindow();

					// Navigation is only possible from the main window. When a message window is
					// active, nothing happens.
					if (activeWindow is Explorer explorer)
					{
						explorer.CurrentFolder = recentFolder;
					}
				}
			}
			catch (System.Exception ex)
			{
				calriRa.Helpers.UiHelpers.ReportError(ex, EventLogEntryType.Warning);
			}
			finally
			{
				if (activeWindow != null) Marshal.ReleaseComObject(activeWindow);
				if (recentFolder != null) Marshal.ReleaseComObject(recentFolder);
			}
		}

		private void MoveToRecent()
		{
			// Checked first because moving items while an inline reply is open is refused, with a
			// message shown to the user.
			if (IsInlineResponseActive())
			{
				calriRa.Helpers.UiHelpers.ShowInformation(ResourceManager.GetString("MoveToRecent_InlineResponse"), false);
				return;
			}

			List<object> selectedItems = null;
			Folder recentFolder = null;

			try
			{
				// Get what's selected

				selectedItems = GetSelectedItems();

				if (selectedItems.Count == 0)
				{
					calriRa.Helpers.UiHelpers.ShowInformation(ResourceManager.GetString("MoveToRecent_InvalidSelection"), false);
					return;
				}

				// Check if we actually have an ID for the Recent folder
				// or the user doesn't have it

				recentFolder = GetRecentFolder();

				if (recentFolder == null)
				{
					calriRa.Helpers.UiHelpers.ShowInformation(ResourceManager.GetString("MoveToRecent_NotFound"), false);
					return;
				}

				// The folder path is shown in the confirmation. Choosing No returns without
				// touching the items.
				if (AskQuestion(string.Format(ResourceManager.GetString("MoveToRecent_Confirm"), DecodePath(recentFolder.FolderPath)), MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
				{
					bool markAsRead = Read("markAsReadUponMoving", true);

					// Each item is handled on its own, so one failed move does not stop the rest.
					foreach (dynamic item in selectedItems)
					{
						// If we want to mark as read, then do it here
						if (markAsRead)
						{
							// The item is marked read before moving, because afterwards the
							// reference may no longer refer to the item in its new folder.
							try { item.UnRead = false; } catch { /* not all items support this property */ }
						}

						try
						{
							item.Move(recentFolder);
						}
						catch (COMException ex) when (ex.ErrorCode == -2147352567 /* 0x80020009 */ )
						{
							// Cancelled after the user ignored to move a moved MeetingItem, or pressed the
							// cancel button while copying items to another folder.
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				LogError(ex);
			}
			finally
			{
				if (recentFolder != null) Marshal.ReleaseComObject(recentFolder);

				// This runs even after early returns, so every selected COM item is released.
				if (selectedItems != null)
				{
					foreach (dynamic item in selectedItems)
					{
						Marshal.ReleaseComObject(item);
					}
				}
			}
		}

		/// <summary>
		/// Gets the Recent folder based on the entry ID if it exists.
		/// </summary>
		private Folder GetRecentFolder()
		{
			string entryId = RecentFolderEntryID;
			Folder recentFolder = null;

			// An empty or whitespace ID means no folder is configured, and callers treat null as
			// "not found".
			if (!string.IsNullOrWhiteSpace(entryId))
			{
				recentFolder = GetFolderFromID(entryId, null);
			}

			return recentFolder;
		}
		#endregion


	}
}
