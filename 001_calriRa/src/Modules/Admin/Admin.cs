/*
 * Maps admin command ids to actions that open the error log, email a zipped copy of it as an
 * Outlook attachment, or open the logs, program, temp or user folder in Explorer. Ids that are not
 * listed fall through the default case and do nothing. Both log actions catch their own
 * exceptions, log them and show a localized warning.
 */
using calriRa.Core;
using calriRa.Helpers;
using Ionic.Zip;
using Ionic.Zlib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace calriRa.Modules.Admin
{
    public class Admin : Module
    {
        public Admin()
        {
            AllowUnlicensed = true;
            AllowShortcuts = false;
        }

        public override void Execute(string id, object sender, string tag)
        {
            switch (id)
            {
                case "OpenErrorLog":
                    OpenErrorLog();
                    break;

                case "EmailErrorLog":
                    EmailErrorLog();
                    break;

                case "OpenLogsFolder":
                    OpenFolder(Paths.Logs);
                    break;

                case "OpenProgramFolder":
                    OpenFolder(Paths.Program);
                    break;

                case "OpenTempFolder":
                    OpenFolder(Paths.Temp);
                    break;

                case "OpenUserFolder":
                    OpenFolder(Paths.User);
                    break;

                default:
                    break;
            }
        }

        private void OpenFolder(string path)
        {
            Process.Start("explorer.exe", path);
        }

        private void EmailErrorLog()
        {
            // Checked first so that a missing log gets its own not-found warning rather than the
            // generic email error.
            if (!File.Exists(Paths.ErrorLog))
            {
                Helpers.UiHelpers.ShowWarning(ResourceManager.GetString("ErrorLog_NotFound"));
                return;
            }

            try
            {
                // The hashUserName setting, read with a default of false, chooses whether the
                // hashed or the plain licensed user name goes into the zip name.
                string username = Settings.Read("hashUserName", false) ? LicenseManager.HashedUserName : LicenseManager.UserName;

                // The zip path is the log path with ".txt" replaced by a user and timestamp
                // suffix. For example, ErrorLog.txt for user u1 at 14:05:09 becomes
                // ErrorLog_u1_<yyMMdd>_140509.zip. The invariant culture keeps the timestamp
                // digits the same on every locale.
                string zipFile = Paths.ErrorLog.Replace(".txt", "_" + username + "_" + DateTime.Now.ToString("yyMMdd_HHmmss", System.Globalization.CultureInfo.InvariantCulture) + ".zip");

                using (ZipFile zip = new ZipFile(zipFile))
                {
                    zip.CompressionLevel = CompressionLevel.Level9;

                    // An empty archive directory puts the log at the zip root instead of
                    // recreating its folder path inside the archive.
                    zip.AddFile(Paths.ErrorLog, "");

                    // Saving inside the using block writes the archive to disk before it is
                    // attached.
                    zip.Save();
                }

                Helpers.OutlookHelpers.CreateOutlookMessage(
                     "support@vendor.example",
                     "Mail Tools - Error Log",
                     "",
                     new List<string>() { zipFile },
                     null
                    );

            }
            catch (Exception ex)
            {
                // A failure while zipping or creating the message is logged and shown to the user
                // as a single generic warning.
                UiHelpers.LogError(ex);
                UiHelpers.ShowWarning(ResourceManager.GetString("EmailErrorLog_Error"));
            }
        }

        private void OpenErrorLog()
        {
            try
            {
                // Starting a file path opens it in the application associated with it. A missing
                // file throws and is reported with the same not-found message that EmailErrorLog
                // uses.
                Process.Start(Paths.ErrorLog);
            }
            catch (Exception ex)
            {
                UiHelpers.LogError(ex);
                UiHelpers.ShowWarning(ResourceManager.GetString("ErrorLog_NotFound"));
            }
        }
    }
}
