/*
 * Stores the settings of one explorer tree as plain properties, with no checks and no behaviour of
 * its own. An explorer control reads it when built and again on later rebuilds and events, so some
 * changes reach an existing control and some do not.
 */
using System.Collections;

using Melnovo.ApplicationFramework;
using Melnovo.ApplicationFramework.Presentation;
using Melnovo.Pdms.Database;
using Melnovo.Pdms.Explorer;

namespace Melnovo.Pdms.Presentation.ExplorerControl
{
    /// <summary>
    /// Explorer tree config. By default the tree changes the CE and shows leaves, and everything
    /// else is off or empty.
    /// </summary>
    public class ExplorerTreeConfig : IExplorerTreeConfig
    {
        /// <summary>
        /// Copied into the control at construction; later changes here do not reach an existing
        /// control.
        /// </summary>
        private bool mFollowCE;
        private bool mChangeCE = true;
        private bool mShowLeaves = true;
        private bool mCreateFolders;
        private bool mShowDbNodes;
        /// <summary>
        /// Holds ExplorerEditMode flags as a byte, for example 3 for Edit and Drag; zero turns
        /// dragging off.
        /// </summary>
        private byte mEditMode;
        /// <summary>
        /// Starts empty, not null; each key is a name listed in the filter box, and its value is
        /// used as the filter only when it is a BaseFilter.
        /// </summary>
        private Hashtable mFilters = new Hashtable();
        /// <summary>
        /// Copied at construction; setting null gives the control an empty hide list.
        /// </summary>
        private ArrayList mExtraHides = new ArrayList();
        /// <summary>
        /// A fresh font style with no right-hand attribute, so node text is the name alone until
        /// one is set.
        /// </summary>
        private IExplorerNodeFontStyle mFontStyle = new ExplorerNodeFontStyle();
        private MenuTool mContextMenu;
        private MenuTool mRightContextMenu;
        private DbNounField mNounFieldForFolders;
        /// <summary>
        /// Run on a node double click after the node's element is made the CE; null leaves double
        /// clicks to the tree.
        /// </summary>
        private Command mDoubleClickCommand;

        public bool FollowCE
        {
            get { return mFollowCE; }
            set { mFollowCE = value; }
        }

        public bool ChangeCE
        {
            get { return mChangeCE; }
            set { mChangeCE = value; }
        }

        public bool ShowLeaves
        {
            get { return mShowLeaves; }
            set { mShowLeaves = value; }
        }

        public bool CreateFolders
        {
            get { return mCreateFolders; }
            set { mCreateFolders = value; }
        }

        public bool ShowDbNodes
        {
            get { return mShowDbNodes; }
            set { mShowDbNodes = value; }
        }

        public byte EditMode
        {
            get { return mEditMode; }
            set { mEditMode = value; }
        }

        public Hashtable Filters
        {
            get { return mFilters; }
            set { mFilters = value; }
        }

        public ArrayList ExtraHides
        {
            get { return mExtraHides; }
            set { mExtraHides = value; }
        }

        public IExplorerNodeFontStyle FontStyle
        {
            get { return mFontStyle; }
            set { mFontStyle = value; }
        }

        public MenuTool ContextMenu
        {
            get { return mContextMenu; }
            set { mContextMenu = value; }
        }

        public MenuTool RightContextMenu
        {
            get { return mRightContextMenu; }
            set { mRightContextMenu = value; }
        }

        public DbNounField NounFieldForFolders
        {
            get { return mNounFieldForFolders; }
            set { mNounFieldForFolders = value; }
        }

        public Command DoubleClickCommand
        {
            get { return mDoubleClickCommand; }
            set { mDoubleClickCommand = value; }
        }
    }
}
