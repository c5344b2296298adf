// Stands in for the CAD host's command bars: the root tool collection, its menu, button, state
// button and list tools, shown as WinForms menu items. Plain, written from the add-in's calls.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using Melnovo.ApplicationFramework.Presentation.Customize;

namespace Melnovo.ApplicationFramework.Presentation
{
    public interface ITool
    {
        string Key { get; }
        bool IsFirstInGroup { get; set; }
        bool Enabled { get; set; }
    }

    /// <summary>
    /// A tool with a key, a caption and an optional command, given as a Command or by its key.
    /// </summary>
    public abstract class Tool : ITool
    {
        private readonly RootToolsCollection mRootTools;
        private readonly string mKey;
        private readonly string mCaption;
        private readonly object mCommand;
        private bool mIsFirstInGroup;
        private bool mEnabled = true;

        internal Tool(RootToolsCollection rootTools, string key, string caption, object command)
        {
            mRootTools = rootTools;
            mKey = key;
            mCaption = caption;
            mCommand = command;
        }

        public string Key
        {
            get { return mKey; }
        }

        public bool IsFirstInGroup
        {
            get { return mIsFirstInGroup; }
            set { mIsFirstInGroup = value; }
        }

        public bool Enabled
        {
            get { return mEnabled; }
            set { mEnabled = value; }
        }

        /// <summary>
        /// The tool's command, or null when it has none or its key names no registered command.
        /// </summary>
        internal Command Command
        {
            get
            {
                string key = mCommand as string;
                return string.IsNullOrEmpty(key) ? mCommand as Command : mRootTools.Commands[key];
            }
        }

        /// <summary>
        /// Adds the menu items that show this tool.
        /// </summary>
        internal abstract void AddItems(ToolStripItemCollection items);

        /// <summary>
        /// A menu item with the tool's caption, disabled when the tool is, when its command key
        /// names no command, or when its command is not valid now.
        /// </summary>
        internal ToolStripMenuItem CreateItem(EventHandler click)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(mCaption);
            Command command = Command;
            bool commandMissing = mCommand is string && ((string)mCommand).Length > 0 && command == null;
            item.Enabled = mEnabled && !commandMissing && (command == null || command.IsValid);
            if (click != null)
            {
                item.Click += click;
            }
            return item;
        }
    }

    public class ButtonTool : Tool
    {
        public event EventHandler ToolClick;

        internal ButtonTool(RootToolsCollection rootTools, string key, string caption, object command)
            : base(rootTools, key, caption, command)
        {
        }

        internal override void AddItems(ToolStripItemCollection items)
        {
            items.Add(CreateItem(Clicked));
        }

        internal virtual void Clicked(object sender, EventArgs e)
        {
            if (ToolClick != null)
            {
                ToolClick(this, EventArgs.Empty);
            }
            Command command = Command;
            if (command != null)
            {
                command.Execute();
            }
        }
    }

    /// <summary>
    /// A button that toggles its checked state before it raises ToolClick.
    /// </summary>
    public class StateButtonTool : ButtonTool
    {
        private bool mChecked;

        internal StateButtonTool(RootToolsCollection rootTools, string key, string caption, object command)
            : base(rootTools, key, caption, command)
        {
        }

        public bool Checked
        {
            get { return mChecked; }
            set { mChecked = value; }
        }

        internal override void AddItems(ToolStripItemCollection items)
        {
            ToolStripMenuItem item = CreateItem(Clicked);
            item.Checked = mChecked;
            items.Add(item);
        }

        internal override void Clicked(object sender, EventArgs e)
        {
            mChecked = !mChecked;
            base.Clicked(sender, e);
        }
    }

    /// <summary>
    /// One menu item per entry of its command's List; a click sets SelectedIndex and executes.
    /// </summary>
    public class ListTool : Tool
    {
        private bool mDisplayCheckmark = true;

        internal ListTool(RootToolsCollection rootTools, string key, object command)
            : base(rootTools, key, "", command)
        {
        }

        public bool DisplayCheckmark
        {
            get { return mDisplayCheckmark; }
            set { mDisplayCheckmark = value; }
        }

        internal override void AddItems(ToolStripItemCollection items)
        {
            Command command = Command;
            if (command == null)
            {
                return;
            }
            ArrayList list = command.List;
            for (int i = 0; i < list.Count; i++)
            {
                int index = i;
                ToolStripMenuItem item = CreateItem(delegate
                {
                    command.SelectedIndex = index;
                    command.Execute();
                });
                item.Text = list[i].ToString();
                item.Checked = mDisplayCheckmark && command.SelectedIndex == i;
                items.Add(item);
            }
        }
    }

    /// <summary>
    /// A menu of root tools, shown as a sub-menu, a context menu or a menu of the main form's bar.
    /// </summary>
    public class MenuTool : Tool
    {
        private readonly ToolsCollection mTools;
        private bool mIsContextMenu;

        internal MenuTool(RootToolsCollection rootTools, string key, string caption, object command)
            : base(rootTools, key, caption, command)
        {
            mTools = new ToolsCollection(rootTools);
        }

        public bool IsContextMenu
        {
            get { return mIsContextMenu; }
            set { mIsContextMenu = value; }
        }

        public ToolsCollection Tools
        {
            get { return mTools; }
        }

        internal override void AddItems(ToolStripItemCollection items)
        {
            items.Add(CreateMenuItem());
        }

        /// <summary>
        /// A menu item whose drop-down is built from the tools each time it opens.
        /// </summary>
        public ToolStripMenuItem CreateMenuItem()
        {
            ToolStripMenuItem item = CreateItem(null);
            Fill(item.DropDownItems);
            item.DropDownOpening += delegate { Fill(item.DropDownItems); };
            return item;
        }

        /// <summary>
        /// Pops the menu up over the control at a point of its client area.
        /// </summary>
        public void PopupMenu(Control control, Point location)
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            Fill(menu.Items);
            menu.Show(control, location);
        }

        private void Fill(ToolStripItemCollection items)
        {
            items.Clear();
            for (int i = 0; i < mTools.Count; i++)
            {
                Tool tool = (Tool)mTools[i];
                if (tool == null)
                {
                    continue;
                }
                int count = items.Count;
                tool.AddItems(items);
                if (tool.IsFirstInGroup && count > 0 && items.Count > count)
                {
                    items.Insert(count, new ToolStripSeparator());
                }
            }
        }
    }

    public class CommandBarManager
    {
        private readonly RootToolsCollection mRootTools;

        public CommandBarManager(CommandManager commandManager)
        {
            mRootTools = new RootToolsCollection(commandManager);
        }

        public event EventHandler UILoaded;

        public RootToolsCollection RootTools
        {
            get { return mRootTools; }
        }

        /// <summary>
        /// Called by the host once its UI files have added their tools.
        /// </summary>
        public void RaiseUILoaded()
        {
            if (UILoaded != null)
            {
                UILoaded(this, EventArgs.Empty);
            }
        }
    }
}

