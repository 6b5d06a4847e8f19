// Replacement for SharpShell, which NuGet here does not serve: the context-menu base class and the
// attribute that DrFolderExtension uses, and one call through which a host plays Explorer's part.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SharpShell.Attributes
{
    public enum AssociationType
    {
        AllFilesAndFolders,
    }

    /// <summary>
    /// Names the shell items a server is registered for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class COMServerAssociationAttribute : Attribute
    {
        public COMServerAssociationAttribute(AssociationType associationType)
        {
            AssociationType = associationType;
        }

        public AssociationType AssociationType { get; private set; }
    }
}

namespace SharpShell.SharpContextMenu
{
    public abstract class SharpContextMenu
    {
        /// <summary>
        /// The paths of the items selected in the shell, filled by the host.
        /// </summary>
        protected IEnumerable<string> SelectedItemPaths { get; private set; }

        protected abstract bool CanShowMenu();

        protected abstract ContextMenuStrip CreateMenu();

        /// <summary>
        /// What the shell asks for: the menu for the selected paths, or null when the extension
        /// shows none for them.
        /// </summary>
        public ContextMenuStrip QueryContextMenu(IEnumerable<string> selectedItemPaths)
        {
            SelectedItemPaths = selectedItemPaths.ToList();
            return CanShowMenu() ? CreateMenu() : null;
        }
    }
}
