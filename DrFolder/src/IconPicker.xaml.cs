/*
 * Lets the user pick an icon file in two steps. The constructor lists each subfolder of the
 * module's icons folder as a category. Selecting a category refills the file list with that
 * folder's .ico files. Selecting a file raises icoSelected with the file's full path. Both list
 * boxes are bound once to the collections, so later changes reach the UI through Clear and Add.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Collections.ObjectModel;
using System.IO;
using DrFolder.DataModel;
using YLLibs;

namespace DrFolder
{
    /// <summary>
    /// Interaction logic for IconPicker.xaml
    /// </summary>
    public partial class IconPicker : UserControl
    {
        private ObservableCollection<FolderItem> listFolders = new ObservableCollection<FolderItem>();
        private ObservableCollection<FileItem> listFiles = new ObservableCollection<FileItem>();
        public event EventHandler icoSelected;

        public IconPicker()
        {
            InitializeComponent();
            
             // Returns before any disk access in the designer. At runtime Directory.GetDirectories
             // throws if the icons folder is missing.
             if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                return;

            listFolders.Clear();
            DirectoryInfo di;
            string[] directories = Directory.GetDirectories( Global.ModulePath + @"\icons", "*", SearchOption.TopDirectoryOnly );
            foreach( string fullName in directories )
            {
                di = new DirectoryInfo( fullName );
                // The folder name itself is the translation key.
                listFolders.Add( new FolderItem() { Path = di.FullName, Name = di.Name, TranslatedName = App.Lang[di.Name] } );
            }
            listBoxFolder.ItemsSource = listFolders;
            listBoxFiles.ItemsSource = listFiles;
        }

        private void listBoxFolder_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            var selectedFolder = (sender as ListBox).SelectedItem as FolderItem;

            // Clearing first means only the newly selected folder's icons are shown.
            listFiles.Clear();
            // A deselected category (Ctrl-click) leaves the file list empty.
            if( selectedFolder == null ) return;
            FileInfo fi;
            string[] files = Directory.GetFiles( selectedFolder.Path, "*.ico", SearchOption.TopDirectoryOnly );
            foreach( string fileFullName in files )
            {
                fi = new FileInfo( fileFullName );
                FileItem item = new FileItem();
                item.Name = fi.Name;
                item.Path = fi.FullName;
                item.NameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension( fi.Name );
                // The key is the bare file name with spaces made underscores, so "Red Star.ico" is
                // looked up as "Red_Star".
                item.TranslatedName = App.Lang[item.NameWithoutExtension.Replace( ' ', '_' )];
                listFiles.Add( item );
            }
        }

        private void listBoxFolder_MouseDoubleClick( object sender, MouseButtonEventArgs e )
        {
            var selectedFolder = (sender as ListBox).SelectedItem as FolderItem;
            if( selectedFolder == null ) return;

            Global.ShellOpen( selectedFolder.Path );
        }

        private void listBoxFiles_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            var selected = (sender as ListBox).SelectedItem as FileItem;
            // The selection is null when it is removed, for example after listFiles is cleared on
            // a folder change, so no event is raised then.
            if( selected == null ) return;

            if( icoSelected != null )
            {
                // Handlers receive this as plain EventArgs and must cast it to read fullName.
                IcoSelectedEventArgs arg = new IcoSelectedEventArgs();
                arg.fullName = selected.Path;
                icoSelected( this, arg );
            }
        }


    }
}
