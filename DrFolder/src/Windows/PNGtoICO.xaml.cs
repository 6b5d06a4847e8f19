/*
 * Batch converter that turns picture files into .ico files through
 * ImageHelper.ImagingHelper.ConvertToIcon. The constructor's mode sets the title, header and
 * open-file filter. Add appends the chosen paths to a newline-separated text box and fills the
 * output folder from the first file if that box is empty. Convert reads the list, icon size and
 * aspect choice from the UI, validates the inputs and the folder, then converts each file and
 * reports success, failure and total counts.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using Microsoft.Win32;
using System.IO;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using DrFolder.Helper;

namespace DrFolder.Windows
{
	/// <summary>
	/// PNGtoICO.xaml 的交互逻辑
	/// </summary>
	public partial class PNGtoICO : Window
	{
		/// <summary>
		/// The mode only picks the window text and file filter; the conversion is the same for
		/// every mode.
		/// </summary>
		public enum ConvertorMODE : int
		{
			PNG_To_ICO,
			BMP_To_ICO,
			JPG_To_ICO,
			GIF_To_ICO,
		};

		/// <summary>
		/// The constructor fixes the title and filter, so setting CurrentMode later does not change
		/// them.
		/// </summary>
		private ConvertorMODE _CurrentMode;
		public ConvertorMODE CurrentMode
		{
			get { return _CurrentMode; }
			set { _CurrentMode = value; }
		}
		/// <summary>
		/// Set by the constructor for the chosen mode and used by the Add dialog.
		/// </summary>
		private string AddFileDefaultExt;
		private string AddFileFilter;

		public PNGtoICO(ConvertorMODE mode)
		{
			InitializeComponent();

			App.Lang.ReplaceWindowStrings(this);

			CurrentMode = mode;

			if (mode == ConvertorMODE.PNG_To_ICO)
			{
				this.Title = App.Lang["PNGtoICOconvertor"];
				textBlockHeader.Text = App.Lang["PNGtoICOconvertorHeader"];

				AddFileDefaultExt = ".png";
				AddFileFilter = "PNG Files (*.png)|*.png";
			}
			if (mode == ConvertorMODE.BMP_To_ICO)
			{
				this.Title = App.Lang["BMPtoICOconvertor"];
				textBlockHeader.Text = App.Lang["BMPtoICOconvertorHeader"];

				AddFileDefaultExt = ".bmp";
				AddFileFilter = "BMP Files (*.bmp)|*.bmp";
			}
			if (mode == ConvertorMODE.JPG_To_ICO)
			{
				this.Title = App.Lang["JPGtoICOconvertor"];
				textBlockHeader.Text = App.Lang["JPGtoICOconvertorHeader"];

				AddFileDefaultExt = ".jpg";
				AddFileFilter = "JPG Files (*.jpg)|*.jpg";
			}
			if (mode == ConvertorMODE.GIF_To_ICO)
			{
				this.Title = App.Lang["GIFtoICOconvertor"];
				textBlockHeader.Text = App.Lang["GIFtoICOconvertorHeader"];

				AddFileDefaultExt = ".gif";
				AddFileFilter = "GIF Files (*.gif)|*.gif";
			}
		}

		private void buttonAdd_Click(object sender, RoutedEventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Multiselect = true;
			dlg.DefaultExt = AddFileDefaultExt;
			dlg.Filter = AddFileFilter;

			if (dlg.ShowDialog() == true)
			{
				foreach (string file in dlg.FileNames)
				{
					// A newline goes before every path except the first, so the box holds one path
					// per line.
					textBoxFileList.Text += (textBoxFileList.Text.Length == 0 ? "" : "\n") + file;
					if (textBoxOutputDir.Text.Length == 0)
					{
						textBoxOutputDir.Text = System.IO.Path.GetDirectoryName(file);
					}
				}
			}
		}

		private void buttonClear_Click(object sender, RoutedEventArgs e)
		{
			// Only the file list is cleared; the output folder stays.
			textBoxFileList.Text = "";
		}

		private void buttonBrowse_Click(object sender, RoutedEventArgs e)
		{
			System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
			dlg.Description = App.Lang["SelectFolderToSaveIcoFile"];

			if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				textBoxOutputDir.Text = dlg.SelectedPath;
			}
		}

		private void buttonConvert_Click(object sender, RoutedEventArgs e)
		{
			List<string> listInput = new List<string>();
			// Splitting on both CR and LF handles pasted Windows line endings, and the trim and
			// length check drop the empty pieces this produces.
			foreach (string one in textBoxFileList.Text.Split(new char[] {'\r', '\n'}))
			{
				string item = one.Trim();
				if (item.Length > 0)
				{
					listInput.Add(item);
				}
			}
			string OutputDir = textBoxOutputDir.Text;
			// Size and aspect choice come from the selected items' Tags. Aspect is preserved only
			// when the Tag reads yes, in any case.
			int nSize = int.Parse((comboBoxSize.SelectedItem as ComboBoxItem).Tag as string);
			bool bPreserveAspectRatio = ((comboBoxPreserveAspectRatio.SelectedItem as ComboBoxItem).Tag as string).ToLower().Equals("yes");

			if (listInput.Count == 0)
			{
				MessageBox.Show(App.Lang["EnterValidFileToConvert"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}

			// Every input is checked before any is converted, so one missing file stops the whole
			// batch with nothing written.
			foreach (string inputpath in listInput)
			{
				if (!File.Exists(inputpath))
				{
					MessageBox.Show(string.Format(App.Lang["FileNotExist"], inputpath), App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}
			}

			if (OutputDir.Length == 0)
			{
				MessageBox.Show(App.Lang["EnterValidFolder"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}

			if (!Directory.Exists(OutputDir))
			{
				// We donot use DrFolder to create (if not exist) directoires 
				// like "C:\ProgramData\DrFolder\LocalAppData\Documents and Settings\..."
				// because that may confuse user
				// and we use directly Directoey.CreateDirectory to create the specified directory.
				try
				{
					Directory.CreateDirectory(OutputDir);
				}
				catch
				{
					MessageBox.Show(App.Lang["FailedToCreateOutputDir"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}
			}

			int total = 0;
			int success = 0;
			int failed = 0;
			HashSet<string> written = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

			foreach (string inputpath in listInput)
			{
				// The icon takes the input's name without its extension, placed in the output
				// folder. For example, photo.png with output folder out\ gives out\photo.ico,
				// because the trailing backslash is trimmed before one is added.
				string outputpath = OutputDir.TrimEnd(new char[] {'\\'}) + "\\" + System.IO.Path.GetFileNameWithoutExtension(inputpath) + ".ico";

				// An icon this batch already wrote under the same name is not overwritten; that input
				// counts as failed, as does a picture that can't be read or an icon that can't be written.
				bool retval;
				try
				{
					// The name is recorded before conversion runs, so it stays taken even if that
					// conversion fails. Matching ignores case, so a.png and A.JPG from any folders
					// collide.
					retval = written.Add(outputpath) && Helper.ImageHelper.ImagingHelper.ConvertToIcon(inputpath, outputpath, nSize, bPreserveAspectRatio);
				}
				catch
				{
					retval = false;
				}

				total++;
				if (retval == true)
				{
					success++;
				}
				else
				{
					failed++;
				}
			}
			// ConvertCompleteTip receives success, failed and total in that order; total always
			// equals success plus failed.
			MessageBox.Show(string.Format(App.Lang["ConvertCompleteTip"], success, failed, total), App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Information);
		}
	}
}
