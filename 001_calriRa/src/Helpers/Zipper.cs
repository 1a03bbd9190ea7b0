/*
 * Packs files into a zip archive and extracts archives again, showing one shared progress window
 * that each operation fills, then hides and resets. Zip stores files uncompressed and reports
 * progress through the save event. Unzip overwrites existing files but extracts only entries whose
 * resolved path stays inside the target folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;

using System.Windows;
using calriRa.Forms;

namespace calriRa.Helpers
{
    public class Zipper
    {
        private Forms.Progress progress = new Forms.Progress(false);

        static System.Resources.ResourceManager resources = Resources.Helpers.Zipper.ResourceManager;

        public Zipper()
        {

        }

        public void Zip(string path, IEnumerable<string> files, string baseFolder = null)
        {
            progress.Heading = resources.GetString("Progress_Heading_Zip");
            progress.Title = resources.GetString("Progress_Title");
            progress.Info = "";
            progress.Show();
            progress.Refresh();


            using (ZipFile zip = new ZipFile())
            {
                zip.CompressionLevel = Ionic.Zlib.CompressionLevel.None;
                zip.SaveProgress += zip_SaveProgress;
                foreach (var item in files)
                {
                    // The entry folder is the file's directory with the trimmed base folder
                    // removed, e.g. C:\data\sub\a.xml with base C:\data\ is stored under \sub;
                    // without a base every file goes to the archive root.
                    if (baseFolder != null) zip.AddFile(item, Path.GetDirectoryName(item).Replace(baseFolder.TrimEnd('\\'), ""));
                    else zip.AddFile(item, "");
                }
                zip.Save(path);
            }
            progress.Hide();
            progress.ResetProgressBar();
        }

        public void Unzip(string zipPath, string baseFolder)
        {
            using (ZipFile zip = ZipFile.Read(zipPath))
            {
                progress.Heading = resources.GetString("Progress_Heading_Unzip");
                progress.Title = resources.GetString("Progress_Title");
                progress.Info = "";
                progress.Show();
                progress.Refresh();

                // The root always ends in a separator, so the prefix test cannot accept a sibling
                // folder such as C:\data2 for C:\data.
                string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;

                int i = 0;
                foreach (var item in zip)
                {
                    if (IsInsideFolder(root, item.FileName))
                        item.Extract(baseFolder, ExtractExistingFileAction.OverwriteSilently);
                    i++;
                    // Integer percentage: after 1 of 3 entries, 100 / 3 gives 33.
                    progress.SetPercentage((i * 100 / zip.Count), null);
                }

                progress.Hide();
                progress.ResetProgressBar();
            }
        }

        private static bool IsInsideFolder(string root, string entryName)
        {
            string target = Path.GetFullPath(Path.Combine(root, entryName));
            // The second test admits an entry that resolves to the root folder itself, whose full
            // path lacks the trailing separator.
            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase)
                || string.Equals(target + Path.DirectorySeparatorChar, root, StringComparison.OrdinalIgnoreCase);
        }

        void zip_SaveProgress(object sender, SaveProgressEventArgs e)
        {
            if (e.EventType == ZipProgressEventType.Saving_AfterWriteEntry)
            {
                progress.SetPercentage(e.EntriesSaved * 100 / e.EntriesTotal, null);
            }
        }
    }
}
