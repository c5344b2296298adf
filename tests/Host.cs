/*
 * Starts a fresh running add-in for each test. Reset disposes and empties the add-in's static
 * tables and clears the global selection state. LoadDb loads the hierarchy text, the example
 * program's CreateServiceManager builds the module's services over a SettingsManager, and the
 * add-in is started on them. Private fields of the add-in are reached by reflection. The static
 * helpers search and flatten trees and menus into text, and the assembly attribute turns off
 * parallel test runs because all of this state is process-wide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using ExplorerExample;
using Melnovo.ApplicationFramework;
using Melnovo.ApplicationFramework.Presentation;
using Melnovo.Pdms.Database;
using Melnovo.Pdms.Presentation.ExplorerAddin;
using Melnovo.Pdms.Presentation.ExplorerControl;
using Melnovo.Pdms.Shared;
using Melnovo.Pdms.Utilities.ModuleInfo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExplorerTests
{
    /// <summary>
    /// The add-in started on the stand-in host as the example starts it, once per test.
    /// </summary>
    internal class Host
    {
        /// <summary>
        /// Bracketed lines open a database section, indentation nests children under their parent,
        /// /NAME names an element, and KEY=VALUE pairs set attributes the tests check.
        /// </summary>
        public const string Db =
            "[WORLD]\n" +
            "WORLD /*\n" +
            "  SITE /SITE1\n" +
            "    ZONE /ZONE1 PARNAM=\"Zone one\"\n" +
            "      PIPE /PIPE1 CREF=/PIPE2 LSTUBE=/PIPE2,/EQUI1 BADREF=/MISSING\n" +
            "        TUBING\n" +
            "        ELBO /ELBO1\n" +
            "      PIPE /PIPE2\n" +
            "    ZONE /ZONE2\n" +
            "      EQUI /EQUI1\n" +
            "      EQUI /HIDDEN INVISIBLE=TRUE\n" +
            "  PTWLD /POINTS\n" +
            "  LIBY /LIBRO DBWRIT=FALSE\n" +
            "    SPCO /SPCO1\n" +
            "  SYGPWL /SYSGROUPS DBWRIT=FALSE\n" +
            "    SYGP /SYGP1\n" +
            "[DRAFT]\n" +
            "DRWWLD /DRAFTWORLD\n" +
            "[DIAGRAM]\n" +
            "SCDWLD /SCHEMWORLD\n" +
            "  SCGROUP /SCG1\n" +
            "    SCDIAG /DIAG1\n" +
            "[CATALOGUE]\n" +
            "CATWLD /CATWORLD\n" +
            "[SYSTEM_ADMIN]\n" +
            "ADMWLD /ADMINWORLD\n" +
            "[SYSTEM_GLOBAL]\n" +
            "GLBWLD /GLOBALWORLD\n";

        /// <summary>
        /// The most recently started host, kept so the next Reset can dispose its settings form and
        /// main form.
        /// </summary>
        private static Host mLast;
        public readonly ServiceManager Services;
        /// <summary>
        /// A new add-in instance per host, though its tables are static and outlive it.
        /// </summary>
        public readonly ExplorerAddin Addin = new ExplorerAddin();
        private readonly SettingsManager mSettingsManager;

        /// <summary>
        /// Loads the data and builds the host's services, lets the host do its own setup, then
        /// starts the add-in in the module.
        /// </summary>
        public Host(string module, string db = Db, string settingsFile = null, Action<ServiceManager> beforeStart = null)
        {
            Reset();
            LoadDb(db);
            // Without a given file, a Guid-named temp path keeps each host from reading another
            // test's settings.
            mSettingsManager = new SettingsManager(settingsFile ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".settings"));
            Services = Program.CreateServiceManager(module, mSettingsManager);
            // The optional hook lets a test change the services before the add-in starts on them.
            if (beforeStart != null)
            {
                beforeStart(Services);
            }
            ((IAddin)Addin).Start(Services);
            // The host is recorded only after Start returns, so a failed start leaves the previous
            // host to be cleaned up.
            mLast = this;
        }

        public CommandBarManager Bars
        {
            get { return (CommandBarManager)Services.GetService(typeof(CommandBarManager)); }
        }

        public CommandManager Commands
        {
            get { return (CommandManager)Services.GetService(typeof(CommandManager)); }
        }

        public WindowManager Windows
        {
            get { return (WindowManager)Services.GetService(typeof(WindowManager)); }
        }

        public frmExplorerSettings SettingsForm
        {
            // The settings form sits in a private instance field, so it is read by reflection each
            // time this property is used.
            get { return (frmExplorerSettings)typeof(ExplorerAddin).GetField("mExplorerSettingsForm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Addin); }
        }

        public DockedWindow Window(string name)
        {
            // Hashtable returns null for an unknown key, so an unknown name gives null rather than
            // throwing.
            return (DockedWindow)Addin.GetExplorerWindows[name];
        }

        public ExplorerCtrl Explorer(string name)
        {
            return (ExplorerCtrl)Addin.GetExplorers[name];
        }

        /// <summary>
        /// What the host does on exit.
        /// </summary>
        public void Stop()
        {
            ((IAddin)Addin).Stop();
            // Saving comes after Stop, so anything Stop puts into the settings manager is written
            // to the file too.
            mSettingsManager.Save();
        }

        public static void LoadDb(string db)
        {
            // MDB.Load takes a path, so the text goes through a temp file that is deleted once
            // loaded.
            string file = Path.GetTempFileName();
            File.WriteAllText(file, db);
            MDB.Load(file);
            File.Delete(file);
        }

        /// <summary>
        /// Searches child controls depth first and returns the first TreeView found, or null; the
        /// control passed in is not itself tested.
        /// </summary>
        public static TreeView Tree(Control control)
        {
            foreach (Control child in control.Controls)
            {
                TreeView tree = child as TreeView ?? Tree(child);
                if (tree != null)
                {
                    return tree;
                }
            }
            return null;
        }

        /// <summary>
        /// The text of every node, depth first.
        /// </summary>
        public static List<string> Texts(TreeNodeCollection nodes)
        {
            // For a root with one child that has two children, the list is root, child,
            // grandchild, grandchild: each node comes before its subtree.
            List<string> texts = new List<string>();
            foreach (TreeNode node in nodes)
            {
                texts.Add(node.Text);
                texts.AddRange(Texts(node.Nodes));
            }
            return texts;
        }

        public static TreeNode Node(TreeNodeCollection nodes, string text)
        {
            foreach (TreeNode node in nodes)
            {
                // Pre-order search, so with duplicate texts the first match in display order wins.
                TreeNode found = node.Text == text ? node : Node(node.Nodes, text);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Calls a protected event raiser of the tree, as the mouse would.
        /// </summary>
        public static void Raise(TreeView tree, string method, EventArgs args)
        {
            MethodInfo raiser = null;
            // With DeclaredOnly, each type yields only its own methods, so the loop climbs base
            // types until the protected raiser is found.
            for (Type type = tree.GetType(); raiser == null; type = type.BaseType)
            {
                raiser = type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            }
            raiser.Invoke(tree, new object[] { args });
        }

        /// <summary>
        /// The menu items a menu tool shows when it opens.
        /// </summary>
        public static ToolStripItemCollection Items(MenuTool menu)
        {
            // Reads the items of the menu item the tool creates for display, the same items a user
            // would click.
            return menu.CreateMenuItem().DropDownItems;
        }

        public static ToolStripMenuItem Item(ToolStripItemCollection items, string text)
        {
            foreach (ToolStripItem item in items)
            {
                if (item.Text == text)
                {
                    // Returns the first item with a matching text, cast to a menu item, or null if
                    // none matches.
                    return (ToolStripMenuItem)item;
                }
            }
            return null;
        }

        public static List<string> ItemTexts(ToolStripItemCollection items)
        {
            List<string> texts = new List<string>();
            foreach (ToolStripItem item in items)
            {
                texts.Add(item.Text);
            }
            return texts;
        }

        /// <summary>
        /// ExplorerAddin keeps its tables in statics, as a host starts it once a process: they are
        /// emptied, and the host state reset, before each start.
        /// </summary>
        private static void Reset()
        {
            // The four static tables hold explorers, windows, toggles and configs; Control values
            // are disposed before the tables are cleared so their handles are released.
            foreach (string name in new string[] { "mExplorers", "mExplorerWindows", "mStateButtonTools", "mConfigs" })
            {
                Hashtable table = (Hashtable)typeof(ExplorerAddin).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                foreach (object value in table.Values)
                {
                    if (value is Control)
                    {
                        ((Control)value).Dispose();
                    }
                }
                table.Clear();
            }
            // Resetting the counter makes secondary explorer titles start again at (1).
            typeof(ExplorerAddin).GetField("mSecondaryCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
            // Clearing the settings keeps the next Start from reusing the previous host's settings
            // object.
            typeof(ExplorerAddin).GetField("mExplorerSettings", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            if (mLast != null)
            {
                // The previous host's forms are disposed so earlier tests leave no live windows
                // behind.
                mLast.SettingsForm.Dispose();
                mLast.Windows.MainForm.Dispose();
            }
            // IntegratedMode is set through a new ModuleManager, so it is shared state; the layout
            // test relies on it being false.
            new ModuleManager().IntegratedMode = false;
            // Each test starts with an empty selection and a current element looked up from a null
            // name.
            Selection.CurrentSelection.Members = new DbElement[0];
            CurrentElement.Element = DbElement.GetElement(null);
        }
    }
}
