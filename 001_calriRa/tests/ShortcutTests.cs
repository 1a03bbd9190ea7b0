using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using calriRa.Core;
using calriRa.Shortcuts;
using Shortcut = calriRa.Shortcuts.Shortcut;
using Xunit;

namespace calriRa.Tests
{
    public class ShortcutTests
    {
        private static Shortcut Read(string xml)
        {
            return new Shortcut(TestHelpers.Element(xml));
        }

        [Theory]
        [InlineData("Ctrl+Alt+Shift+1", Keys.D1)]
        [InlineData("Ctrl+←", Keys.Left)]
        [InlineData("Alt+F5", Keys.F5)]
        public void Shortcut_ReadFromXml_GivesBackTheSameXmlAndCommand(string keys, Keys key)
        {
            // The tag is appended to the command as "_2".
            var shortcut = Read("<shortcut module='SmartGoTo' id='ToFolder' tag='2' shortcut='" + keys + "' />");

            Assert.Equal(key, shortcut.Key);
            // Xml and Text give back the string that was read, arrows included.
            Assert.Equal(keys, shortcut.Xml);
            Assert.Equal(keys, shortcut.Text);
            Assert.Equal("SmartGoTo.ToFolder_2", shortcut.Command);
            Assert.Equal(ShortcutType.EE, shortcut.Type);
        }

        [Fact]
        public void Shortcut_RecognisesModifiersOnlyInOrder_AndComparesKeysOnly()
        {
            // Modifiers are recognised only in Ctrl, Alt, Shift order. Any other order leaves no
            // key and an empty Xml.
            var wrongOrder = Read("<shortcut idMso='FileSave' shortcut='Shift+Ctrl+A' />");

            Assert.False(wrongOrder.Ctrl);
            Assert.Equal(Keys.None, wrongOrder.Key);
            Assert.Equal("", wrongOrder.Xml);
            // A shortcut given by idMso has type PPT; one given by module and id has type EE.
            Assert.Equal(ShortcutType.PPT, wrongOrder.Type);
            // Equal although the commands differ: only the keys are compared.
            Assert.Equal(Read("<shortcut module='Recent' id='GoToRecent' shortcut='Ctrl+R' />"), Read("<shortcut idMso='Reply' shortcut='Ctrl+R' />"));
            Assert.NotEqual(Read("<shortcut idMso='Reply' shortcut='Ctrl+Shift+R' />"), Read("<shortcut idMso='Reply' shortcut='Ctrl+R' />"));
            // A number-pad digit is saved so that it reads back as itself, not as the top-row digit.
            Assert.Equal(Keys.NumPad5, Read("<shortcut idMso='Reply' shortcut='" + new Shortcut("Reply", true, false, false, Keys.NumPad5).Xml + "' />").Key);
        }

        [Fact]
        public void ShortcutItems_WithTheSameId_AreOneKey()
        {
            // Items with the same id count as one in a HashSet, whatever their other values.
            Assert.Single(new HashSet<ShortcutItem> { new ShortcutItem("Recent.GoToRecent", "EE", 0, "Go to Recent"), new ShortcutItem("Recent.GoToRecent", "EE", 1, "") });
        }

        [Fact]
        public void ShortcutManager_FindsTheUsersShortcut_AndRunsItOnlyWhereModuleAndLicenseAllow()
        {
            Directory.CreateDirectory(Paths.User);
            string file = Path.Combine(Paths.User, "Shortcuts.xml");
            // An empty tag gives a command with no "_" suffix.
            File.WriteAllText(file, "<shortcuts><shortcut module='SmartGoTo' id='ToFolder' tag='' shortcut='Ctrl+Shift+G' />"
                + "<shortcut module='Backup' id='BackupUserData' shortcut='Ctrl+Alt+B' /></shortcuts>");
            try
            {
                var manager = new ShortcutManager();

                Assert.Equal("SmartGoTo.ToFolder", manager.Find(Keys.Control | Keys.Shift | Keys.G).Command);
                // Ctrl+G alone does not match Ctrl+Shift+G.
                Assert.Null(manager.Find(Keys.Control | Keys.G));
                // Backup disallows shortcuts: refused, and no window opens.
                Assert.Empty(TestHelpers.WithDialogs(() => Assert.False(manager.ProcessKey(Keys.Control | Keys.Alt | Keys.B))));
                // Unlicensed, a licensed module meets the license gate: the user is told, nothing runs.
                Assert.Single(TestHelpers.WithDialogs(() => Assert.False(manager.ProcessKey(Keys.Control | Keys.Shift | Keys.G))));
            }
            finally
            {
                // The file is deleted so that later ShortcutManagers do not load these shortcuts.
                File.Delete(file);
            }
        }
    }
}
