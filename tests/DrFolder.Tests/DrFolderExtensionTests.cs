/*
 * Asks DrFolderExtension for the menu for a folder plus a file, and expects a single item with an
 * image whose text is ShellMenuItemText from lang\English.xml.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using YLLibs;

namespace DrFolder.Tests
{
    public class DrFolderExtensionTests
    {
        [Fact]
        public void TheMenuForASelectionHasTheLanguageFilesItemWithItsIcon()
        {
            string english = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lang", "English.xml");
            ContextMenuStrip menu = new DrFolderExtension.DrFolderExtension().QueryContextMenu(new[] { Path.GetTempPath(), english });
            ToolStripItem item = Assert.Single(menu.Items.Cast<ToolStripItem>());
            Assert.Equal(new Language(english, english)["ShellMenuItemText"], item.Text);
            // Language gives back the key when it finds no text, so this proves the key was found.
            Assert.NotEqual("ShellMenuItemText", item.Text);
            Assert.NotNull(item.Image);
        }
    }
}
