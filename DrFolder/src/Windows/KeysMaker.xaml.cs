/*
 * Window that lists App.Registration's current state when it opens. On request it generates a
 * batch of serial numbers through App.Registration.GetRandomSerialNumber, shows them one per line,
 * copies them to the clipboard and selects them.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DrFolder.Windows
{
	/// <summary>
	/// KeysMaker.xaml 的交互逻辑
	/// </summary>
	public partial class KeysMaker : Window
	{
		public KeysMaker()
		{
			InitializeComponent();
			textBox.Text = "IsRegistered:"			+ App.Registration.IsRegistered.ToString() +
						   "\nActivateDays:"		+ App.Registration.ActivateDays +
						   "\nIsExpired:"			+ App.Registration.IsExpired.ToString() +
						   "\nIsLifetimeLicense:"	+ App.Registration.IsLifetimeLicense.ToString() +
						   "\nRegName:"			+ App.Registration.RegName +
						   "\nRegKey:"				+ App.Registration.RegKey +
						   "\nUsedDays:"			+ App.Registration.UsedDays +
						   "\nUsedTimes:"			+ App.Registration.UsedTimes +
						   "\nIsExcludedKey:"		+ App.Registration.IsExcludedKey.ToString();
		}

		private void button_Click(object sender, RoutedEventArgs e)
		{
			// Both combo boxes carry their values as string Tags. A type of -1 requests a lifetime
			// key, and any other value is passed through as the type.
			int nType = int.Parse((comboBoxType.SelectedItem as ComboBoxItem).Tag as string);
			int nNumber = int.Parse((comboBoxNumber.SelectedItem as ComboBoxItem).Tag as string);
			bool IsLifetimeLicense = (nType == -1);
			List<string> listKeys = new List<string>();
			for (int i = 0; i < nNumber; i++)
			{
				string key = App.Registration.GetRandomSerialNumber(IsLifetimeLicense, nType);
				listKeys.Add(key);
			}
			// Every key is followed by a newline, so three keys give three lines plus an empty
			// fourth.
			textBox.Text ="";
			string all = "";
			foreach (string one in listKeys)
			{
				all += one + "\n";
			}
			textBox.Text = all;
			Clipboard.SetText(all);
			MessageBox.Show("Copied " + listKeys.Count + " reg key(s) to clipboard.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
			textBox.SelectAll();
			textBox.Focus();
		}
	}
}