namespace Melnovo.ApplicationFramework.Presentation.Customize
{
    public class ToolEventArgs : EventArgs
    {
        private readonly string mKey;

        public ToolEventArgs(string key)
        {
            mKey = key;
        }

        public string Key
        {
            get { return mKey; }
        }
    }

    public delegate void ToolEventHandler(object sender, ToolEventArgs args);

    /// <summary>
    /// Every tool of the host by key; raises ToolAdded and ToolRemoved for each change.
    /// </summary>
    public class RootToolsCollection
    {
        private readonly CommandManager mCommandManager;
        private readonly Hashtable mTools = new Hashtable();

        internal RootToolsCollection(CommandManager commandManager)
        {
            mCommandManager = commandManager;
        }

        public event ToolEventHandler ToolAdded;
        public event ToolEventHandler ToolRemoved;

        internal CommandCollection Commands
        {
            get { return mCommandManager.Commands; }
        }

        /// <summary>
        /// The tool under the key, or null.
        /// </summary>
        public ITool this[string key]
        {
            get { return (ITool)mTools[key]; }
        }

        public bool Contains(string key)
        {
            return mTools.ContainsKey(key);
        }

        public void Remove(string key)
        {
            if (mTools.ContainsKey(key))
            {
                mTools.Remove(key);
                if (ToolRemoved != null)
                {
                    ToolRemoved(this, new ToolEventArgs(key));
                }
            }
        }

        public MenuTool AddMenuTool(string key, string caption, Image image)
        {
            return Add(new MenuTool(this, key, caption, null));
        }

        public MenuTool AddMenuTool(string key, string caption, Image image, string commandKey)
        {
            return Add(new MenuTool(this, key, caption, commandKey));
        }

        public MenuTool AddMenuTool(string key, string caption, Image image, Command command)
        {
            return Add(new MenuTool(this, key, caption, command));
        }

        public ButtonTool AddButtonTool(string key, string caption, Image image, string commandKey)
        {
            return Add(new ButtonTool(this, key, caption, commandKey));
        }

        public StateButtonTool AddStateButtonTool(string key, string caption, Image image, string commandKey)
        {
            return Add(new StateButtonTool(this, key, caption, commandKey));
        }

        public StateButtonTool AddStateButtonTool(string key, string caption, Image image, Command command)
        {
            return Add(new StateButtonTool(this, key, caption, command));
        }

        public ListTool AddListTool(string key, string commandKey)
        {
            return Add(new ListTool(this, key, commandKey));
        }

        public ListTool AddListTool(string key, Command command)
        {
            return Add(new ListTool(this, key, command));
        }

        private T Add<T>(T tool) where T : Tool
        {
            mTools.Add(tool.Key, tool);
            if (ToolAdded != null)
            {
                ToolAdded(this, new ToolEventArgs(tool.Key));
            }
            return tool;
        }
    }

    /// <summary>
    /// The tools of a menu: keys of root tools in menu order.
    /// </summary>
    public class ToolsCollection
    {
        private readonly RootToolsCollection mRootTools;
        private readonly ArrayList mKeys = new ArrayList();

        internal ToolsCollection(RootToolsCollection rootTools)
        {
            mRootTools = rootTools;
        }

        public int Count
        {
            get { return mKeys.Count; }
        }

        /// <summary>
        /// The root tool of that key when this menu holds it, else null.
        /// </summary>
        public ITool this[string key]
        {
            get { return Contains(key) ? mRootTools[key] : null; }
        }

        internal ITool this[int index]
        {
            get { return mRootTools[(string)mKeys[index]]; }
        }

        public ITool AddTool(string key)
        {
            return InsertTool(key, mKeys.Count);
        }

        /// <summary>
        /// An index past the end throws, as a list's insert does.
        /// </summary>
        public ITool InsertTool(string key, int index)
        {
            mKeys.Insert(index, key);
            return mRootTools[key];
        }

        public bool Contains(string key)
        {
            return mKeys.Contains(key);
        }

        public int IndexOf(string key)
        {
            return mKeys.IndexOf(key);
        }
    }
}
