/*
 * Each test builds a fresh Host in the DESIGN module, which loads the sample hierarchy in Host.Db
 * and starts the add-in. It then drives the add-in the way a host or user would: through ribbon
 * menus, the command table, the settings form, tree views or service calls. It checks the windows,
 * trees, selection and current element that result. The add-in tables, Selection and
 * CurrentElement are process-wide, so each Host construction resets them and the tests depend on
 * running one at a time. Host flattens trees and menus into ordered text lists so expectations
 * read as node or item names.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using ExplorerExample;
using Melnovo.ApplicationFramework.Presentation;
using Melnovo.Pdms.Database;
using Melnovo.Pdms.Explorer;
using Melnovo.Pdms.Presentation.ExplorerControl;
using Melnovo.Pdms.Shared;
using MELNOVO.PDMS.Presentation;
using Xunit;

namespace ExplorerTests
{
    /// <summary>
    /// One test a feature, driven as the host or a user drives it.
    /// </summary>
    public class FeatureTests
    {
        [Fact]
        public void StartBuildsTheModulesExplorersAndRegistersTheService()
        {
            Host host = new Host("DESIGN");

            // The window table is non-generic and keyed by window name, so the keys are cast and
            // sorted so the check does not depend on hash order.
            List<string> windows = host.Addin.GetExplorerWindows.Keys.Cast<string>().OrderBy(key => key).ToList();
            Assert.Equal(new[] { "DESIGN EXPLORER", "DRAFT EXPLORER", "SCHEMATIC EXPLORER", "SYSTEM EXPLORER" }, windows);
            // In the DESIGN module only the design window is expected to open visible.
            Assert.True(host.Window("DESIGN EXPLORER").Visible);
            Assert.False(host.Window("DRAFT EXPLORER").Visible);
            Assert.False(host.Window("SYSTEM EXPLORER").Visible);
            Assert.Equal("Design Explorer", host.Window("DESIGN EXPLORER").Title);
            // The add-in registers itself as the ExplorerService, so the service lookup returns
            // the same instance.
            Assert.Same(host.Addin, host.Services.GetService(typeof(ExplorerService)));
            Assert.NotNull(host.Commands.Commands["MELNOVO.NewExplorer"]);
            Assert.NotNull(host.Commands.Commands["MELNOVO.Settings.ExplorerSettings"]);
        }

        [Fact]
        public void StopSavesSettingsAndTickedFiltersThatTheNextStartRestores()
        {
            // A random temp path is shared by both hosts, so the second start reads what the first
            // host's Stop saved.
            string settingsFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Host first = new Host("DESIGN", settingsFile: settingsFile);
            // The filter has to be ticked as well as set; both the tick and the filter text are
            // expected to survive the restart.
            first.Explorer("DESIGN EXPLORER").FilterBoxChecked = true;
            first.Explorer("DESIGN EXPLORER").UpdateFilter("Structural");
            first.SettingsForm.ShowTUBIROD = true;
            // Host.Stop stops the add-in and then saves the settings manager, as the host does on
            // exit.
            first.Stop();

            Host second = new Host("DESIGN", settingsFile: settingsFile);
            ExplorerCtrl design = second.Explorer("DESIGN EXPLORER");
            Assert.True(second.Addin.GetExplorerSettings.ShowTUBIROD);
            Assert.True(design.FilterBoxChecked);
            Assert.Equal("Structural", design.CurrentFilter);
            // The unnamed TUBING under /PIPE1 appears as "TUBING 1 of /PIPE1" only when
            // ShowTUBIROD is on, so this node shows that the restored setting reached the tree.
            Assert.Contains("TUBING 1 of /PIPE1", Host.Texts(Host.Tree(design).Nodes));
        }

        [Fact]
        public void RibbonTogglesFollowAndDriveTheExplorerWindows()
        {
            Host host = new Host("DESIGN");
            // AddRibbonTools returns the menus it adds: index 0 holds the explorer toggles and
            // index 1 the settings menu.
            ToolStripItemCollection toggles = Host.Items(Program.AddRibbonTools(host.Bars)[0]);

            Assert.True(Host.Item(toggles, "Design Explorer").Checked);
            // No catalogue window is built in DESIGN, so its toggle is expected to be disabled.
            Assert.False(Host.Item(toggles, "Catalogue Explorer").Enabled);
            Host.Item(toggles, "Draft Explorer").PerformClick();
            Assert.True(host.Window("DRAFT EXPLORER").Visible);
            // Closing hides the window rather than removing it, and the matching state button tool
            // must uncheck itself to follow.
            host.Window("DESIGN EXPLORER").Close();
            Assert.False(host.Window("DESIGN EXPLORER").Visible);
            Assert.False(((StateButtonTool)host.Bars.RootTools["MELNOVO.Explorers.Design Explorer"]).Checked);
        }

        [Fact]
        public void SettingsButtonShowsTheSettingsAndOKAppliesThemToTheExplorers()
        {
            Host host = new Host("DESIGN");
            ToolStripItemCollection settingsMenu = Host.Items(Program.AddRibbonTools(host.Bars)[1]);
            // The setting is changed before the form opens, so the form is expected to load the
            // current values when shown.
            host.Addin.GetExplorerSettings.DisplayFolders = false;

            Host.Item(settingsMenu, "Explorer Settings").PerformClick();
            frmExplorerSettings form = host.SettingsForm;
            Assert.True(form.Visible);
            Assert.False(form.DisplayFolders);
            form.ShowTUBIROD = true;
            // Focus moves to OK before the click, as it does when a user clicks the button.
            form.Controls["OKButton"].Select();
            ((Button)form.Controls["OKButton"]).PerformClick();

            Assert.False(form.Visible);
            Assert.True(host.Addin.GetExplorerSettings.ShowTUBIROD);
            Assert.Contains("TUBING 1 of /PIPE1", Host.Texts(Host.Tree(host.Explorer("DESIGN EXPLORER")).Nodes));
        }

        [Fact]
        public void ExplorerListOpensASecondaryExplorerOnAReferencedElement()
        {
            Host host = new Host("DESIGN");
            // The Explorer submenu is built from the current selection. /PIPE1 has CREF, LSTUBE
            // and BADREF references, but only the element itself and "CREF /PIPE2" are expected as
            // entries.
            Selection.CurrentSelection.Members = new DbElement[] { DbElement.GetElement("/PIPE1") };
            MenuTool contextMenu = ((ExplorerService)host.Addin).GetExplorerConfig("Design").ContextMenu;
            ToolStripItemCollection references = Host.Item(Host.Items(contextMenu), "Explorer").DropDownItems;

            Assert.Equal(new[] { "/PIPE1", "CREF /PIPE2" }, Host.ItemTexts(references));
            Host.Item(references, "CREF /PIPE2").PerformClick();

            // Host.Reset sets the secondary counter to zero, so the first secondary explorer is
            // titled with the suffix (1).
            DockedWindow window = host.Addin.GetExplorerWindows.Values.Cast<DockedWindow>().Single(w => w.Title == "/PIPE2 Explorer(1)");
            Assert.True(window.Visible);
            // Secondary explorers are remembered in the settings as a map from window key to
            // element name, so they can be reopened.
            Assert.Equal("/PIPE2", host.Addin.GetExplorerSettings.SecondarExplorers[window.Key]);
            Assert.Same(DbElement.GetElement("/PIPE2"), CurrentElement.Element);
        }

        [Fact]
        public void ExplorerServiceCreatesAndFindsExplorersAfterItsStartedEvent()
        {
            int started = 0;
            // ExplorerStartedEvent is static, so the listener is removed in finally even if the
            // start throws, which keeps it from counting in later tests.
            System.EventHandler listener = delegate { started++; };
            ExplorerService.ExplorerStartedEvent += listener;
            Host host;
            try
            {
                host = new Host("DESIGN");
            }
            finally
            {
                ExplorerService.ExplorerStartedEvent -= listener;
            }
            ExplorerService service = (ExplorerService)host.Services.GetService(typeof(ExplorerService));

            // The key "ZONES" is used both as the window key and as the lookup key for
            // GetExplorer.
            IExplorer explorer = service.CreateExplorer("Zone Explorer", DbElement.GetElement("/ZONE1"), "ZONES");

            Assert.Equal(1, started);
            Assert.Same(explorer, service.GetExplorer("ZONES"));
            Assert.Equal("Zone Explorer", host.Window("ZONES").Title);
            // The tree rooted at /ZONE1 lists its nodes depth first, with no TUBING node, because
            // ShowTUBIROD is left off here.
            Assert.Equal(new[] { "/ZONE1", "/PIPE1", "/ELBO1", "/PIPE2" }, Host.Texts(Host.Tree((Control)explorer).Nodes));
            Assert.Null(service.GetExplorer("NONE"));
        }

        [Fact]
        public void UILoadedPutsTheRegisteredContextMenuOnTheExplorerAndItsConfig()
        {
            Host host = new Host("DESIGN");
            // The context menu is registered by name before UILoaded is raised; the add-in is
            // expected to attach it only when that event fires.
            MenuTool menu = host.Bars.RootTools.AddMenuTool("MELNOVO.DesignExplorer.ContextMenu", "", null);

            host.Bars.RaiseUILoaded();

            Assert.Same(menu, host.Explorer("DESIGN EXPLORER").ExplorerContextMenu);
            Assert.Same(menu, ((ExplorerService)host.Addin).GetExplorerConfig("Design").ContextMenu);
        }

        [Fact]
        public void LayoutLoadedHidesTheSchematicExplorerOutsideIntegratedMode()
        {
            Host host = new Host("DESIGN");
            // The window is shown first so the test can see the layout event hide it; Host.Reset
            // leaves IntegratedMode false.
            host.Window("SCHEMATIC EXPLORER").Show();

            host.Windows.RaiseWindowLayoutLoaded();

            Assert.False(host.Window("SCHEMATIC EXPLORER").Visible);
        }

        [Fact]
        public void DesignTreeHidesItsTypesAndSelectingANodeMakesItTheSelectionAndCE()
        {
            Host host = new Host("DESIGN");
            host.Windows.MainForm.Show();
            ExplorerCtrl design = host.Explorer("DESIGN EXPLORER");
            TreeView tree = Host.Tree(design);
            DbElement selected = null;
            design.SelectedElementChangedEvent += delegate(DbElement element, DbElementType folderType) { selected = element; };

            // /POINTS, /SYSGROUPS, the INVISIBLE /HIDDEN and TUBING are left out, while the
            // read-only /LIBRO still appears.
            Assert.Equal(new[] { "/*", "/SITE1", "/ZONE1", "/PIPE1", "/ELBO1", "/PIPE2", "/ZONE2", "/EQUI1", "/LIBRO", "/SPCO1" },
                         Host.Texts(tree.Nodes));
            // Setting SelectedNode stands for a click. One selection is expected to raise the
            // event and update both Selection and CurrentElement.
            tree.SelectedNode = Host.Node(tree.Nodes, "/ZONE2");

            DbElement zone = DbElement.GetElement("/ZONE2");
            Assert.Same(zone, selected);
            Assert.Same(zone, Selection.CurrentSelection.Members[0]);
            Assert.Same(zone, CurrentElement.Element);
        }

        [Fact]
        public void PmlControlShowsItsRootAndCallsBackWithReferenceNumbers()
        {
            // This control is used without a Host, so the data is loaded directly; other static
            // state stays as the last test left it.
            Host.LoadDb(Host.Db);
            PMLExplorerControl control = new PMLExplorerControl();
            control.Initialise("/ZONE1", "Pipes");
            TreeView tree = Host.Tree(control);
            List<object> selections = new List<object>();
            ArrayList popup = null;
            control.OnSelectionChanged += delegate(ArrayList args) { selections.AddRange(args.ToArray()); };
            control.OnPopup += delegate(ArrayList args) { popup = args; };

            Assert.DoesNotContain("TUBING 1 of /PIPE1", Host.Texts(tree.Nodes));
            control.selectElement("/PIPE1");
            // OnNodeMouseClick is protected, so Host.Raise calls it by reflection; the click point
            // 12,34 is expected back in the popup arguments.
            Host.Raise(tree, "OnNodeMouseClick", new TreeNodeMouseClickEventArgs(Host.Node(tree.Nodes, "/PIPE2"), MouseButtons.Right, 1, 12, 34));
            control.showTubi(true);

            // Both selectElement and the right click raise OnSelectionChanged, and both callbacks
            // carry reference strings rather than element names.
            Assert.Equal(new object[] { "=1/4", "=1/7" }, selections);
            // Popup arguments are the click coordinates as doubles, followed by the reference of
            // the clicked node.
            Assert.Equal(new object[] { 12.0, 34.0, "=1/7" }, popup.ToArray());
            Assert.Contains("TUBING 1 of /PIPE1", Host.Texts(tree.Nodes));
            // resetRoot rebuilds the tree from the new root; the INVISIBLE /HIDDEN stays out.
            control.resetRoot("/ZONE2");
            Assert.Equal(new[] { "/ZONE2", "/EQUI1" }, Host.Texts(tree.Nodes));
        }
    }
}
