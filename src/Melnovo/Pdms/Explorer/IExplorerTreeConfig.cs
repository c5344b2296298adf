using System.Collections;

using Melnovo.ApplicationFramework;
using Melnovo.ApplicationFramework.Presentation;
using Melnovo.Pdms.Database;

namespace Melnovo.Pdms.Explorer
{
    /// <summary>
    /// How an explorer tree shows its elements and what it offers on them.
    /// </summary>
    public interface IExplorerTreeConfig
    {
        /// <summary>
        /// The tree selects the current element whenever it changes.
        /// </summary>
        bool FollowCE { get; set; }

        /// <summary>
        /// Selecting a node makes its element the current element.
        /// </summary>
        bool ChangeCE { get; set; }

        /// <summary>
        /// Elements without members are shown.
        /// </summary>
        bool ShowLeaves { get; set; }

        /// <summary>
        /// Members are grouped in one folder per element type.
        /// </summary>
        bool CreateFolders { get; set; }

        bool ShowDbNodes { get; set; }

        /// <summary>
        /// ExplorerEditMode flags.
        /// </summary>
        byte EditMode { get; set; }

        /// <summary>
        /// Filter names offered in the filter box, each with its filter or null.
        /// </summary>
        Hashtable Filters { get; set; }

        /// <summary>
        /// Filters whose elements are left out of the tree, with their members.
        /// </summary>
        ArrayList ExtraHides { get; set; }

        IExplorerNodeFontStyle FontStyle { get; set; }

        MenuTool ContextMenu { get; set; }

        /// <summary>
        /// The menu popped up when a node is dropped on another.
        /// </summary>
        MenuTool RightContextMenu { get; set; }

        DbNounField NounFieldForFolders { get; set; }

        Command DoubleClickCommand { get; set; }
    }
}
