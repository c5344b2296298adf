/*
 * Shows a root element and its members as a WinForms tree under a filter box, and keeps that tree
 * in step with the current selection and current element. Rebuild is the single path that fills
 * the tree: it recreates every node through CreateNode, records each shown element's node in
 * mNodes and restores the earlier selection. User clicks go through NodeSelected, which sets the
 * selection and, with ChangeCE, the current element; code-driven selection sets mUpdating so
 * Tree_AfterSelect stays quiet. The static settings are shared by every instance, while filter,
 * hide and root changes each trigger a full rebuild.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using Melnovo.ApplicationFramework;
using Melnovo.ApplicationFramework.Presentation;
using Melnovo.Pdms.Database;
using Melnovo.PDMS.Database.Filters;
using Melnovo.Pdms.Explorer;
using Melnovo.Pdms.Shared;

namespace Melnovo.Pdms.Presentation.ExplorerControl
{
    /// <summary>
    /// Explorer tree of a root element and its members, below a filter box. Elements that a hide
    /// filter passes are left out with their members; selecting a node selects its element.
    /// </summary>
    public class ExplorerCtrl : UserControl, IExplorer
    {
        #region Delegates and events

        /// <summary>
        /// folderType is the folder's element type when a folder node is selected, else null.
        /// </summary>
        public delegate void SelectedElementChanged(DbElement ele, DbElementType folderType);

        /// <summary>
        /// Raised on a right click after the node is selected; xpos and ypos are the click position
        /// in the tree's client coordinates, and folderType follows the same rule as in
        /// SelectedElementChanged.
        /// </summary>
        public delegate void PopupMenu(DbElement ele, DbElementType folderType, double xpos, double ypos);

        /// <summary>
        /// Raised once for each selection made by the user or through selectElement, after the
        /// selection and any CE change are set; code-driven selection in Rebuild and ShowElement
        /// does not raise it.
        /// </summary>
        public event SelectedElementChanged SelectedElementChangedEvent;

        public event PopupMenu PopupMenuEvent;

        #endregion

        #region Fields

        /// <summary>
        /// Static, so one change applies to every explorer control at once; DisplayFolders takes
        /// effect only at each control's next Rebuild.
        /// </summary>
        private static bool mAutoCollapse;
        private static bool mExpandToCE = true;
        private static bool mDisplayFolders = true;

        /// <summary>
        /// Held rather than copied, so later changes to the config's ShowLeaves, CreateFolders,
        /// ChangeCE or DoubleClickCommand reach this control at its next rebuild or event;
        /// FollowCE, ContextMenu and ExtraHides are copied once in the constructor.
        /// </summary>
        private readonly IExplorerTreeConfig mConfig;
        /// <summary>
        /// This control's own copy of the config's hides, so AddExtraHide and RemoveExtraHide leave
        /// the config's list unchanged, and later edits to that list do not reach this control.
        /// </summary>
        private readonly ArrayList mExtraHides;
        /// <summary>
        /// The node of each element in the tree.
        /// </summary>
        private readonly Hashtable mNodes = new Hashtable();
        /// <summary>
        /// May be null or a null element, in which case Rebuild leaves the tree empty.
        /// </summary>
        private DbElement mRoot;
        private MenuTool mContextMenu;
        /// <summary>
        /// Starts from the config but can then be switched for this control alone without touching
        /// the config.
        /// </summary>
        private bool mFollowCE;
        /// <summary>
        /// Set while the code itself selects nodes, so no selection event is raised.
        /// </summary>
        private bool mUpdating;

        private Panel mFilterPanel;
        private CheckBox mFilterCheckBox;
        private ComboBox mFilterComboBox;
        private TreeView mTree;

        #endregion

        #region Constructors

        /// <summary>
        /// Explorer of the first world of the database type.
        /// </summary>
        public ExplorerCtrl(DbType type, IExplorerTreeConfig config)
            : this(type, MDB.CurrentMDB.GetFirstWorld(type), config)
        {
        }

        /// <summary>
        /// The tree's database type is taken from the root itself.
        /// </summary>
        public ExplorerCtrl(DbElement root, IExplorerTreeConfig config)
            : this(root.DbType, root, config)
        {
        }

        public ExplorerCtrl(DbType type, DbElement root, IExplorerTreeConfig config)
        {
            mConfig = config;
            mRoot = root;
            mFollowCE = config.FollowCE;
            mContextMenu = config.ContextMenu;
            // A null hide list in the config becomes an empty one, so CreateNode can loop over it
            // without a null check.
            mExtraHides = config.ExtraHides == null ? new ArrayList() : new ArrayList(config.ExtraHides);

            // Must run before Rebuild, which reads the tree and the filter box.
            InitializeComponent();
            // The static event holds on to this control until Dispose removes the handler.
            CurrentElement.CurrentElementChanged += new EventHandler(CurrentElement_Changed);
            // The filter box's first entry is already chosen but the box is unchecked, so this
            // first build is unfiltered.
            Rebuild();
        }

        /// <summary>
        /// The first sorted filter name is chosen before the change handlers are attached, so that
        /// choice triggers no rebuild. The tree is added before the panel so that, by WinForms
        /// docking order, the panel takes the top strip and the tree fills the rest. Drop is
        /// allowed when the config's edit mode has any flag, for example 2 for Drag alone.
        /// </summary>
        private void InitializeComponent()
        {
            mFilterCheckBox = new CheckBox();
            mFilterCheckBox.Text = "Filter";
            mFilterCheckBox.Width = 60;
            mFilterCheckBox.Dock = DockStyle.Left;
            mFilterComboBox = new ComboBox();
            mFilterComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            mFilterComboBox.Dock = DockStyle.Fill;
            if (mConfig.Filters != null)
            {
                ArrayList names = new ArrayList(mConfig.Filters.Keys);
                names.Sort();
                mFilterComboBox.Items.AddRange(names.ToArray());
            }
            if (mFilterComboBox.Items.Count > 0)
            {
                mFilterComboBox.SelectedIndex = 0;
            }
            mFilterPanel = new Panel();
            mFilterPanel.Height = 24;
            mFilterPanel.Dock = DockStyle.Top;
            mFilterPanel.Controls.Add(mFilterComboBox);
            mFilterPanel.Controls.Add(mFilterCheckBox);

            mTree = new TreeView();
            mTree.Dock = DockStyle.Fill;
            mTree.HideSelection = false;
            mTree.AllowDrop = mConfig.EditMode != (byte)ExplorerEditMode.None;

            Controls.Add(mTree);
            Controls.Add(mFilterPanel);

            mFilterCheckBox.CheckedChanged += new EventHandler(FilterCheckBox_CheckedChanged);
            mFilterComboBox.SelectedIndexChanged += new EventHandler(FilterComboBox_SelectedIndexChanged);
            mTree.AfterSelect += new TreeViewEventHandler(Tree_AfterSelect);
            mTree.NodeMouseClick += new TreeNodeMouseClickEventHandler(Tree_NodeMouseClick);
            mTree.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(Tree_NodeMouseDoubleClick);
            mTree.ItemDrag += new ItemDragEventHandler(Tree_ItemDrag);
            mTree.DragOver += new DragEventHandler(Tree_DragOver);
            mTree.DragDrop += new DragEventHandler(Tree_DragDrop);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A new delegate for the same method and target compares equal, so this removes
                // the handler added in the constructor.
                CurrentElement.CurrentElementChanged -= new EventHandler(CurrentElement_Changed);
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Properties

        /// <summary>
        /// With FollowCE, other branches are collapsed before the tree expands to the CE.
        /// </summary>
        public static bool AutoCollapse
        {
            get { return mAutoCollapse; }
            set { mAutoCollapse = value; }
        }

        /// <summary>
        /// RefreshToCE expands to and selects the current element.
        /// </summary>
        public static bool ExpandToCE
        {
            get { return mExpandToCE; }
            set { mExpandToCE = value; }
        }

        /// <summary>
        /// Folders are made only while this is on and the config asks for them.
        /// </summary>
        public static bool DisplayFolders
        {
            get { return mDisplayFolders; }
            set { mDisplayFolders = value; }
        }

        /// <summary>
        /// Changes this control only; it is read on each current-element change.
        /// </summary>
        public bool FollowCE
        {
            get { return mFollowCE; }
            set { mFollowCE = value; }
        }

        /// <summary>
        /// The menu popped up on a right click; null means no menu.
        /// </summary>
        public MenuTool ExplorerContextMenu
        {
            get { return mContextMenu; }
            set { mContextMenu = value; }
        }

        /// <summary>
        /// Setting a different value raises the check box's change event and so rebuilds the tree.
        /// </summary>
        public bool FilterBoxChecked
        {
            get { return mFilterCheckBox.Checked; }
            set { mFilterCheckBox.Checked = value; }
        }

        /// <summary>
        /// The filter name chosen in the filter box, or null.
        /// </summary>
        public string CurrentFilter
        {
            get { return (string)mFilterComboBox.SelectedItem; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Hides are compared with Contains, so adding the same filter twice keeps one entry and
        /// rebuilds once.
        /// </summary>
        public void AddExtraHide(BaseFilter filter)
        {
            if (!mExtraHides.Contains(filter))
            {
                mExtraHides.Add(filter);
                Rebuild();
            }
        }

        /// <summary>
        /// Removes the hide equal to the filter.
        /// </summary>
        public void RemoveExtraHide(BaseFilter filter)
        {
            // Nothing is rebuilt when no hide matches.
            int index = mExtraHides.IndexOf(filter);
            if (index >= 0)
            {
                mExtraHides.RemoveAt(index);
                Rebuild();
            }
        }

        /// <summary>
        /// Rebuilds first so the CE's node exists in mNodes; the CE is then shown without
        /// collapsing other branches, and with ExpandToCE off only the rebuild happens.
        /// </summary>
        public void RefreshToCE()
        {
            Rebuild();
            if (mExpandToCE)
            {
                ShowElement(CurrentElement.Element, false);
            }
        }

        /// <summary>
        /// Chooses the filter by name; the filter box's change event rebuilds the tree.
        /// </summary>
        public void UpdateFilter(string name)
        {
            // A name not in the box gives IndexOf -1 and clears the choice, as null does; with the
            // box unchecked the change does not rebuild.
            mFilterComboBox.SelectedIndex = name == null ? -1 : mFilterComboBox.Items.IndexOf(name);
        }

        /// <summary>
        /// Only hides the panel; a filter already checked stays applied.
        /// </summary>
        public void hideFilters()
        {
            mFilterPanel.Visible = false;
        }

        /// <summary>
        /// The tree is rebuilt around the new root, and the old selection is kept if its element
        /// still has a node.
        /// </summary>
        public void resetRoot(string rootName)
        {
            mRoot = DbElement.GetElement(rootName);
            Rebuild();
        }

        /// <summary>
        /// Selects the element's node, expanding down to it, as a click on it would.
        /// </summary>
        public void selectElement(DbElement element)
        {
            // Only elements given a node by the last rebuild can be selected; a hidden or
            // filtered-out element does nothing.
            TreeNode node = (TreeNode)mNodes[element];
            if (node != null)
            {
                ExpandParents(node);
                SelectNode(node);
            }
        }

        #endregion

        #region Tree building

        /// <summary>
        /// Clears and refills the whole tree and the element-to-node table, then reselects the
        /// element that was selected before if it still has a node.
        /// </summary>
        private void Rebuild()
        {
            // A selected folder node is carried over as its owner element, since NodeElement maps
            // a folder to its parent.
            DbElement selected = mTree.SelectedNode == null ? null : NodeElement(mTree.SelectedNode);
            BaseFilter filter = null;
            // A filter applies only with the box checked, a filter table and a chosen name; a name
            // mapped to null or to a value that is not a BaseFilter gives no filtering.
            if (mFilterCheckBox.Checked && mConfig.Filters != null && CurrentFilter != null)
            {
                filter = mConfig.Filters[CurrentFilter] as BaseFilter;
            }

            // mUpdating keeps the reselection below from raising selection events; BeginUpdate and
            // EndUpdate keep the tree from redrawing node by node.
            mUpdating = true;
            mTree.BeginUpdate();
            mTree.Nodes.Clear();
            mNodes.Clear();
            if (mRoot != null && !mRoot.IsNull)
            {
                TreeNode rootNode = CreateNode(mRoot, filter);
                // The root itself can be left out by a hide, by ShowLeaves or by the filter, which
                // leaves the tree empty.
                if (rootNode != null)
                {
                    mTree.Nodes.Add(rootNode);
                    // Only the root is expanded; deeper branches start collapsed.
                    rootNode.Expand();
                }
            }
            if (selected != null && mNodes.ContainsKey(selected))
            {
                mTree.SelectedNode = (TreeNode)mNodes[selected];
            }
            mTree.EndUpdate();
            mUpdating = false;
        }

        /// <summary>
        /// The element's node with its members, or null when the element is left out.
        /// </summary>
        private TreeNode CreateNode(DbElement element, BaseFilter filter)
        {
            // Hides are tested first, so a hidden element's members are never read and none of
            // them appears, even those the filter passes.
            foreach (BaseFilter hide in mExtraHides)
            {
                if (hide.Valid(element))
                {
                    return null;
                }
            }
            DbElement[] members = element.Members();
            // With ShowLeaves off, an element without members is dropped before the filter is
            // consulted; an owner whose members were all dropped is still kept, since this test
            // counts database members, not shown nodes.
            if (!mConfig.ShowLeaves && members.Length == 0)
            {
                return null;
            }

            TreeNode node = new TreeNode(NodeText(element));
            node.Tag = element;
            Hashtable folders = new Hashtable();
            foreach (DbElement member in members)
            {
                TreeNode memberNode = CreateNode(member, filter);
                if (memberNode == null)
                {
                    continue;
                }
                TreeNode parent = node;
                // Folders are made only when both the config and the static DisplayFolders ask;
                // each element type gets one folder, created with its first shown member, so
                // folders appear in the order their types first occur and no folder is empty.
                if (mConfig.CreateFolders && mDisplayFolders)
                {
                    parent = (TreeNode)folders[member.ElementType];
                    if (parent == null)
                    {
                        // A folder node's tag is its element type; its parent node holds the owner.
                        parent = new TreeNode(member.ElementType.Name);
                        parent.Tag = member.ElementType;
                        folders[member.ElementType] = parent;
                        node.Nodes.Add(parent);
                    }
                }
                parent.Nodes.Add(memberNode);
            }

            // With a filter, an element is kept if any member was kept or if it passes itself, so
            // the path down to each passing element stays; for example, one passing element deep
            // in a branch keeps every owner above it even when those owners fail the filter.
            if (filter != null && node.Nodes.Count == 0 && !filter.Valid(element))
            {
                return null;
            }
            // Only kept elements are recorded, so mNodes tells whether an element is shown.
            mNodes[element] = node;
            return node;
        }

        /// <summary>
        /// The element's name, else its full name, then the value of the font style's right-hand
        /// attribute when one is set.
        /// </summary>
        private string NodeText(DbElement element)
        {
            string text = element.GetString(DbAttributeInstance.NAME);
            if (string.IsNullOrEmpty(text))
            {
                text = element.GetString(DbAttributeInstance.FLNM);
            }
            if (mConfig.FontStyle != null && mConfig.FontStyle.RightNameAttribute != null)
            {
                string rightName = element.GetString(mConfig.FontStyle.RightNameAttribute);
                // An empty right-hand value appends nothing, not even the two spaces.
                if (!string.IsNullOrEmpty(rightName))
                {
                    text += "  " + rightName;
                }
            }
            return text;
        }

        private static DbElement NodeElement(TreeNode node)
        {
            // A folder node stands for its owner: its tag is an element type, so the parent node's
            // element is returned.
            return node.Tag is DbElement ? (DbElement)node.Tag : (DbElement)node.Parent.Tag;
        }

        /// <summary>
        /// Expands every ancestor but not the node itself, so the node becomes visible while its
        /// own members stay as they were.
        /// </summary>
        private static void ExpandParents(TreeNode node)
        {
            for (TreeNode parent = node.Parent; parent != null; parent = parent.Parent)
            {
                parent.Expand();
            }
        }

        /// <summary>
        /// Expands down to the element's node and selects it without raising selection events.
        /// </summary>
        private void ShowElement(DbElement element, bool collapse)
        {
            // An element not shown in this tree, or a null CE, leaves the tree as it is.
            TreeNode node = element == null ? null : (TreeNode)mNodes[element];
            if (node == null)
            {
                return;
            }
            mUpdating = true;
            // Collapsing is skipped when the node is already selected, so repeated changes to the
            // same CE do not fold the tree.
            if (collapse && node != mTree.SelectedNode)
            {
                mTree.CollapseAll();
            }
            ExpandParents(node);
            mTree.SelectedNode = node;
            mUpdating = false;
        }

        #endregion

        #region Selection and mouse

        /// <summary>
        /// The tree selection is set quietly and NodeSelected is then called once directly, so the
        /// notification happens exactly once, including when the node was already selected and the
        /// tree raises no AfterSelect.
        /// </summary>
        private void SelectNode(TreeNode node)
        {
            mUpdating = true;
            mTree.SelectedNode = node;
            mUpdating = false;
            NodeSelected(node);
        }

        private void NodeSelected(TreeNode node)
        {
            // A folder node selects its owner element, while folderType in the event still tells
            // the handler that a folder was chosen.
            DbElement element = NodeElement(node);
            Selection.CurrentSelection.Members = new DbElement[] { element };
            // The CE changes only when the config allows it; the selection is set either way.
            if (mConfig.ChangeCE)
            {
                CurrentElement.Element = element;
            }
            if (SelectedElementChangedEvent != null)
            {
                SelectedElementChangedEvent(element, node.Tag as DbElementType);
            }
        }

        private void Tree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Only selections made by the user reach NodeSelected here; code-driven ones are
            // stopped by mUpdating.
            if (!mUpdating)
            {
                NodeSelected(e.Node);
            }
        }

        private void CurrentElement_Changed(object sender, EventArgs e)
        {
            // Reads the static AutoCollapse setting at the time of each change.
            if (mFollowCE)
            {
                ShowElement(CurrentElement.Element, mAutoCollapse);
            }
        }

        /// <summary>
        /// A right click selects the node, raises PopupMenuEvent, then pops up the context menu.
        /// </summary>
        private void Tree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Left clicks are handled through AfterSelect.
            if (e.Button != MouseButtons.Right)
            {
                return;
            }
            SelectNode(e.Node);
            // Handlers run before the context menu opens.
            if (PopupMenuEvent != null)
            {
                PopupMenuEvent(NodeElement(e.Node), e.Node.Tag as DbElementType, e.X, e.Y);
            }
            if (mContextMenu != null)
            {
                mContextMenu.PopupMenu(mTree, new Point(e.X, e.Y));
            }
        }

        private void Tree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // The double-clicked element, or a folder's owner, becomes the CE before the command
            // runs, even with ChangeCE off; with no command a double click only does the tree's
            // own expand or collapse.
            Command command = mConfig.DoubleClickCommand;
            if (command != null)
            {
                CurrentElement.Element = NodeElement(e.Node);
                command.Execute();
            }
        }

        private void FilterCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Checking or unchecking always rebuilds, since it switches the chosen filter on or
            // off.
            Rebuild();
        }

        private void FilterComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A new choice changes the tree only while filtering is on.
            if (mFilterCheckBox.Checked)
            {
                Rebuild();
            }
        }

        #endregion

        #region Drag and drop

        private void Tree_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // Dragging starts only when the config's edit mode has any flag; the drag carries the
            // TreeNode itself.
            if (mConfig.EditMode != (byte)ExplorerEditMode.None)
            {
                mTree.DoDragDrop(e.Item, DragDropEffects.Copy | DragDropEffects.Move);
            }
        }

        private void Tree_DragOver(object sender, DragEventArgs e)
        {
            // Any dragged TreeNode shows a move cursor, whatever node is under the pointer.
            e.Effect = e.Data.GetDataPresent(typeof(TreeNode)) ? DragDropEffects.Move : DragDropEffects.None;
        }

        /// <summary>
        /// Selects the dragged element, makes the target the CE and pops up the drop menu.
        /// </summary>
        private void Tree_DragDrop(object sender, DragEventArgs e)
        {
            TreeNode dragged = (TreeNode)e.Data.GetData(typeof(TreeNode));
            // Drop coordinates are in screen space and are converted to tree coordinates, both to
            // find the target and to place the menu.
            Point location = mTree.PointToClient(new Point(e.X, e.Y));
            TreeNode target = mTree.GetNodeAt(location);
            // Drops outside any node or onto the dragged node itself do nothing.
            if (dragged == null || target == null || dragged == target)
            {
                return;
            }
            // A handler on the drop menu finds the dragged element in the selection and the target
            // as the CE; the CE is set here even with ChangeCE off.
            Selection.CurrentSelection.Members = new DbElement[] { NodeElement(dragged) };
            CurrentElement.Element = NodeElement(target);
            if (mConfig.RightContextMenu != null)
            {
                mConfig.RightContextMenu.PopupMenu(mTree, location);
            }
        }

        #endregion
    }
}
