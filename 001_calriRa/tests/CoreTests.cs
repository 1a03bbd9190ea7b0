using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using calriRa.Core;
using Xunit;

namespace calriRa.Tests
{
    public class CoreTests
    {
        [Fact]
        public void GetModuleByClassName_BuildsBuiltInModuleWithItsResources_AndNullForUnknown()
        {
            var admin = Globals.GetModuleByClassName("Admin");

            Assert.IsType<Modules.Admin.Admin>(admin);
            Assert.Equal("Open User Folder", admin.GetLabel("OpenUserFolder"));
            // An unknown class name gives null, not an exception.
            Assert.Null(Globals.GetModuleByClassName("NoSuchModule"));
        }

        [Fact]
        public void GetModuleByControlId_TakesModulePart_AndLoadsExtensionLibrary()
        {
            Assert.IsType<Modules.Backup.Backup>(Globals.GetModuleByControlId("x.Backup.BackupUserData"));
            // The first segment of the control id is dropped and the last one is the command. An
            // "Ext." module name is loaded from the extension library.
            Assert.Equal("Ext.Modules.Mail.Mail", Globals.GetModuleByControlId("x.Ext.Mail.Send").GetType().FullName);
            // A module name with more than two parts is not found.
            Assert.Null(Globals.GetModuleByControlId("x.Ext.Mail.Sub.Send"));
        }

        [Fact]
        public void Command_ParsesClassIdAndTag_AndComparesAllThree()
        {
            var command = new Command("calriRa.ComposeTools.VIPDraft-2", null);
            var extension = new Command("calriRa.Ext.Mail.Send", "1");

            // The "-2" suffix is dropped from the id and is not used as the tag. A null tag reads
            // back as "".
            Assert.Equal(new[] { "ComposeTools", "VIPDraft", "" }, new[] { command.Class, command.Id, command.Tag });
            Assert.Equal(new[] { "Ext.Mail", "Send", "1" }, new[] { extension.Class, extension.Id, extension.Tag });
            // Equal although the suffixes differ and one tag is null and the other "": only class,
            // id and tag count.
            Assert.Equal(command, new Command("calriRa.ComposeTools.VIPDraft-1", ""));
            Assert.NotEqual(command, new Command("calriRa.ComposeTools.VIPDraft", "x"));
            Assert.NotEqual(command, new Command("calriRa.ComposeTools.MoveAfterSending", ""));
        }

        [Fact]
        public void Settings_AreReadBackAfterReload_AndMissingOrUnreadableGiveTheDefault()
        {
            Settings.Write("testText", "a \"b\"");
            Settings.Write("testFlag", "true");
            Settings.Write("testNumber", "1036");
            Settings.Write("testBroken", "x");
            // Initialize(true) reloads from disk, so the reads below come from User.xml, not from
            // memory.
            Settings.Initialize(true);

            Assert.True(File.Exists(Path.Combine(Paths.User, "User.xml")));
            Assert.Equal("a \"b\"", Settings.Read("testText", defaultValue: null));
            Assert.True(Settings.Read("testFlag", false));
            Assert.Equal(1036, Settings.Read("testNumber", 0));
            Assert.Null(Settings.Read("testMissing", defaultValue: null));
            // "x" is neither a bool nor a number, so each read falls back to the default it was
            // given.
            Assert.True(Settings.Read("testBroken", true));
            Assert.Equal(7, Settings.Read("testBroken", 7));
        }

        [Fact]
        public void License_WithoutServerOrWhenRefused_StaysInvalid()
        {
            Settings.Write("licenseServer", "");
            LicenseManager.Initialize();
            Assert.False(LicenseManager.LicenseValid);

            // A free port is found by binding port 0 and then letting it go, so the HTTP listener
            // can take that port.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string asked = null;
            using (var server = new HttpListener())
            {
                server.Prefixes.Add("http://127.0.0.1:" + port + "/");
                server.Start();
                var thread = new Thread(() =>
                {
                    // Serves exactly one request and answers "no", so the license is refused.
                    var context = server.GetContext();
                    asked = context.Request.QueryString["user"];
                    using (var writer = new StreamWriter(context.Response.OutputStream)) writer.Write("no");
                });
                thread.Start();
                Settings.Write("licenseServer", "http://127.0.0.1:" + port + "/");
                try
                {
                    LicenseManager.Initialize();
                }
                finally
                {
                    // The server setting is reset even if Initialize throws, so other tests find
                    // no license server.
                    Settings.Write("licenseServer", "");
                }
                thread.Join();
            }

            // The server receives the hashed user name, never the plain one.
            Assert.Equal(LicenseManager.HashedUserName, asked);
            Assert.NotEqual(LicenseManager.UserName, asked);
            Assert.False(LicenseManager.LicenseValid);
        }
    }
}
