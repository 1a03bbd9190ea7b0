/*
 * Backs up the user data folder into a zip archive and restores it from one, chosen by the command
 * id passed to Execute. Each command opens a file dialog whose FileOk handler does the real work
 * before the dialog closes. The handler marks success by setting the dialog's Tag to true, and the
 * caller reads Tag after ShowDialog returns OK to pick a success or error message. Restore moves
 * the current user folder aside to a timestamped sibling, extracts the archive in its place and
 * reinitializes settings. If that fails, it tries to put the old folder back.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using calriRa.Core;
using calriRa.Helpers;
using Ionic.Zip;

namespace calriRa.Modules.Backup
{
    public class Backup : Module
    {
        private readonly ResourceManager resources = new ResourceManager(typeof(Resources.Modules.Backup.Backup));

        public Backup()
        {
            AllowUnlicensed = true;
            AllowShortcuts = false;
        }

        public override void Execute(string id, object sender, string tag)
        {
            // Ids other than the two handled here are silently ignored.
            switch (id)
            {
                case "BackupUserData":
                    BackupUserData();
                    break;
                case "RestoreUserData":
                    RestoreUserData();
                    break;
            }
        }

        private void BackupUserData()
        {
            using (SaveFileDialog file = new SaveFileDialog())
            {
                file.CheckPathExists = true;
                file.ValidateNames = true;
                file.DefaultExt = @"zip";
                // The timestamp is formatted with the invariant culture so the suggested name does
                // not vary by locale; the format string supplies the user name as {0} and the
                // timestamp as {1}.
                file.FileName = string.Format(resources.GetString("BackupUserData_FileName"), Environment.UserName, DateTime.Now.ToString("yyMMdd_HHmmss", CultureInfo.InvariantCulture));
                // FileOk runs after the user confirms but before the dialog closes, so the zip is
                // written while the dialog is still open.
                file.FileOk += SaveFileDialog_FileOk;
                file.Filter = resources.GetString("BackupUserData_Filter");
                file.Title = resources.GetString("BackupUserData_Title");
                if (file.ShowDialog() != DialogResult.OK) return;

                // Tag is set only when zipping succeeds. The handler never sets e.Cancel, so
                // ShowDialog still returns OK after a failed zip, and only Tag tells the two
                // outcomes apart.
                if (file.Tag is bool)
                    UiHelpers.ShowInformation(string.Format(resources.GetString("BackupUserData_Success"), file.FileName), false);
                else
                    UiHelpers.ShowError(resources.GetString("BackupUserData_Error"), FormLocation.NearCursor);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We are in an event handler")]
        private void SaveFileDialog_FileOk(object sender, CancelEventArgs e)
        {
            SaveFileDialog file = (SaveFileDialog)sender;
            try
            {
                Zipper zipper = new Zipper();
                // Every file in every subfolder of Paths.User is included.
                zipper.Zip(file.FileName, Directory.EnumerateFiles(Paths.User, "*", SearchOption.AllDirectories), Paths.User);
                file.Tag = true;
            }
            catch (Exception ex)
            {
                // The error is only logged here; Tag stays unset, so BackupUserData shows the
                // error message.
                UiHelpers.LogError(ex);
            }
        }

        private void RestoreUserData()
        {
            using (OpenFileDialog file = new OpenFileDialog())
            {
                file.CheckFileExists = true;
                file.CheckPathExists = true;
                file.DefaultExt = @"zip";
                file.FileOk += OpenFileDialog_FileOk;
                file.Filter = resources.GetString("BackupUserData_Filter");
                file.Multiselect = false;
                file.ShowReadOnly = false;
                file.Title = resources.GetString("RestoreUserData_Title");
                if (file.ShowDialog() != DialogResult.OK) return;

                if (file.Tag is bool)
                    UiHelpers.ShowInformation(string.Format(resources.GetString("RestoreUserData_Success"), file.FileName), false);
                else
                    UiHelpers.ShowError(resources.GetString("RestoreUserData_Error"), FormLocation.NearCursor);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We are in an event handler")]
        private void OpenFileDialog_FileOk(object sender, CancelEventArgs e)
        {
            OpenFileDialog file = (OpenFileDialog)sender;
            // A trailing backslash is trimmed so the aside copy becomes a sibling rather than a
            // child, e.g. C:\Data\User\ becomes C:\Data\User_ followed by the timestamp.
            string path = Paths.User.TrimEnd('\\') + DateTime.Now.ToString(@"_yyMMdd_HHmmss", CultureInfo.InvariantCulture);
            try
            {
                using (ZipFile zip = ZipFile.Read(file.FileName))
                {
                    // An archive without User.xml is rejected before anything on disk changes; Tag
                    // stays unset, so the error message is shown.
                    if (!zip.ContainsEntry(@"User.xml")) return;

                    // Moving the folder aside lets extraction start from an empty location and
                    // keeps the old data as a rollback copy; on success that copy is left in
                    // place.
                    Directory.Move(Paths.User, path);
                    zip.ExtractAll(Paths.User);
                    // Settings are reinitialized only after extraction has finished without
                    // throwing.
                    Settings.Initialize(true);
                    file.Tag = true;
                }
            }
            catch (Exception ex)
            {
                UiHelpers.LogError(ex);
                // Rollback is attempted only if the move happened. It deletes any partly extracted
                // folder, then moves the copy back; if the delete fails, the move back is skipped
                // and the copy remains.
                if (Directory.Exists(path))
                {
                    UiHelpers.LogError(@"Trying to roll back...");
                    try
                    {
                        Directory.Delete(Paths.User, true);
                        try
                        {
                            Directory.Move(path, Paths.User);
                        }
                        catch (Exception ex2)
                        {
                            UiHelpers.LogError(@"Could not move " + path + @" to " + Paths.User);
                            UiHelpers.LogError(ex2);
                        }
                    }
                    catch (Exception ex2)
                    {
                        UiHelpers.LogError(@"Could not delete " + Paths.User);
                        UiHelpers.LogError(ex2);
                    }
                }
            }
        }
    }
}
