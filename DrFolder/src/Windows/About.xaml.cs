using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Reflection;
using YLLibs;

namespace DrFolder.Windows
{
	/// <summary>
	/// About.xaml 的交互逻辑
	/// </summary>
	public partial class About : Window
	{
		public About()
		{
			InitializeComponent();

			App.Lang.ReplaceWindowStrings(this);

			textBlockInfo.Text = App.Lang["ProductName"] + " " +
				FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductName + "\n" +
				App.Lang["ProductVersion"] + " " + Assembly.GetExecutingAssembly().GetName().Version.ToString() + "\n" +
				FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).LegalCopyright;

			LicenseInfo.Text = App.Registration.IsRegistered ?
				App.Lang["LicensedTo"] + App.Registration.RegName :
				App.Lang["TrialVersion"];

			if (App.Registration.IsRegistered)
			{
				buttonClearRegInfo.Visibility = System.Windows.Visibility.Visible;
			}
			else
			{
				// Hidden rather than Collapsed, so the button keeps its layout space.
				buttonClearRegInfo.Visibility = System.Windows.Visibility.Hidden;
			}
		}

		private void Window_SourceInitialized(object sender, EventArgs e)
		{
			Global.DisableMaximizeBox(this);
			Global.DisableMinimizeBox(this);
		}

		private void buttonCancel_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void buttonClearRegInfo_Click(object sender, RoutedEventArgs e)
		{
			// The license text in this open window is not refreshed after clearing; only the
			// message box reports it.
			App.Registration.RegName = "";
			App.Registration.RegKey = "";

			MessageBox.Show(App.Lang["RegInfoCleared"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Information);
		}
	}
}
