using System;
using System.Windows.Forms;

namespace ExplorerMenu
{
    /// <summary>
    /// Plays Explorer's part for DrFolderExtension: hands it the paths on the command line as the
    /// selection, prints the text of each item of the menu it gives, and clicks the item.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            ContextMenuStrip menu = new DrFolderExtension.DrFolderExtension().QueryContextMenu(args);
            if (menu == null) return;
            foreach (ToolStripItem item in menu.Items)
            {
                Console.WriteLine(item.Text);
                item.PerformClick();
            }
        }
    }
}
