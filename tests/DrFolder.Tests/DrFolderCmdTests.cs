/*
 * Runs DrFolderCmd's Main in process and checks the desktop.ini files, the folder flag and the
 * registry values it leaves, plus the exit code for a missing folder. The registry test writes
 * HKEY_LOCAL_MACHINE for real, so it passes only when run with rights to that key.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace DrFolder.Tests
{
    public class DrFolderCmdTests
    {
        [Fact]
        public void ApplyWithSubfoldersThenResetKeepsTheOtherLines()
        {
            string root = Path.Combine(Path.GetTempPath(), "DrFolderCmdTests " + Guid.NewGuid());
            string sub = Path.Combine(root, "sub", "deeper");
            Directory.CreateDirectory(sub);
            string subIni = Path.Combine(root, "sub", "desktop.ini");
            // The middle folder starts with its own desktop.ini in another section, to show that
            // its lines survive both apply and reset.
            File.WriteAllLines(subIni, new[] { "[ViewState]", "Mode=4" });
            string ico = Path.Combine(root, "my icon.ico");
            File.WriteAllBytes(ico, new byte[0]);
            try
            {
                Assert.Equal(0, DrFolderCmd.Program.Main(new[] { "-folder", root, "-ico", ico, "-subdir", "yes" }));
                // root, root\sub and root\sub\deeper: the direct target plus two levels reached
                // only through -subdir yes.
                foreach (string folder in new[] { root, Path.GetDirectoryName(sub), sub })
                {
                    Assert.Contains("IconResource=" + ico + ",0", File.ReadAllLines(Path.Combine(folder, "desktop.ini")));
                }
                Assert.Contains("Mode=4", File.ReadAllLines(subIni));

                // No -ico means reset.
                Assert.Equal(0, DrFolderCmd.Program.Main(new[] { "-folder", root, "-subdir", "yes" }));
                Assert.False(File.Exists(Path.Combine(root, "desktop.ini")));
                Assert.False(File.Exists(Path.Combine(sub, "desktop.ini")));
                // The emptied [.ShellClassInfo] header is removed too, so the file matches its
                // starting lines exactly.
                Assert.Equal(new[] { "[ViewState]", "Mode=4" }, File.ReadAllLines(subIni));
                Assert.False(new DirectoryInfo(root).Attributes.HasFlag(FileAttributes.ReadOnly));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void SetThenResetTheSystemDefaultFolderIcon()
        {
            const string shellIcons = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Icons";
            Assert.Equal(0, DrFolderCmd.Program.Main(new[] { "-ico", "C:\\icons\\a.ico", "-set_sysdefault_folder", "yes" }));
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(shellIcons))
            {
                Assert.Equal("C:\\icons\\a.ico,0", key.GetValue("3"));
                Assert.Equal("C:\\icons\\a.ico,0", key.GetValue("4"));
            }
            Assert.Equal(0, DrFolderCmd.Program.Main(new[] { "-reset_sysdefault_folder", "yes" }));
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(shellIcons))
            {
                Assert.Null(key.GetValue("3"));
                Assert.Null(key.GetValue("4"));
            }
        }

        [Fact]
        public void AMissingFolderFailsWithExitCodeOne()
        {
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // DirectoryNotFoundException is not an access error, so the result is 1; a.ico is
            // never opened.
            Assert.Equal(1, DrFolderCmd.Program.Main(new[] { "-folder", missing, "-ico", "a.ico", "-subdir", "no" }));
        }
    }
}
