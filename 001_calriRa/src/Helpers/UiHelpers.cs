using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using calriRa.Core;

namespace calriRa.Helpers
{
    /// <summary>
    /// Where a message shows: centered on Outlook's active window, or next to the mouse cursor.
    /// </summary>
    public enum FormLocation
    {
        CenterOwner,
        NearCursor
    }

    /// <summary>
    /// Messages to the user and the error log (Paths.ErrorLog).
    /// </summary>
    public static class UiHelpers
    {
        private const string Caption = "Mail Tools";

        public static CultureInfo CurrentCulture => CultureInfo.CurrentUICulture;

        public static float Dpi
        {
            get
            {
                using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                {
                    return g.DpiX;
                }
            }
        }

        public static void LogError(Exception ex)
        {
            LogError(ex.ToString());
        }

        /// <summary>
        /// Appends a stamped line to the error log; a log that cannot be written is ignored.
        /// </summary>
        public static void LogError(string text)
        {
            try
            {
                Directory.CreateDirectory(Paths.Logs);
                File.AppendAllText(Paths.ErrorLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " " + text + Environment.NewLine);
            }
            catch { }
        }

        public static void ShowWarning(string text)
        {
            Show(text, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, FormLocation.CenterOwner);
        }

        public static void ShowInformation(string text, bool nearCursor = true)
        {
            Show(text, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, nearCursor ? FormLocation.NearCursor : FormLocation.CenterOwner);
        }

        public static void ShowError(string text, FormLocation location)
        {
            Show(text, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, location);
        }

        /// <summary>
        /// Logs the exception and shows its message, as a warning or as an error.
        /// </summary>
        public static void ReportError(Exception ex, EventLogEntryType type)
        {
            LogError(ex);
            Show(ex.Message, MessageBoxButtons.OK, type == EventLogEntryType.Error ? MessageBoxIcon.Error : MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, FormLocation.CenterOwner);
        }

        public static DialogResult AskQuestion(string text, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
        {
            return Show(text, buttons, MessageBoxIcon.Question, defaultButton, FormLocation.CenterOwner);
        }

        private static DialogResult Show(string text, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, FormLocation location)
        {
            if (location == FormLocation.CenterOwner)
                return MessageBox.Show(OutlookHelpers.GetActiveIWin32Window(), text, Caption, buttons, icon, defaultButton);

            // A message box centers on its owner, so a tiny owner at the cursor places it there.
            using (var owner = new Form { StartPosition = FormStartPosition.Manual, Location = Cursor.Position, Size = new Size(1, 1), FormBorderStyle = FormBorderStyle.None, ShowInTaskbar = false, Opacity = 0 })
            {
                owner.Show();
                return MessageBox.Show(owner, text, Caption, buttons, icon, defaultButton);
            }
        }
    }
}
