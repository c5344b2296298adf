/*
 * Drives the add-in through a Host started for one module name, and checks which explorer windows
 * are shown and how they are titled and filled, which entries their context menus hold, and how
 * toggles, the settings form and the UI-loaded and layout-loaded events act on them. Each test
 * starts a fresh Host, in some cases with altered database text or a beforeStart action against
 * the host's services. It then acts through the command, tool and window classes and asserts on
 * what results.
 */
using System.Linq;
using System.Windows.Forms;

using ExplorerExample;
using Melnovo.ApplicationFramework.Presentation;
using Melnovo.Pdms.Database;
using Melnovo.Pdms.Explorer;
using Melnovo.Pdms.Presentation.ExplorerControl;
using Melnovo.Pdms.Shared;
using Melnovo.Pdms.Utilities.ModuleInfo;
using Xunit;

namespace ExplorerTests
{
    /// <summary>
    /// The module branches, menus, windows and settings rules that the add-in's features rest on.
    /// </summary>
    public class AddinRuleTests
    {
        #region Module branches

        [Fact]
        public void ParagonShowsTheCatalogueExplorerAndSharesItsConfigUnderTheDesignName()
        {
            Host host = new Host("PARAGON");
            ExplorerService service = host.Addin;

            Assert.True(host.Window("CATALOGUE EXPLORER").Visible);
            // Assert.Same requires both lookups to return one config object, not two equal ones.
            Assert.Same(service.GetExplorerConfig("Catalogue"), service.GetExplorerConfig("Design"));
        }

        [Fact]
        public void AdminInAGlobalProjectTitlesItsWindowSystemExplorerAndShowsTheGlobalExplorer()
        {
            Host host = new Host("ADMIN");

            Assert.Equal("System Explorer", host.Window("ADMIN EXPLORER").Title);
            Assert.True(host.Window("GLOBAL EXPLORER").Visible);
        }

        [Fact]
        public void AModuleWhoseWorldIsMissingKeepsItsExplorerHiddenAndEmpty()
        {
            // Substring keeps the database text from the [DRAFT] section on, so every section
            // written before it is left out of the project.
            Host host = new Host("DESIGN", Host.Db.Substring(Host.Db.IndexOf("[DRAFT]")));

            Assert.False(host.Window("DESIGN EXPLORER").Visible);
            Assert.Empty(Host.Tree(host.Explorer("DESIGN EXPLORER")).Nodes);
        }

        [Fact]
        public void AReadOnlyWorldDropsRenameDeleteCopyAndPasteFromTheDesignMenu()
        {
            // Only the world's header changes, to mark it read-only; the rest of the project text
            // stays as in the other tests.
            Host host = new Host("DESIGN", Host.Db.Replace("[WORLD]", "[WORLD READONLY]"));

            ToolStripItemCollection items = Host.Items(((ExplorerService)host.Addin).GetExplorerConfig("Design").ContextMenu);

            // Empty entries stand where MenuTool.Fill inserts a separator before a tool marked
            // first in its group.
            Assert.Equal(new[] { "3D View", "", "Attributes", "", "Add to My Data", "", "Explorer", "", "Navigate to" }, Host.ItemTexts(items));
        }

        [Fact]
        public void MarineModulesShowTheParentNameRightOfEachNode()
        {
            Host host = new Host("OUTFITTING");

            Assert.Contains("/ZONE1  Zone one", Host.Texts(Host.Tree(host.Explorer("DESIGN EXPLORER")).Nodes));
        }

        #endregion

        #region Secondary explorers

        [Fact]
        public void AnEmptySelectionOpensNoExplorer()
        {
            Host host = new Host("DESIGN");
            // The count is taken after start-up, so the comparison sees only windows the command
            // itself would add.
            int windows = host.Addin.GetExplorerWindows.Count;

            host.Commands.Commands["MELNOVO.NewExplorer"].Execute();

            Assert.Equal(windows, host.Addin.GetExplorerWindows.Count);
        }

        [Fact]
        public void ClosingASecondaryExplorerDropsItFromTheSettings()
        {
            Host host = new Host("DESIGN");
            // The given key becomes the window key, which the next line uses to find the new
            // explorer.
            Melnovo.Pdms.Presentation.ExplorerAddin.ExplorerAddin.StartExplorer(DbElement.GetElement("/ZONE2"), "ZONE2 KEY");

            // Close raises the window's Closing event and hides it unless a handler cancels, so
            // the settings entry has to be dropped on that path.
            host.Window("ZONE2 KEY").Close();

            Assert.False(host.Addin.GetExplorerSettings.SecondarExplorers.ContainsKey("ZONE2 KEY"));
        }

