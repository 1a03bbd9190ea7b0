using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using calriRa.Core;
using calriRa.Helpers;
using Application = Microsoft.Office.Interop.Outlook.Application;
using Ionic.Zip;
using Microsoft.Office.Interop.Outlook;
using OutlookHost;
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

            // Entries are stored relative to the source folder, so Sub/a.txt keeps its subfolder
            // when unpacked.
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
                // The entry is renamed after it is added so that its path points above the target
                // folder.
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
            // A non-zero setting shows the button and "0" hides it.
            Assert.True(setLanguage.GetVisible("SetLanguage2"));
            Assert.False(setLanguage.GetVisible("SetLanguage3"));
            // Button images are 16 × 16.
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
                    // The list is read before the filter is typed, so it holds every mail folder,
                    // parents before their subfolders.
                    listed = form.Controls.OfType<ListBox>().Single().Items.Cast<object>().Select(i => i.ToString()).ToArray();
                    // Typing "sent" leaves one folder, which is preselected, so OK picks it.
                    form.Controls.OfType<TextBox>().Single().Text = "sent";
                    ((Button)form.AcceptButton).PerformClick();
                });

                Assert.IsType<Modules.SmartGoTo.SmartGoToForm>(shown.Single());
                Assert.Equal(new[] { @"\\Outlook", @"\\Outlook\Inbox", @"\\Outlook\Sent Items" }, listed);
                // The pick is saved as the folder path.
                Assert.Equal(@"\\Outlook\Sent Items", Settings.Read("favoritesFolder", defaultValue: null));
            }
            finally
            {
                TestHelpers.Disconnect(addIn);
            }
        }

        private const string VIPDraft = "http://schemas.microsoft.com/mapi/string/{FFF40745-D92F-4C11-9E14-92701F001EB3}/lanraroVIPDraft";
        private const string MoveAfterSending = "http://schemas.microsoft.com/mapi/string/{FFF40745-D92F-4C11-9E14-92701F001EB3}/lanraroMoveAfterSending";

        /// <summary>
        /// The stand-in Outlook that also sends a mail, raising ItemSend as Outlook does.
        /// </summary>
        public class SendingApplication : OutlookApplication, Application
        {
            /// <summary>
            /// Send raises this event. The add-in must have hooked it first, because raising an
            /// event with no handler throws NullReferenceException.
            /// </summary>
            public new event ApplicationEvents_11_ItemSendEventHandler ItemSend;

            public bool Send(object item)
            {
                bool cancel = false;
                try
                {
                    // cancel is passed by reference; a handler sets it to true to stop the mail
                    // from being sent.
                    ItemSend(item, ref cancel);
                }
                catch (ArgumentException)
                {
                    // ComposeTools releases the sent item, which no managed stand-in can be.
                }
                return cancel;
            }
        }

        /// <summary>
        /// A mail with named properties.
        /// </summary>
        public class Mail : OutlookMail, PropertyAccessor
        {
            public readonly Dictionary<string, object> Properties = new Dictionary<string, object>();
            public Mail() { PropertyAccessor = this; }
            /// <summary>
            /// Reading an unset property throws COMException rather than returning null, so code
            /// that reads it must treat the exception as "not set".
            /// </summary>
            public object GetProperty(string SchemaName) => Properties.TryGetValue(SchemaName, out object value) ? value : throw new COMException("The property is not set.");
            public void SetProperty(string SchemaName, object Value) => Properties[SchemaName] = Value;
            public void DeleteProperty(string SchemaName) => Properties.Remove(SchemaName);
        }

        [Fact]
        public void ComposeTools_ItemSend_BlocksAVIPDraft_AndAsksWhereToKeepAMoveFlaggedMail()
        {
            var application = new SendingApplication();
            var addIn = TestHelpers.Connect(application);
            try
            {
                var vipDraft = new Mail();
                vipDraft.Properties[VIPDraft] = true;
                vipDraft.Properties[MoveAfterSending] = true;
                var moved = new Mail();
                moved.Properties[MoveAfterSending] = true;
                // Both start at the opposite of the expected result, so the assertions prove that
                // Send set them.
                bool vipCancelled = false, movedCancelled = true;

                // The draft also carries the move flag, yet it is blocked before any folder picker
                // opens.
                var warning = TestHelpers.WithDialogs(() => vipCancelled = application.Send(vipDraft));
                var picker = TestHelpers.WithDialogs(() => movedCancelled = application.Send(moved), form =>
                {
                    form.Controls.OfType<TextBox>().Single().Text = "sent";
                    ((Button)form.AcceptButton).PerformClick();
                });

                Assert.True(vipCancelled);
                Assert.DoesNotContain(warning, form => form is Modules.SmartMove.SmartMoveForm);
                Assert.False(movedCancelled);
                Assert.IsType<Modules.SmartMove.SmartMoveForm>(picker.Single());
                Assert.Equal(@"\\Outlook\Sent Items", moved.SaveSentMessageFolder.FolderPath);
                // Once the folder is chosen, both named properties are gone from the sent mail.
                Assert.Empty(moved.Properties);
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

        /// <summary>
        /// The stand-in Outlook that is its own active explorer, whose selection cannot be read.
        /// </summary>
        public class UnreadableSelectionApplication : OutlookApplication, Application, Explorer
        {
            /// <summary>
            /// The application acts as its own active window, so it is also the explorer whose
            /// selection is read.
            /// </summary>
            public new dynamic ActiveWindow() => this;
            public Folder CurrentFolder { get; set; }
            public dynamic ActiveInlineResponse => null;
            public dynamic ActiveInlineResponseWordEditor => null;
            /// <summary>
            /// Every read of Selection throws.
            /// </summary>
            public Selection Selection => throw new COMException("The selection cannot be read.");
            public Microsoft.Office.Core.CommandBars CommandBars => null;
            /// <summary>
            /// Adding and removing a handler do nothing, so hooking this explorer records no real
            /// handler.
            /// </summary>
            public event ExplorerEvents_10_InlineResponseEventHandler InlineResponse { add { } remove { } }
        }

        [Fact]
        public void FavoritesAndRecent_MoveAnUnreadableSelection_LogTheError()
        {
            var addIn = TestHelpers.Connect(new UnreadableSelectionApplication());
            try
            {
                var shown = TestHelpers.WithDialogs(() =>
                {
                    Globals.GetModuleByClassName("Favorites").Execute("MoveToFavorites", null, "");
                    Globals.GetModuleByClassName("Recent").Execute("MoveToRecent", null, "");
                });

                // The error goes to the error log, and no dialog is shown.
                Assert.Empty(shown);
                Assert.Contains("The selection cannot be read.", File.ReadAllText(Paths.ErrorLog));
            }
            finally
            {
                TestHelpers.Disconnect(addIn);
            }
        }
    }
}
