/*
 * Main window of a tool that applies .ico files to folders. The constructor fills the language
 * menu, restores the last inputs from App.RegSettings, takes folder paths from the command line,
 * checks registration and trial state, and starts a background version check. The Apply and reset
 * handlers collect folders through GetSelectedFolders, validate them, and build a quoted argument
 * string. RunCommand or RunElevatedCommand passes that string to the external App.drFolderCmdFile
 * executable. Window_Closing writes the text boxes, checkbox and picker indexes back under the
 * same setting keys that the constructor reads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using DrFolder.DataModel;
using YLLibs;

namespace DrFolder
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Shell notification function from Shell32, called at the start of RefreshWindowsExplorer
        /// before the open shell windows are refreshed.
        /// </summary>
        [DllImport("Shell32.dll", EntryPoint = "SHChangeNotify")]
        private static extern void SHChangeNotify(int wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

        /// <summary>
        /// Prompts the shell to redraw folder icons after a change. It sends one notification and
        /// then calls Refresh on each open shell window whose Name is exactly "Windows Explorer".
        /// Any failure, such as a missing COM class or a member that cannot be invoked, is
        /// swallowed, so the caller never sees an error.
        /// </summary>
        public static void RefreshWindowsExplorer()
        {
            try
            {
                SHChangeNotify(0x08000000, 0x1000u, IntPtr.Zero, IntPtr.Zero);

                // Everything after this point is late-bound through reflection. The COM object is
                // created from its CLSID, and its Windows collection, Count, Item, Name and
                // Refresh are reached by member name, so no interop assembly is needed.
                Type shellType = Type.GetTypeFromCLSID(new Guid("13709620-C279-11CE-A49E-444553540000"), true);
                object shell = Activator.CreateInstance(shellType);
                object windows = shellType.InvokeMember("Windows", BindingFlags.InvokeMethod, null, shell, new object[0]);
                Type windowsType = windows.GetType();
                object count = windowsType.InvokeMember("Count", BindingFlags.GetProperty, null, windows, null);
                for (int index = 0; index < (int)count; index++)
                {
                    object item = windowsType.InvokeMember("Item", BindingFlags.InvokeMethod, null, windows, new object[] { index });
                    Type itemType = item.GetType();
                    string name = (string)itemType.InvokeMember("Name", BindingFlags.GetProperty, null, item, null);
                    if (name == "Windows Explorer")
                    {
                        itemType.InvokeMember("Refresh", BindingFlags.InvokeMethod, null, item, null);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Wraps a path in double quotes for a Windows command line. Trailing backslashes are
        /// doubled so they cannot escape the closing quote, and embedded quotes become \". Example:
        /// C:\My "X"\ trims to C:\My "X", becomes C:\My \"X\" plus two backslashes, and yields
        /// "C:\My \"X\"\\".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            string trimmed = value.TrimEnd('\\');
            return "\"" + trimmed.Replace("\"", "\\\"") + new string('\\', (value.Length - trimmed.Length) * 2) + "\"";
        }

        /// <summary>
        /// The order matters here: strings are localised first, then the menu and saved state are
        /// filled, then command-line folders override the saved ones, then the licence checks may
        /// close the window, and the update thread starts last.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            App.Lang.ReplaceWindowStrings(this);

            ObservableCollection<LangMenuItem> langItems = new ObservableCollection<LangMenuItem>();
            LangMenuItemCommand langCommand = new LangMenuItemCommand();
            // One menu item per .xml file in the lang folder beside the module. All items share
            // one command instance, and each looks for a .png flag with the same base name.
            DirectoryInfo langDir = new DirectoryInfo(Global.ModulePath + "\\lang\\");
            foreach (FileInfo file in langDir.GetFiles("*.xml"))
            {
                // The language file saved under langFile (English.xml if unset) is disabled so it
                // cannot be picked again.
                bool isCurrent = App.RegSettings["langFile", "English.xml"].Equals(file.Name);
                LangMenuItem item = new LangMenuItem();
                item.FullName = file.FullName;
                item.Name = file.Name;
                item.DisplayName = Path.GetFileNameWithoutExtension(file.Name);
                item.Enabled = !isCurrent;
                item.Command = langCommand;
                item.IconPath = file.DirectoryName + "\\" + Path.GetFileNameWithoutExtension(file.Name) + ".png";
                langItems.Add(item);
            }
            lngCollectContainer.Collection = langItems;
            HelpTranslateMenuItem.Header = App.Lang["HelpTranslate"];

            // The lines in this try run in order. If a saved index fails int.Parse or is rejected
            // by the list box, the lines after it are skipped and the exception is ignored, so the
            // file index is not restored either.
            try
            {
                textBoxFolder.Text = App.RegSettings["LastFolder", ""];
                textBoxFoldersSelected.Text = App.RegSettings["LastMultiFolders", ""];
                textBoxIcoFile.Text = App.RegSettings["LastIco", ""];
                checkBoxApplyToSubDirs.IsChecked = App.RegSettings["ApplyToSubDirs", "no"].Equals("yes");
                iconPicker.listBoxFolder.SelectedIndex = int.Parse(App.RegSettings["iconPickerSelectedFolderIndex", "0"]);
                iconPicker.listBoxFolder.ScrollIntoView(iconPicker.listBoxFolder.SelectedItem);
                iconPicker.listBoxFiles.SelectedIndex = int.Parse(App.RegSettings["iconPickerSelectedFileIndex", "0"]);
                iconPicker.listBoxFiles.ScrollIntoView(iconPicker.listBoxFiles.SelectedItem);
            }
            catch
            {
            }

            string[] args = Environment.GetCommandLineArgs();
            List<string> folders = new List<string>();
            // Reads the arguments as key/value pairs starting after the executable path, and drops
            // a trailing odd argument. Dashes are removed and case is ignored, so any key that
            // contains "folder" counts. Example: app -folder C:\a -Folder D:\b gives two folders
            // and selects the multi-folder tab.
            for (int p = 1; p + 1 < args.Length; p += 2)
            {
                string key = args[p].Replace("-", "").ToLower();
                string value = args[p + 1];
                if (key.Contains("folder"))
                {
                    folders.Add(value);
                }
            }
            if (folders.Count == 1)
            {
                textBoxFolder.Text = folders[0];
                SingleFolder.IsSelected = true;
            }
            else if (folders.Count > 1)
            {
                // Multi-folder text is newline-separated, the same format that buttonAdd_Click
                // writes and GetSelectedFolders splits.
                textBoxFoldersSelected.Text = "";
                foreach (string folder in folders)
                {
                    textBoxFoldersSelected.Text = textBoxFoldersSelected.Text + folder + "\n";
                }
                MultiFolder.IsSelected = true;
            }

            // Registered users never see the order and key menu items. An expired registration
            // shows the BuyNow window with its trial widgets hidden, then closes the main window.
            if (App.Registration.IsRegistered)
            {
                OrderNowSeparator.Visibility = Visibility.Collapsed;
                MenuItemOrderNow.Visibility = Visibility.Collapsed;
                MenuItemEnterRegKey.Visibility = Visibility.Collapsed;
                if (App.Registration.IsExpired)
                {
                    DrFolder.Windows.BuyNow expired = new DrFolder.Windows.BuyNow();
                    expired.textBlock.Text = App.Lang["ExpiredInfo"];
                    expired.labelTrialTime.Visibility = Visibility.Hidden;
                    expired.Progress.Visibility = Visibility.Hidden;
                    expired.Rect1.Visibility = Visibility.Hidden;
                    expired.ShowDialog();
                    Close();
                }
            }
            else
            {
                // In trial mode, more than 7 used days shows the BuyNow dialog. Only more than
                // App.MAX_TRIAL_DAYS closes the window. For example, day 8 shows the dialog but
                // the window stays open whenever the limit is 8 or more.
                if (App.Registration.UsedDays > 7)
                {
                    DrFolder.Windows.BuyNow buyNow = new DrFolder.Windows.BuyNow();
                    buyNow.ShowDialog();
                }
                if (App.Registration.UsedDays > App.MAX_TRIAL_DAYS)
                {
                    Close();
                }
            }

            // Runs on a background thread so the download does not block the UI or keep the
            // process alive after exit. Network or parse errors are silently ignored.
            new Thread(() =>
            {
                try
                {
                    string serverVersion;
                    using (WebClient client = new WebClient())
                    {
                        serverVersion = client.DownloadString(App.urlVersionCheck);
                    }
                    string localVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    // Any difference between the trimmed strings triggers the prompt. Versions are
                    // not ordered, so a local version newer than the server's also prompts.
                    if (serverVersion.Trim('\r', '\n', ' ') != localVersion.Trim('\r', '\n', ' '))
                    {
                        // The MessageBox must be shown on the UI thread, so it is marshalled
                        // through the Dispatcher. Invoke blocks the worker until the user answers.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            if (MessageBox.Show(string.Format(App.Lang["VersionUpdateMessage"], localVersion, serverVersion), App.Lang["AppName"], MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.OK)
                            {
                                Global.ShellOpen(App.urlDownload);
                            }
                        }));
                    }
                }
                catch
                {
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Saves the inputs under the keys the constructor reads. ApplyToSubDirs is stored as
        /// "yes"/"no" to match the Equals("yes") check on load. Failures are ignored so closing is
        /// never blocked.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                App.RegSettings["LastFolder"] = textBoxFolder.Text;
                App.RegSettings["LastMultiFolders"] = textBoxFoldersSelected.Text;
                App.RegSettings["LastIco"] = textBoxIcoFile.Text;
                App.RegSettings["ApplyToSubDirs"] = checkBoxApplyToSubDirs.IsChecked == true ? "yes" : "no";
                App.RegSettings["iconPickerSelectedFolderIndex"] = iconPicker.listBoxFolder.SelectedIndex.ToString();
                App.RegSettings["iconPickerSelectedFileIndex"] = iconPicker.listBoxFiles.SelectedIndex.ToString();
            }
            catch
            {
            }
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
        }

        private void buttonBrowseFolder_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = App.Lang["SelectDesiredFolder"];
            // Uses its own remembered start path. buttonAdd_Click uses BrowseFolder_SelectPath2,
            // so the two browse buttons remember different locations.
            dialog.SelectedPath = App.RegSettings["BrowseFolder_SelectPath", Global.ModulePath];
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                textBoxFolder.Text = dialog.SelectedPath;
                App.RegSettings["BrowseFolder_SelectPath"] = dialog.SelectedPath;
            }
        }

        private void buttonBrowseIco_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.DefaultExt = ".ico";
            dialog.Filter = "Icon Files (*.ico)|*.ico";
            dialog.InitialDirectory = App.RegSettings["BrowseIcoFile_InitPath", Global.ModulePath];
            if (dialog.ShowDialog() == true)
            {
                textBoxIcoFile.Text = dialog.FileName;
                // Stores only the directory, which becomes InitialDirectory the next time the
                // dialog opens.
                App.RegSettings["BrowseIcoFile_InitPath"] = Path.GetDirectoryName(dialog.FileName);
            }
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Returns the target folders for whichever tab is selected. The single tab always yields
        /// one trimmed entry, possibly empty, which later fails Directory.Exists. The multi tab
        /// splits on both CR and LF, so the empty pieces from CRLF pairs and blank lines are
        /// dropped. If neither tab is selected, the list is empty.
        /// </summary>
        private List<string> GetSelectedFolders()
        {
            List<string> folders = new List<string>();
            if (SingleFolder.IsSelected)
            {
                folders.Add(textBoxFolder.Text.Trim());
            }
            else if (MultiFolder.IsSelected)
            {
                foreach (string line in textBoxFoldersSelected.Text.Split('\r', '\n'))
                {
                    string folder = line.Trim();
                    if (folder.Length > 0)
                    {
                        folders.Add(folder);
                    }
                }
            }
            return folders;
        }

        /// <summary>
        /// Runs the command executable and waits for it on the UI thread, so the window is
        /// unresponsive until it ends. If it exits with code 2, the same start info is reused with
        /// the runas verb to run it again elevated. Explorer is refreshed in either case.
        /// </summary>
        private void RunCommand(string arguments)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.UseShellExecute = true;
            startInfo.FileName = App.drFolderCmdFile;
            startInfo.WorkingDirectory = Global.ModulePath;
            startInfo.Arguments = arguments;
            Process process = Process.Start(startInfo);
            process.WaitForExit();
            if (process.ExitCode == 2)
            {
                startInfo.Verb = "runas";
                Process elevated = Process.Start(startInfo);
                elevated.WaitForExit();
            }
            RefreshWindowsExplorer();
        }

        /// <summary>
        /// Validates in a fixed order: at least one folder, every folder must exist, then the icon
        /// file must exist. The first failure shows a message and returns false. Example argument
        /// string: -folder "C:\a" -folder "D:\b" -ico "C:\i.ico" -subdir yes.
        /// </summary>
        private bool ApplyIco()
        {
            List<string> folders = GetSelectedFolders();
            string icoFile = textBoxIcoFile.Text;

            if (folders.Count == 0)
            {
                MessageBox.Show(App.Lang["EnterValidFolder"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            foreach (string folder in folders)
            {
                if (!Directory.Exists(folder))
                {
                    MessageBox.Show(App.Lang["EnterValidFolder"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
            }
            if (!File.Exists(icoFile))
            {
                MessageBox.Show(App.Lang["EnterValidFile"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            StringBuilder arguments = new StringBuilder();
            foreach (string folder in folders)
            {
                arguments.AppendFormat("-folder {0} ", QuoteArgument(folder));
            }
            arguments.AppendFormat("-ico {0} ", QuoteArgument(icoFile));
            arguments.AppendFormat("-subdir {0} ", checkBoxApplyToSubDirs.IsChecked == true ? "yes" : "no");

            // Exceptions from starting the process, for example a declined elevation prompt, are
            // shown to the user and reported as false. buttonApplyExit_Click relies on this to
            // keep the window open.
            try
            {
                RunCommand(arguments.ToString());
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
        }

        private void buttonApply_Click(object sender, RoutedEventArgs e)
        {
            ApplyIco();
        }

        /// <summary>
        /// Uses the same folder checks and argument layout as ApplyIco, but sends no -ico argument
        /// and does not check an icon file.
        /// </summary>
        private void buttonResetDefault_Click(object sender, RoutedEventArgs e)
        {
            List<string> folders = GetSelectedFolders();

            if (folders.Count == 0)
            {
                MessageBox.Show(App.Lang["EnterValidFolder"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            foreach (string folder in folders)
            {
                if (!Directory.Exists(folder))
                {
                    MessageBox.Show(App.Lang["EnterValidFolder"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
            }

            StringBuilder arguments = new StringBuilder();
            foreach (string folder in folders)
            {
                arguments.AppendFormat("-folder {0} ", QuoteArgument(folder));
            }
            arguments.AppendFormat("-subdir {0} ", checkBoxApplyToSubDirs.IsChecked == true ? "yes" : "no");

            try
            {
                RunCommand(arguments.ToString());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = App.Lang["SelectDesiredFolder"];
            dialog.SelectedPath = App.RegSettings["BrowseFolder_SelectPath2", Global.ModulePath];
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Appends with a single LF. GetSelectedFolders splits on it, and the constructor
                // uses the same separator for command-line folders.
                textBoxFoldersSelected.Text = textBoxFoldersSelected.Text + dialog.SelectedPath + "\n";
                App.RegSettings["BrowseFolder_SelectPath2"] = dialog.SelectedPath;
            }
        }

        private void buttonClear_Click(object sender, RoutedEventArgs e)
        {
            textBoxFoldersSelected.Text = "";
        }

        /// <summary>
        /// Receives the event from the icon picker, casts it to IcoSelectedEventArgs, and copies
        /// the full path into the text box that ApplyIco reads.
        /// </summary>
        private void IconPicker_icoSelected(object sender, EventArgs e)
        {
            IcoSelectedEventArgs args = e as IcoSelectedEventArgs;
            textBoxIcoFile.Text = args.fullName;
        }

        private void MenuItemExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void MenuItemAbout_Click(object sender, RoutedEventArgs e)
        {
            new DrFolder.Windows.About { Owner = this }.ShowDialog();
        }

        /// <summary>
        /// Double-clicking while left Ctrl and left Alt are both held opens the KeysMaker dialog.
        /// It is not reachable from the menus.
        /// </summary>
        private void Window_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftAlt))
            {
                new DrFolder.Windows.KeysMaker { Owner = this }.ShowDialog();
            }
        }

        private void MenuItemHelpTranslate_Click(object sender, RoutedEventArgs e)
        {
            Global.ShellOpen(App.urlHelpTranslate);
        }

        private void MenuItemRefreshIcoCache_Click(object sender, RoutedEventArgs e)
        {
            RefreshWindowsExplorer();
        }

        private void MenuItemManual_Click(object sender, RoutedEventArgs e)
        {
            Global.ShellOpen(App.pdfFileManual);
        }

        private void MenuItemSupport_Click(object sender, RoutedEventArgs e)
        {
            Global.ShellOpen(App.urlSupport);
        }

        private void MenuItemOrderNow_Click(object sender, RoutedEventArgs e)
        {
            Global.ShellOpen(App.urlOrderNow);
        }

        private void MenuItemEnterRegKey_Click(object sender, RoutedEventArgs e)
        {
            new DrFolder.Windows.EnterKey { Owner = this }.ShowDialog();
        }

        private void buttonApplyExit_Click(object sender, RoutedEventArgs e)
        {
            if (ApplyIco())
            {
                Close();
            }
        }

        private void MenuItemIconArchive_Click(object sender, RoutedEventArgs e)
        {
            Global.ShellOpen("http://www.iconarchive.com/");
        }

        private void MenuItemIconFinder_Click(object sender, RoutedEventArgs e)
        {
            Global.ShellOpen("https://www.iconfinder.com");
        }

        private void MenuItemHowToAddOwnIcons_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show(App.Lang["ReadHowToAddOwnIconSection"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Asterisk);
            Global.ShellOpen(App.pdfFileManual);
        }

        /// <summary>
        /// Unlike RunCommand, always starts the executable with the runas verb, does not check the
        /// exit code and does not refresh Explorer. Afterwards it shows the ReloginTip message.
        /// </summary>
        private void RunElevatedCommand(string arguments)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.UseShellExecute = true;
            startInfo.FileName = App.drFolderCmdFile;
            startInfo.WorkingDirectory = Global.ModulePath;
            startInfo.Arguments = arguments;
            startInfo.Verb = "runas";
            Process process = Process.Start(startInfo);
            process.WaitForExit();
            MessageBox.Show(App.Lang["ReloginTip"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Only the icon file is checked, since no folder is involved. The empty catch means a
        /// failed start or a declined elevation ends with no message.
        /// </summary>
        private void MenuItemSetSysDefaultFolderIcon_Click(object sender, RoutedEventArgs e)
        {
            string icoFile = textBoxIcoFile.Text;
            if (!File.Exists(icoFile))
            {
                MessageBox.Show(App.Lang["EnterValidFile"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            StringBuilder arguments = new StringBuilder();
            arguments.AppendFormat("-ico {0} ", QuoteArgument(icoFile));
            arguments.AppendFormat("-set_sysdefault_folder {0} ", "yes");
            try
            {
                RunElevatedCommand(arguments.ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Needs no icon or folder input and sends only the reset flag through the elevated path.
        /// Errors are ignored in the same way as in the set handler.
        /// </summary>
        private void MenuItemResetSysDefaultFolderIcon_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder arguments = new StringBuilder();
            arguments.AppendFormat("-reset_sysdefault_folder {0} ", "yes");
            try
            {
                RunElevatedCommand(arguments.ToString());
            }
            catch
            {
            }
        }

        private void MenuItemPNGtoICOconvertor_Click(object sender, RoutedEventArgs e)
        {
            // The same converter window serves PNG, JPG, BMP and GIF input. The ConvertorMODE
            // value passed to the constructor selects the format, and the dialog is modal and
            // owned by this window.
            new DrFolder.Windows.PNGtoICO(DrFolder.Windows.PNGtoICO.ConvertorMODE.PNG_To_ICO) { Owner = this }.ShowDialog();
        }

        private void MenuItemJPGtoICOconvertor_Click(object sender, RoutedEventArgs e)
        {
            new DrFolder.Windows.PNGtoICO(DrFolder.Windows.PNGtoICO.ConvertorMODE.JPG_To_ICO) { Owner = this }.ShowDialog();
        }

        private void MenuItemBMPtoICOconvertor_Click(object sender, RoutedEventArgs e)
        {
            new DrFolder.Windows.PNGtoICO(DrFolder.Windows.PNGtoICO.ConvertorMODE.BMP_To_ICO) { Owner = this }.ShowDialog();
        }

        private void MenuItemGIFtoICOconvertor_Click(object sender, RoutedEventArgs e)
        {
            new DrFolder.Windows.PNGtoICO(DrFolder.Windows.PNGtoICO.ConvertorMODE.GIF_To_ICO) { Owner = this }.ShowDialog();
        }
    }
}
