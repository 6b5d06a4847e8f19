/*
 * Loads lang\English.xml as both the chosen file and the fallback file. It checks that every
 * listed key, every icon category folder name and every icon name under icons has a text of its
 * own.
 */
using System;
using System.IO;
using Xunit;
using YLLibs;

namespace DrFolder.Tests
{
    public class LanguageFileTests
    {
        [Fact]
        public void EveryKeyTheCodeReadsAndEveryIconNameHasItsText()
        {
            string english = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lang", "English.xml");
            Language lang = new Language(english, english);
            string[] keys = { "AppName", "ProductName", "ProductVersion", "LicensedTo", "TrialVersion", "TrialTime", "ExpiredInfo",
                "RegInfoSaved", "RegInfoCleared", "EnterValidRegistrationInfo", "LangChanged", "HelpTranslate", "VersionUpdateMessage",
                "SelectDesiredFolder", "EnterValidFolder", "EnterValidFile", "ReadHowToAddOwnIconSection", "ReloginTip",
                "PNGtoICOconvertor", "PNGtoICOconvertorHeader", "BMPtoICOconvertor", "BMPtoICOconvertorHeader",
                "JPGtoICOconvertor", "JPGtoICOconvertorHeader", "GIFtoICOconvertor", "GIFtoICOconvertorHeader",
                "SelectFolderToSaveIcoFile", "EnterValidFileToConvert", "FileNotExist", "FailedToCreateOutputDir",
                "ConvertCompleteTip", "ShellMenuItemText" };
            foreach (string key in keys)
            {
                // The indexer returns the key itself when neither file has it, so inequality means
                // the text exists.
                Assert.NotEqual(key, lang[key]);
            }
            // IconPicker looks a category up by its folder name, an icon by its name with underscores for spaces.
            string[] categories = Directory.GetDirectories(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "icons"));
            // Without this check the loop below could pass with no folders to look at.
            Assert.NotEmpty(categories);
            foreach (string category in categories)
            {
                Assert.NotEqual(Path.GetFileName(category), lang[Path.GetFileName(category)]);
                foreach (string icon in Directory.GetFiles(category, "*.ico"))
                {
                    // A file named My Icon.ico is looked up as My_Icon.
                    string key = Path.GetFileNameWithoutExtension(icon).Replace(' ', '_');
                    Assert.NotEqual(key, lang[key]);
                }
            }
        }
    }
}
