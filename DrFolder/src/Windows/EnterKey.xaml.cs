/*
 * Dialog that saves a registration name and key to App.Registration when both boxes are non-empty,
 * then confirms and closes; otherwise it shows an error and stays open.
 */
using System.Windows;
using System.Windows.Controls;

namespace DrFolder.Windows
{
	/// <summary>
	/// EnterKey.xaml 的交互逻辑
	/// </summary>
	public partial class EnterKey : Window
	{
		public EnterKey()
		{
			InitializeComponent();

			App.Lang.ReplaceWindowStrings(this);
		}

		private void buttonOK_Click(object sender, RoutedEventArgs e)
		{
			// Only emptiness is checked here, so whitespace counts as content.
			if ((textBoxName.Text.Length > 0) && (textBoxKey.Text.Length > 0))
			{
				App.Registration.RegName = textBoxName.Text;
				App.Registration.RegKey = textBoxKey.Text;

				MessageBox.Show(App.Lang["RegInfoSaved"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Information);
				Close();
			}
			else
			{
				MessageBox.Show(App.Lang["EnterValidRegistrationInfo"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}
	}
}
