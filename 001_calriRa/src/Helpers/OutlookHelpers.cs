using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using calriRa.Core;
using Exception = System.Exception;

namespace calriRa.Helpers
{
    /// <summary>
    /// Access to Outlook's active window, items, folders and MAPI properties. Every COM object that
    /// is returned belongs to the caller, which releases it.
    /// </summary>
    public static class OutlookHelpers
    {
        /// <summary>
        /// Outlook's version as used in the registry, e.g. "16.0" of "16.0.0.17928".
        /// </summary>
        public static string RegVersion
        {
            get
            {
                string[] parts = Globals.OlApp.Version.Split('.');
                return parts[0] + "." + parts[1];
            }
        }

        /// <summary>
        /// The inline response when the active window is an explorer, the item when it is an
        /// inspector; null when that is no mail.
        /// </summary>
        public static MailItem GetActiveMailItem()
        {
            return GetActiveItem() as MailItem;
        }

        public static AppointmentItem GetActiveAppointmentItem()
        {
            return GetActiveItem() as AppointmentItem;
        }

        private static object GetActiveItem()
        {
            object item = null;
            object window = Globals.OlApp.ActiveWindow();
            if (window is Explorer explorer)
                item = explorer.ActiveInlineResponse;
            else if (window is Inspector inspector)
                item = inspector.CurrentItem;
            Release(window);
            return item;
        }

        /// <summary>
        /// True when the active window is an explorer with an inline response open.
        /// </summary>
        public static bool IsInlineResponseActive()
        {
            object window = Globals.OlApp.ActiveWindow();
            object item = (window as Explorer)?.ActiveInlineResponse;
            Release(item);
            Release(window);
            return item != null;
        }

        /// <summary>
        /// The selection of the active explorer, or the item of the active inspector.
        /// </summary>
        public static List<object> GetSelectedItems()
        {
            var items = new List<object>();
            object window = Globals.OlApp.ActiveWindow();
            if (window is Explorer explorer)
            {
                Selection selection = explorer.Selection;
                // Outlook collections are 1-based.
                for (int i = 1; i <= selection.Count; i++)
                {
                    items.Add(selection[i]);
                }
                Release(selection);
            }
            else if (window is Inspector inspector)
            {
                items.Add(inspector.CurrentItem);
            }
            Release(window);
            return items;
        }

        /// <summary>
        /// Null when the entry id does not resolve, e.g. for a deleted folder.
        /// </summary>
        public static Folder GetFolderFromID(string entryId, string storeId = null)
        {
            try
            {
                return Globals.NameSpace.GetFolderFromID(entryId, storeId);
            }
            catch (Exception ex)
            {
                UiHelpers.LogError(ex);
                return null;
            }
        }

        /// <summary>
        /// Folder paths escape characters of folder names, e.g. "%5C" for '\'.
        /// </summary>
        public static string DecodePath(string folderPath)
        {
            return Uri.UnescapeDataString(folderPath);
        }

        public static IWin32Window GetActiveIWin32Window()
        {
            object window = null;
            try
            {
                window = Globals.OlApp.ActiveWindow();
                if (window is IOleWindow oleWindow) return new NativeWindowHandle(oleWindow.GetWindow());
            }
            catch (Exception ex)
            {
                UiHelpers.LogError(ex);
            }
            finally
            {
                Release(window);
            }
            return null;
        }

        public static string GetStringProperty(Recipient recipient, string schema)
        {
            PropertyAccessor accessor = recipient.PropertyAccessor;
            try
            {
                return accessor.GetProperty(schema) as string;
            }
            catch (COMException)
            {
                // The property is not set.
                return null;
            }
            finally
            {
                Release(accessor);
            }
        }

        public static bool GetBoolProperty(MailItem mailItem, string schema)
        {
            return GetBoolProperty(mailItem, schema, false) ?? false;
        }

        /// <summary>
        /// The flag's value, or defaultValue when the item does not have it.
        /// </summary>
        public static bool? GetBoolProperty(MailItem mailItem, string schema, bool? defaultValue)
        {
            PropertyAccessor accessor = mailItem.PropertyAccessor;
            try
            {
                return Convert.ToBoolean(accessor.GetProperty(schema));
            }
            catch (COMException)
            {
                return defaultValue;
            }
            finally
            {
                Release(accessor);
            }
        }

        public static void SetBoolProperty(MailItem mailItem, string schema, bool value)
        {
            PropertyAccessor accessor = mailItem.PropertyAccessor;
            try
            {
                accessor.SetProperty(schema, value);
            }
            finally
            {
                Release(accessor);
            }
        }

        public static void ToggleBoolProperty(MailItem mailItem, string schema)
        {
            SetBoolProperty(mailItem, schema, !GetBoolProperty(mailItem, schema));
        }

        public static void DeleteProperty(MailItem mailItem, string schema)
        {
            PropertyAccessor accessor = mailItem.PropertyAccessor;
            try
            {
                accessor.DeleteProperty(schema);
            }
            catch (COMException)
            {
                // The property was not set.
            }
            finally
            {
                Release(accessor);
            }
        }

        /// <summary>
        /// A property set through the PropertyAccessor does not mark an open draft as changed, so
        /// Outlook would not save it; setting the subject again does.
        /// </summary>
        public static void InvalidateDraft(MailItem mailItem)
        {
            mailItem.Subject = mailItem.Subject;
        }

        /// <summary>
        /// Creates a mail and shows it to the user, who sends it.
        /// </summary>
        public static void CreateOutlookMessage(string to, string subject, string body, List<string> attachments, string cc)
        {
            MailItem mailItem = Globals.OlApp.CreateItem(OlItemType.olMailItem);
            Attachments mailAttachments = null;
            try
            {
                mailItem.To = to;
                mailItem.CC = cc;
                mailItem.Subject = subject;
                mailItem.Body = body;
                mailAttachments = mailItem.Attachments;
                foreach (string file in attachments)
                {
                    Release(mailAttachments.Add(file));
                }
                mailItem.Display(false);
            }
            finally
            {
                Release(mailAttachments);
                Release(mailItem);
            }
        }

        /// <summary>
        /// Releases an Outlook object at once; an object that is not a COM object needs no release.
        /// </summary>
        public static void Release(object comObject)
        {
            if (comObject != null && Marshal.IsComObject(comObject)) Marshal.ReleaseComObject(comObject);
        }

        [ComImport, Guid("00000114-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IOleWindow
        {
            IntPtr GetWindow();
            void ContextSensitiveHelp(bool fEnterMode);
        }

        private class NativeWindowHandle : IWin32Window
        {
            public IntPtr Handle { get; private set; }

            public NativeWindowHandle(IntPtr handle)
            {
                Handle = handle;
            }
        }
    }
}
