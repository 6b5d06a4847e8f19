// Replacement for YLLibs, the maker's own library, which is not to be had. It holds only the
// members that DrFolder and DrFolderExtension call, each written from those callers.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Xml;
using Microsoft.Win32;

namespace YLLibs
{
    /// <summary>
    /// String values under HKEY_CURRENT_USER\subKey, or HKEY_LOCAL_MACHINE\subKey.
    /// </summary>
    public class RegistryKeyValue
    {
        public enum MODE
        {
            CURRENT_USER,
            LOCAL_MACHINE,
        }

        private readonly RegistryKey root;
        private readonly string subKey;

        public RegistryKeyValue(string subKey, MODE mode = MODE.CURRENT_USER)
        {
            this.subKey = subKey;
            root = mode == MODE.LOCAL_MACHINE ? Registry.LocalMachine : Registry.CurrentUser;
        }

        /// <summary>
        /// Reading gives defaultValue when the key or the value is absent, and never creates the key.
        /// </summary>
        public string this[string name, string defaultValue]
        {
            get
            {
                using (RegistryKey key = root.OpenSubKey(subKey))
                {
                    object value = key == null ? null : key.GetValue(name);
                    return value == null ? defaultValue : value.ToString();
                }
            }
        }

        public string this[string name]
        {
            set
            {
                using (RegistryKey key = root.CreateSubKey(subKey))
                {
                    key.SetValue(name, value);
                }
            }
        }
    }

    /// <summary>
    /// An XML language file: a root element with one child element per key, its text the string.
    /// </summary>
    public class Language
    {
        private readonly XmlElement[] roots;

        public Language(string file, string fallbackFile)
        {
            roots = new[] { Load(file), Load(fallbackFile) };
        }

        private static XmlElement Load(string file)
        {
            if (!File.Exists(file)) return null;
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            return doc.DocumentElement;
        }

        public string this[string key]
        {
            get
            {
                foreach (XmlElement root in roots)
                {
                    XmlElement element = root == null ? null : root[key];
                    if (element != null) return element.InnerText;
                }
                return key;
            }
        }

        /// <summary>
        /// The element named after the window's class holds an element per control x:Name, and may
        /// hold Title. The fallback file is applied first, so the chosen file wins.
        /// </summary>
        public void ReplaceWindowStrings(Window window)
        {
            foreach (XmlElement root in roots.Reverse())
            {
                XmlElement section = root == null ? null : root[window.GetType().Name];
                if (section == null) continue;
                foreach (XmlElement item in section.ChildNodes.OfType<XmlElement>())
                {
                    object control = item.Name == "Title" ? window : window.FindName(item.Name);
                    if (control is Window) ((Window)control).Title = item.InnerText;
                    else if (control is HeaderedItemsControl) ((HeaderedItemsControl)control).Header = item.InnerText;
                    else if (control is HeaderedContentControl) ((HeaderedContentControl)control).Header = item.InnerText;
                    else if (control is ContentControl) ((ContentControl)control).Content = item.InnerText;
                    else if (control is TextBlock) ((TextBlock)control).Text = item.InnerText;
                }
            }
        }
    }

    public static class Global
    {
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x10000;
        private const int WS_MINIMIZEBOX = 0x20000;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// The folder that holds the running program's files, with no trailing separator.
        /// </summary>
        public static string ModulePath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/'); }
        }

        /// <summary>
        /// Opens a file, folder or web address with the shell. A failure is ignored.
        /// </summary>
        public static void ShellOpen(string target)
        {
            try
            {
                Process.Start(new ProcessStartInfo(target) { UseShellExecute = true });
            }
            catch
            {
            }
        }

        public static void DisableMaximizeBox(Window window)
        {
            ClearStyle(window, WS_MAXIMIZEBOX);
        }

        public static void DisableMinimizeBox(Window window)
        {
            ClearStyle(window, WS_MINIMIZEBOX);
        }

        private static void ClearStyle(Window window, int bits)
        {
            IntPtr hWnd = new WindowInteropHelper(window).Handle;
            SetWindowLong(hWnd, GWL_STYLE, GetWindowLong(hWnd, GWL_STYLE) & ~bits);
        }
    }

    /// <summary>
    /// The trial and licence record under HKEY_CURRENT_USER\regSubKey. A key reads
    /// "DDDD-RRRRRRRR-CCCCCCCC": DDDD its days (0000 for lifetime), R random, C the check part
    /// computed from the rest and the application name.
    /// </summary>
    public class AppRegistration
    {
        private const string DateFormat = "yyyy-MM-dd";
        private readonly RegistryKeyValue values;
        private readonly string appName;
        private readonly string excludedKeysFile;

        public AppRegistration(string regSubKey, string appName, string excludedKeysFile)
        {
            values = new RegistryKeyValue(regSubKey);
            this.appName = appName;
            this.excludedKeysFile = excludedKeysFile;
            if (values["FirstRunDate", ""].Length == 0)
            {
                values["FirstRunDate"] = DateTime.Today.ToString(DateFormat);
            }
            values["UsedTimes"] = (UsedTimes + 1).ToString();
        }

        public int UsedDays
        {
            get { return DaysSince("FirstRunDate"); }
        }

        public int UsedTimes
        {
            get { return int.Parse(values["UsedTimes", "0"]); }
        }

        public string RegName
        {
            get { return values["RegName", ""]; }
            set { values["RegName"] = value; }
        }

        public string RegKey
        {
            get { return values["RegKey", ""]; }
            set
            {
                values["RegKey"] = value;
                values["ActivateDate"] = DateTime.Today.ToString(DateFormat);
            }
        }

        public int ActivateDays
        {
            get { return DaysSince("ActivateDate"); }
        }

        public bool IsRegistered
        {
            get
            {
                string[] parts = RegKey.Split('-');
                return RegName.Length > 0 && parts.Length == 3 && parts[0].Length == 4 && parts[0].All(char.IsDigit)
                    && CheckPart(parts[0] + "-" + parts[1]) == parts[2] && !IsExcludedKey;
            }
        }

        public bool IsExcludedKey
        {
            get
            {
                string key = RegKey;
                return key.Length > 0 && File.Exists(excludedKeysFile)
                    && File.ReadAllLines(excludedKeysFile).Any(line => line.Trim() == key);
            }
        }

        public bool IsLifetimeLicense
        {
            get { return IsRegistered && KeyDays == 0; }
        }

        public bool IsExpired
        {
            get { return IsRegistered && KeyDays > 0 && ActivateDays > KeyDays; }
        }

        public string GetRandomSerialNumber(bool lifetime, int days)
        {
            byte[] random = new byte[4];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(random);
            }
            string body = (lifetime ? 0 : days).ToString("D4") + "-" + BitConverter.ToString(random).Replace("-", "");
            return body + "-" + CheckPart(body);
        }

        private int KeyDays
        {
            get { return int.Parse(RegKey.Substring(0, 4)); }
        }

        private string CheckPart(string body)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(body + appName));
                return BitConverter.ToString(hash, 0, 4).Replace("-", "");
            }
        }

        private int DaysSince(string name)
        {
            DateTime date;
            return DateTime.TryParseExact(values[name, ""], DateFormat, null, System.Globalization.DateTimeStyles.None, out date)
                ? (DateTime.Today - date).Days : 0;
        }
    }
}
