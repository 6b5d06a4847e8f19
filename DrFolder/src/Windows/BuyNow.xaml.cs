/*
 * Trial-status dialog that shows the remaining and total trial days as text and as a progress bar.
 * It opens the order page or an EnterKey child dialog, and on a double-click with left Ctrl and
 * left Alt held it opens KeysMaker.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using YLLibs;

namespace DrFolder.Windows
{
	/// <summary>
	/// BuyNow.xaml 的交互逻辑
	/// </summary>
	public partial class BuyNow : Window
	{
		public BuyNow()
		{
			InitializeComponent();

			App.Lang.ReplaceWindowStrings(this);

			// Remaining days are clamped at zero and the bar value at MAX_TRIAL_DAYS, so with 30
			// allowed and 35 used the label shows 0 of 30 and the bar is full.
			labelTrialTime.Content = string.Format(App.Lang["TrialTime"],
				Math.Max(App.MAX_TRIAL_DAYS - App.Registration.UsedDays, 0), App.MAX_TRIAL_DAYS);

			Progress.Minimum = 0;
			Progress.Maximum = App.MAX_TRIAL_DAYS;
			Progress.Value = Math.Min(App.Registration.UsedDays, App.MAX_TRIAL_DAYS);
		}

		private void buttonOrderNow_Click(object sender, RoutedEventArgs e)
		{
			// Go to the purchase page.
			Global.ShellOpen(App.urlOrderNow);
		}

		private void buttonEnterRegKey_Click(object sender, RoutedEventArgs e)
		{
			EnterKey dlg = new EnterKey();
			dlg.Owner = this;
			dlg.ShowDialog();
		}

		private void buttonOK_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void Window_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftAlt))
			{
				KeysMaker wnd = new KeysMaker();
				wnd.Owner = this;
				wnd.ShowDialog();
			}
		}
	}
}
