using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using calriRa.Core;
using calriRa.Helpers;
using Ionic.Zip;
using Xunit;

namespace calriRa.Tests
{
    public class ScreensTests
    {
        private static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        [Fact]
        public void Zipper_PacksAFolderTree_AndUnpacksItElsewhere()
        {
            string source = NewFolder(), target = NewFolder(), zip = Path.Combine(NewFolder(), "backup.zip");
            Directory.CreateDirectory(Path.Combine(source, "Sub"));
            File.WriteAllText(Path.Combine(source, "User.xml"), "<user />");
            File.WriteAllText(Path.Combine(source, "Sub", "a.txt"), "a");

            new Zipper().Zip(zip, Directory.EnumerateFiles(source, "*", SearchOption.AllDirectories), source);
            new Zipper().Unzip(zip, target);

            Assert.Equal("<user />", File.ReadAllText(Path.Combine(target, "User.xml")));
            Assert.Equal("a", File.ReadAllText(Path.Combine(target, "Sub", "a.txt")));
        }

        [Fact]
        public void Zipper_WritesNoEntryOutsideTheTargetFolder()
        {
            string folder = NewFolder(), target = Path.Combine(folder, "target"), zip = Path.Combine(folder, "evil.zip");
            using (var file = new ZipFile())
            {
                file.AddEntry("inside.txt", "in");
                file.AddEntry("x", "out").FileName = "../outside.txt";
                file.Save(zip);
            }

            new Zipper().Unzip(zip, target);

            Assert.True(File.Exists(Path.Combine(target, "inside.txt")));
            Assert.False(File.Exists(Path.Combine(folder, "outside.txt")));
        }

        [Fact]
        public void SetLanguage_ButtonsFollowTheirSettings()
        {
            Settings.Write("setLanguage2", "1036");
            Settings.Write("setLanguage3", "0");
            var setLanguage = Globals.GetModuleByClassName("SetLanguage");

            Assert.Contains("fran", setLanguage.GetLabel("SetLanguage2"));
            Assert.True(setLanguage.GetVisible("SetLanguage2"));
            Assert.False(setLanguage.GetVisible("SetLanguage3"));
            Assert.Equal(new Size(16, 16), setLanguage.GetImage("SetLanguage2").Size);
        }

        [Fact]
        public void Favorites_SelectFavoritesFolder_PicksAFilteredMailFolder()
        {
            var addIn = TestHelpers.Connect();
            try
            {
                string[] listed = null;
                var shown = TestHelpers.WithDialogs(() =>
                {
                    try
                    {
                        Globals.GetModuleByClassName("Favorites").Execute("SelectFavoritesFolder", null, "");
                    }
                    catch (ArgumentException)
                    {
                        // Favorites releases the picked folder, which no managed stand-in can be.
                    }
                }, form =>
                {
                    listed = form.Controls.OfType<ListBox>().Single().Items.Cast<object>().Select(i => i.ToString()).ToArray();
                    form.Controls.OfType<TextBox>().Single().Text = "sent";
                    ((Button)form.AcceptButton).PerformClick();
                });

                Assert.IsType<Modules.SmartGoTo.SmartGoToForm>(shown.Single());
                Assert.Equal(new[] { @"\\Outlook", @"\\Outlook\Inbox", @"\\Outlook\Sent Items" }, listed);
                Assert.Equal(@"\\Outlook\Sent Items", Settings.Read("favoritesFolder", defaultValue: null));
            }
            finally
            {
                TestHelpers.Disconnect(addIn);
            }
        }

        [Fact]
        public void Recent_MoveToRecent_WithNothingSelected_TellsTheUser()
        {
            var addIn = TestHelpers.Connect();
            try
            {
                var shown = TestHelpers.WithDialogs(() => Globals.GetModuleByClassName("Recent").Execute("MoveToRecent", null, ""));

                Assert.Contains(shown, form => form.Text == "Mail Tools");
            }
            finally
            {
                TestHelpers.Disconnect(addIn);
            }
        }
    }
}