        [Fact]
        public void TheSystemExplorerKeepsTheSystemGroupWorldsThatOtherExplorersHide()
        {
            Host host = new Host("DESIGN");

            Assert.Contains("/SYSGROUPS", Host.Texts(Host.Tree(host.Explorer("SYSTEM EXPLORER")).Nodes));
            Assert.DoesNotContain("/SYSGROUPS", Host.Texts(Host.Tree(host.Explorer("DESIGN EXPLORER")).Nodes));
        }

        #endregion

        #region Toggles, settings form, UI and layout

        [Fact]
        public void ARemovedToggleOfTheGlobalAdminExplorerCanBeAddedAgainAndFollowsItsWindow()
        {
            Host host = new Host("ADMIN");
            string key = "MELNOVO.Explorers.Admin Explorer";
            host.Bars.RootTools.AddStateButtonTool(key, "Admin Explorer", null, "");
            // Remove raises ToolRemoved and is needed before re-adding: root tools are stored with
            // Hashtable.Add, so adding a key already present throws.
            host.Bars.RootTools.Remove(key);

            // Re-adding raises ToolAdded, and the toggle must come back checked to match its
            // window. The empty command key gives the tool no command, and CreateItem disables
            // only a non-empty key that names none.
            StateButtonTool toggle = host.Bars.RootTools.AddStateButtonTool(key, "Admin Explorer", null, "");
            Assert.True(toggle.Checked);
            // Closing the window, not clicking the toggle, has to clear Checked.
            host.Window("ADMIN EXPLORER").Close();

            Assert.False(toggle.Checked);
        }

        [Fact]
        public void ClosingTheSettingsFormOnlyHidesItWhileTheRibbonButtonExists()
        {
            Host host = new Host("DESIGN");
            // The ribbon tools must be on the bars before the settings command runs.
            Program.AddRibbonTools(host.Bars);
            host.Commands.Commands["MELNOVO.Settings.ExplorerSettings"].Execute();

            host.SettingsForm.Close();

            Assert.False(host.SettingsForm.Visible);
            // Both asserts together require Close to end in a hide rather than a dispose, so the
            // same form can be shown again.
            Assert.False(host.SettingsForm.IsDisposed);
        }

        [Fact]
        public void UILoadedAddsNavigateToAfterNewExplorerInTheSchematicMenuThatDiagramsSharesWithTheSystemExplorer()
        {
            Host host = new Host("DIAGRAMS");
            // The menu is built before UILoaded is raised, with a button whose command key is
            // MELNOVO.NewExplorer and one whose empty key gives it no command.
            MenuTool menu = host.Bars.RootTools.AddMenuTool("MELNOVO.SchematicExplorer.Menu.Context", "", null);
            host.Bars.RootTools.AddButtonTool("MELNOVO.NewExplorer", "Explorer", null, "MELNOVO.NewExplorer");
            host.Bars.RootTools.AddButtonTool("Other", "Other", null, "");
            menu.Tools.AddTool("MELNOVO.NewExplorer");
            menu.Tools.AddTool("Other");

            host.Bars.RaiseUILoaded();

            // Fill has one item, Explorer, when it reaches Navigate to; since a separator lands at
            // index 1, Navigate to is first in its group, and Other follows.
            Assert.Equal(new[] { "Explorer", "", "Navigate to", "Other" }, Host.ItemTexts(Host.Items(menu)));
            // The system explorer of DIAGRAMS holds the very menu object rather than a copy.
            Assert.Same(menu, host.Explorer("SYSTEM EXPLORER").ExplorerContextMenu);
        }

        [Fact]
        public void UILoadedAppendsNavigateToToASchematicMenuWithoutNewExplorer()
        {
            Host host = new Host("DESIGN");
            MenuTool menu = host.Bars.RootTools.AddMenuTool("MELNOVO.SchematicExplorer.Menu.Context", "", null);
            host.Bars.RootTools.AddButtonTool("Other", "Other", null, "");
            menu.Tools.AddTool("Other");

            host.Bars.RaiseUILoaded();

            // With no NewExplorer entry, Navigate to goes last, again behind a separator since one
            // item precedes it.
            Assert.Equal(new[] { "Other", "", "Navigate to" }, Host.ItemTexts(Host.Items(menu)));
        }

        [Fact]
        public void LayoutLoadedInIntegratedModeLeavesTheSchematicExplorerShown()
        {
            // IntegratedMode is backed by a static field, so setting it on a throwaway
            // ModuleManager sets it for every instance, and it stays set afterwards.
            Host host = new Host("DESIGN", beforeStart: services => new ModuleManager().IntegratedMode = true);
            // The window is shown first so that only the layout-loaded handler could hide it.
            host.Window("SCHEMATIC EXPLORER").Show();

            host.Windows.RaiseWindowLayoutLoaded();

            Assert.True(host.Window("SCHEMATIC EXPLORER").Visible);
        }

        #endregion
    }
}
