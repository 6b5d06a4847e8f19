/*
 * Parses -key value argument pairs. It then either writes or removes the machine-wide default
 * folder icon under the Shell Icons registry key, or edits desktop.ini in each named folder to add
 * or remove its IconResource line; with -subdir yes it also edits every folder below. Supplying
 * -ico sets an icon and leaving it out resets one. The registry step runs first. Every named
 * folder is checked to exist before any desktop.ini is touched. Bad arguments throw
 * ArgumentException and so end as a generic failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using Microsoft.Win32;

namespace DrFolderCmd
{
    /// <summary>
    /// The command tool that DrFolder.exe runs: applies or resets folder icons, and sets or resets
    /// the system default folder icon. Exit code 0 when done, 2 when access is denied (DrFolder
    /// then runs the same arguments elevated), 1 on any other failure.
    /// </summary>
    public static class Program
    {
        private const string ShellIconsKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Icons";
        private const string ShellClassInfo = "[.ShellClassInfo]";
        private const string IconResource = "IconResource";

        public static int Main(string[] args)
        {
            try
            {
                List<string> folders = new List<string>();
                string icoFile = null;
                bool subdir = false, setSysDefault = false, resetSysDefault = false;
                // Arguments are -key value pairs, as MainWindow writes them.
                for (int p = 0; p + 1 < args.Length; p += 2)
                {
                    // Arguments are read two at a time and reading stops once no value follows, so
                    // a trailing key is ignored: with five arguments, args[4] is dropped.
                    string value = args[p + 1];
                    // Any number of leading dashes is stripped and the key is lower-cased, so
                    // --Folder and -folder both match.
                    switch (args[p].TrimStart('-').ToLower())
                    {
                        case "folder": folders.Add(value); break;
                        case "ico": icoFile = value; break;
                        // Only the exact value yes turns an option on; Yes or anything else leaves
                        // it off.
                        case "subdir": subdir = value == "yes"; break;
                        case "set_sysdefault_folder": setSysDefault = value == "yes"; break;
                        case "reset_sysdefault_folder": resetSysDefault = value == "yes"; break;
                        default: throw new ArgumentException("Unknown argument " + args[p]);
                    }
                }
                if (folders.Count == 0 && !setSysDefault && !resetSysDefault)
                {
                    throw new ArgumentException("Usage: DrFolderCmd -folder <path>... [-ico <file>] [-subdir yes|no] | -ico <file> -set_sysdefault_folder yes | -reset_sysdefault_folder yes");
                }

                if (setSysDefault || resetSysDefault)
                {
                    // Reset needs no icon; if both set and reset are yes, the set branch wins
                    // below.
                    if (setSysDefault && icoFile == null) throw new ArgumentException("-set_sysdefault_folder needs -ico");
                    // CreateSubKey opens or creates the key for writing and throws
                    // UnauthorizedAccessException or SecurityException without write rights.
                    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ShellIconsKey))
                    {
                        // "3" is the closed folder, "4" the open one.
                        foreach (string name in new[] { "3", "4" })
                        {
                            // Each value is the icon path plus ,0, the icon index; deleting passes
                            // false so an absent value raises no error.
                            if (setSysDefault) key.SetValue(name, icoFile + ",0");
                            else key.DeleteValue(name, false);
                        }
                    }
                }

                string missing = folders.FirstOrDefault(folder => !Directory.Exists(folder));
                if (missing != null) throw new DirectoryNotFoundException("The folder " + missing + " does not exist.");
                foreach (string folder in folders)
                {
                    SetFolderIcon(folder, icoFile);
                    if (subdir)
                    {
                        // The whole recursive list is read first; an unreadable subfolder throws
                        // here after earlier folders were already changed.
                        foreach (string sub in Directory.GetDirectories(folder, "*", SearchOption.AllDirectories))
                        {
                            SetFolderIcon(sub, icoFile);
                        }
                    }
                }
                return 0;
            }
            catch (Exception e) when (e is UnauthorizedAccessException || e is SecurityException)
            {
                Console.Error.WriteLine(e.Message);
                return 2;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }

        /// <summary>
        /// Writes IconResource=icoFile,0 into the folder's desktop.ini, or with no icoFile removes that
        /// line, and the file too when nothing else is left in it. The other lines stay.
        /// </summary>
        private static void SetFolderIcon(string folder, string icoFile)
        {
            DirectoryInfo dir = new DirectoryInfo(folder);
            string ini = Path.Combine(folder, "desktop.ini");
            bool exists = File.Exists(ini);
            // Reset clears the folder's read-only flag even when desktop.ini is absent, undoing
            // the flag that an apply sets at the end.
            if (icoFile == null)
            {
                dir.Attributes &= ~FileAttributes.ReadOnly;
                if (!exists) return;
            }

            List<string> lines = exists ? File.ReadAllLines(ini).ToList() : new List<string>();
            // Only the first header that matches after trimming, in any letter case, is edited.
            int section = lines.FindIndex(line => line.Trim().Equals(ShellClassInfo, StringComparison.OrdinalIgnoreCase));
            if (section < 0)
            {
                if (icoFile == null) return;
                section = lines.Count;
                lines.Add(ShellClassInfo);
            }
            // Scans the section body up to the next header or the end and removes every
            // IconResource line; i advances only when nothing was removed.
            for (int i = section + 1; i < lines.Count && !IsSection(lines[i]); )
            {
                // The key is the text before the first '=', trimmed, so ' iconresource = x'
                // matches too.
                if (lines[i].Split('=')[0].Trim().Equals(IconResource, StringComparison.OrdinalIgnoreCase)) lines.RemoveAt(i);
                else i++;
            }
            // On reset an emptied section loses its header: [.ShellClassInfo], IconResource=x,0,
            // [ViewState], Mode=4 becomes [ViewState], Mode=4.
            if (icoFile != null) lines.Insert(section + 1, IconResource + "=" + icoFile + ",0");
            else if (section + 1 == lines.Count || IsSection(lines[section + 1])) lines.RemoveAt(section);

            // Windows refuses to overwrite a hidden system file.
            if (exists) File.SetAttributes(ini, FileAttributes.Normal);
            // A file left with only blank lines and headers is deleted, for example
            // [.ShellClassInfo] followed by one blank line.
            if (lines.All(line => line.Trim().Length == 0 || IsSection(line)))
            {
                File.Delete(ini);
                return;
            }
            // The file is always rewritten as UTF-16 little-endian, whatever encoding it was read
            // in.
            File.WriteAllLines(ini, lines, Encoding.Unicode);
            File.SetAttributes(ini, FileAttributes.Hidden | FileAttributes.System);
            // Explorer reads desktop.ini only in a read-only or system folder.
            if (icoFile != null) dir.Attributes |= FileAttributes.ReadOnly;
        }

        private static bool IsSection(string line)
        {
            // Any line starting with [ after leading spaces counts as a header, whether it is
            // closed or not.
            return line.TrimStart().StartsWith("[");
        }
    }
}
