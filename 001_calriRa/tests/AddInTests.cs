using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using calriRa.Core;
using Ionic.Zip;
using OutlookHost;
using Xunit;

namespace calriRa.Tests
{
    public class AddInTests
    {
        [Fact]
        public void AddIn_ServesTheFourRibbonsWithLabels_AndDisposesOnDisconnection()
        {
            var addIn = TestHelpers.Connect();
            int controls = 0;
            foreach (string ribbonId in new[] { "Microsoft.Outlook.Explorer", "Microsoft.Outlook.Mail.Read", "Microsoft.Outlook.Mail.Compose", "Microsoft.Outlook.Appointment" })
            {
                var document = new XmlDocument();
                document.LoadXml(addIn.GetCustomUI(ribbonId));
                // Only the add-in's own controls are counted; built-in controls in the same XML
                // are skipped.
                foreach (XmlElement control in document.SelectNodes("//*[starts-with(@id, 'calriRa.')]"))
                {
                    Assert.NotEqual("", addIn.GetLabel(new RibbonControl { Id = control.GetAttribute("id") }));
                    controls++;
                }
            }

            Assert.True(controls > 20);
            // No two commands may share the same class, id and tag.
            Assert.Equal(Globals.AllCommands.Count, Globals.AllCommands.Select(c => c.Class + "." + c.Id + "_" + c.Tag).Distinct().Count());
            // Modules that map to null are left out. Ordinal sorting keeps the expected order
            // independent of culture.
            Assert.Equal(new[] { "Admin", "AppointmentTools", "Backup", "ComposeTools", "Favorites", "Recent", "SetLanguage", "SmartGoTo" },
                Globals.AllModules.Where(kv => kv.Value != null).Select(kv => kv.Key).OrderBy(k => k, StringComparer.Ordinal));

            TestHelpers.Disconnect(addIn);

            // Disconnection must clear every global, so the next Connect starts from nothing.
            Assert.Null(Globals.OlApp);
            Assert.Null(Globals.NameSpace);
            Assert.Null(Globals.Session);
        }

        [Fact]
        public void OnAction_Unlicensed_RunsAdminCommand_ThatOpensTheUserFolder()
        {
            string bin = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string explorer = Path.Combine(bin, "explorer.exe"), opened = Path.Combine(bin, "opened.txt");
            // The fake explorer.exe is a shell script that writes its first argument to
            // opened.txt. chmod makes it runnable, so this test needs a POSIX shell.
            File.WriteAllText(explorer, "#!/bin/sh\necho \"$1\" > '" + opened + "'\n");
            Process.Start("chmod", "+x " + explorer).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            // bin goes first on PATH so the fake explorer.exe is found before any other.
            Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + path);
            var addIn = TestHelpers.Connect();
            try
            {
                Assert.False(LicenseManager.LicenseValid);
                addIn.OnAction(new RibbonControl { Id = "calriRa.Admin.OpenUserFolder" });
                // The process runs on its own, so this polls for its output for at most 100 × 100
                // ms = 10 s.
                for (int i = 0; i < 100 && !File.Exists(opened); i++) Thread.Sleep(100);

                Assert.Equal(Paths.User, File.ReadAllText(opened).Trim());
            }
            finally
            {
                TestHelpers.Disconnect(addIn);
                // PATH is restored even when an assertion fails, so later tests do not start the
                // fake explorer.
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void OnAction_Unlicensed_RunsAdminCommand_ThatMailsTheZippedErrorLogToSupport()
        {
            // An error is logged first, so there is a log to zip.
            Helpers.UiHelpers.LogError("An error to send.");
            TextWriter output = Console.Out;
            var printed = new StringWriter();
            // The mail is read back from console output, so Console.Out is redirected here and
            // restored in finally.
            Console.SetOut(printed);
            var addIn = TestHelpers.Connect();
            try
            {
                var shown = TestHelpers.WithDialogs(() => addIn.OnAction(new RibbonControl { Id = "calriRa.Admin.EmailErrorLog" }));
                string[] mail = printed.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None);

                Assert.Empty(shown);
                Assert.Contains("To: support@vendor.example", mail);
                string zip = mail.Single(line => line.StartsWith("Attachment: ")).Substring("Attachment: ".Length);
                // The archive holds exactly one entry, named ErrorLog.txt.
                using (var file = ZipFile.Read(zip)) Assert.Equal("ErrorLog.txt", file.EntryFileNames.Single());
            }
            finally
            {
                Console.SetOut(output);
                TestHelpers.Disconnect(addIn);
            }
        }

        [Fact]
        public void OnAction_Unlicensed_TellsTheUser_AndDoesNotRunALicensedModule()
        {
            var addIn = TestHelpers.Connect();
            try
            {
                var shown = TestHelpers.WithDialogs(() => addIn.OnAction(new RibbonControl { Id = "calriRa.Favorites.SelectFavoritesFolder" }));

                Assert.NotEmpty(shown);
                // The message is shown, but the folder picker of the licensed module never opens.
                Assert.DoesNotContain(shown, form => form is Modules.SmartGoTo.SmartGoToForm);
            }
            finally
            {
                TestHelpers.Disconnect(addIn);
            }
        }
    }
}
