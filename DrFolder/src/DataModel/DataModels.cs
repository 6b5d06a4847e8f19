/*
 * Plain data holders for the language menu, file and folder lists and the icon-selected event,
 * plus the command that language menu entries run. Executing that command stores the chosen item's
 * Name under langFile in App.RegSettings, then confirms with a message box built from App.Lang
 * strings.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;

namespace DrFolder.DataModel
{
	class LangMenuItem
	{
		public string DisplayName { get; set; }
		public string FullName { get; set; }
		public string Name { get; set; }
		public bool Enabled { get; set; }
		public ICommand Command { get; set; }
		public string IconPath { get; set; }
	}

	class LangMenuItemCommand : ICommand
	{
		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter)
		{
			// The command is always enabled, so nothing in this class raises CanExecuteChanged.
			return true;
		}
		
		public void Execute(object parameter)
		{
			LangMenuItem item = parameter as LangMenuItem;
			App.RegSettings["langFile"] = item.Name;
			
			MessageBox.Show(string.Format(App.Lang["LangChanged"], item.DisplayName), App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Asterisk);
		}
	}

	class FileItem
	{
		public string Name { get; set; }
		public string Path { get; set; }
		public string NameWithoutExtension { get; set; }
		public string TranslatedName { get; set; }
	}

	public class FolderItem
	{
		public string Name { get; set; }
		public string Path { get; set; }
		public string TranslatedName { get; set; }
	}

	public class IcoSelectedEventArgs : EventArgs
	{
		public string fullName { get; set; }
	}
}
