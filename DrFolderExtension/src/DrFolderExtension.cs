using SharpShell.Attributes;
using SharpShell.SharpContextMenu;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using YLLibs;

namespace DrFolderExtension {
    /// <summary>
    /// The class representing the SharpShell extension.
    /// </summary>
    /// <remarks>
    /// This attribute registers the extension for all files and folders.
    /// </remarks>
    [ComVisible(true), COMServerAssociation(AssociationType.AllFilesAndFolders)]
    public class DrFolderExtension : SharpContextMenu {
        /// <summary>
        /// Returning true shows the menu for every selection, so selected items are never checked
        /// here.
        /// </summary>
        protected override bool CanShowMenu() {
            // Always show our menu...
            return true;
        }

        /// <summary>
        /// Creates the context menu. This can be a single menu item or a tree of them.
        /// 
        /// </summary>
        /// <returns>
        /// The context menu for the shell context menu.
        /// 
        /// </returns>
        protected override ContextMenuStrip CreateMenu() {
            // Create the menu strip.
            var menu = new ContextMenuStrip();
            try {
                // get the absolute path to the application
                string drFolderRoot = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                RegistryKeyValue rkv = new RegistryKeyValue("SOFTWARE\\DrFolder", RegistryKeyValue.MODE.LOCAL_MACHINE);
                // The language file named under "langFile" is looked up in the "lang" folder next
                // to this assembly, with English.xml used when the value is absent.
                Language lang = new Language(drFolderRoot + "\\lang\\" + rkv["langFile", "English.xml"], drFolderRoot + "\\lang\\English.xml");

                // The icon file must sit beside this assembly; if it is missing, no menu item is
                // added. It is read into memory, so the file is not held open while the menu lives.
                Image iconImg = Image.FromStream(new MemoryStream(File.ReadAllBytes(Path.Combine(drFolderRoot, "DrFolderExtension.ico"))));

                // Create a menu item.
                var menuItem = new ToolStripMenuItem {
                    Text = lang["ShellMenuItemText"],
                    Image = iconImg
                };

                // Hook the click event.
                menuItem.Click += (sender, args) => StartDrFolderWithSelectedItems();

                // Add the item to the context menu.
                menu.Items.Add(menuItem);
            } catch(Exception e) {
                // Any failure while building the menu is reported here, and an empty strip is
                // still returned, so Explorer shows no item.
                MessageBox.Show(e.Message);
            }

            return menu;
        }

        /// <summary>
        /// Starts the application with the selected paths as arguments.
        /// 
        /// </summary>
        private void StartDrFolderWithSelectedItems() {
            // get the absolute path to the application
            string drFolderRoot = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            StringBuilder foldersArguments = new StringBuilder();

            // Each selected path becomes its own "-folder" switch, so a selection of three paths
            // yields three switches plus a trailing space. An empty selection starts the
            // application with no arguments.
            foreach (var file in SelectedItemPaths) {
                // The path is wrapped in quotes so that spaces inside it don't split it into
                // separate arguments.
                foldersArguments.AppendFormat("-folder \"{0}\" ", file);
            }

            try {
                var drFolderExecutable = drFolderRoot + "\\DrFolder.exe";
                var startInfo = new ProcessStartInfo() { UseShellExecute = true, FileName = drFolderExecutable, WorkingDirectory = drFolderRoot, Arguments = foldersArguments.ToString() };
                // Any failure to start the application is reported, as in CreateMenu.
                Process.Start(startInfo);
            } catch(Exception e) {
                MessageBox.Show(e.Message);
            }
        }
    }
}
