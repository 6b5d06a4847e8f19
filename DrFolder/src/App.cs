/*
 * Holds application-wide static settings shared by all windows: a registry wrapper for settings,
 * registration data, the loaded language, paths to files in the module folder, and product web
 * addresses. Static initializers run in declaration order, so fields that depend on others must
 * stay below them.
 */
using System.Windows;
using YLLibs;

namespace DrFolder
{
    public partial class App : Application
    {
        public static RegistryKeyValue RegSettings = new RegistryKeyValue( "SOFTWARE\\DrFolder" );
        public static AppRegistration Registration = new AppRegistration( "SOFTWARE\\DrFolder\\Registration", "DrFolder", Global.ModulePath + "\\excludedKeys.txt" );
        /// <summary>
        /// Depends on RegSettings being set above. The language file comes from the registry value
        /// langFile, with English.xml as the default, and the English file path is passed as well.
        /// </summary>
        public static Language Lang = new Language( Global.ModulePath + "\\lang\\" + RegSettings["langFile", "English.xml"], Global.ModulePath + "\\lang\\English.xml" );
        public static int MAX_TRIAL_DAYS = 30;

        public static string drFolderCmdFile = Global.ModulePath + "\\DrFolderCmd.exe";
        public static string pdfFileManual = Global.ModulePath + "\\Manual.pdf";

        public static string urlHelpTranslate = "http://hi.vendor.example/products/dr-folder/translation";
        public static string urlSupport = "http://hi.vendor.example/products/dr-folder/support";
        public static string urlOrderNow = "http://hi.vendor.example/products/dr-folder/purchase";
        public static string urlVersionCheck = "0";
        public static string urlDownload = "http://hi.vendor.example/products/dr-folder/download";
    }
}
