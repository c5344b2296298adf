/*
 * Checks how the explorer trees configured by the add-in react to extra hides, ticked filters, the
 * folder setting, current-element changes, double clicks and drops. Each test starts a Host for
 * one module, takes an explorer by its window key and reads node texts of its TreeView through
 * Host helpers. Several inputs are shared static state, CurrentElement.Element and the
 * ExplorerCtrl switches, so a value set in one test remains for the next.
 */
using System.Drawing;
using System.Windows.Forms;

using Melnovo.ApplicationFramework;
using Melnovo.Pdms.Database;
using Melnovo.Pdms.Explorer;
using Melnovo.Pdms.Presentation.ExplorerControl;
using Melnovo.PDMS.Database.Filters;
using Melnovo.Pdms.Shared;
using Xunit;

namespace ExplorerTests
{
    /// <summary>
    /// The rules of the explorer tree, on the explorers as the add-in configures them.
    /// </summary>
    public class ExplorerTreeRuleTests
    {
        /// <summary>
        /// Counts Execute calls and does nothing else, so a test can see whether a configured
        /// command key was run.
        /// </summary>
        private class CountingCommand : Command
        {
            public int Executed;

            public override void Execute()
            {
                Executed++;
            }
        }

        #region Hides, filters and folders

        [Fact]
        public void AHideAddedTwiceIsKeptOnceAndRemovedByValue()
        {
            Host host = new Host("DESIGN");
            ExplorerCtrl design = host.Explorer("DESIGN EXPLORER");

            design.AddExtraHide(new TypeFilter(DbElementTypeInstance.LIBY));
            // The second add passes a new but equal filter; LIBY elements must still be hidden,
            // and one removal with a further equal instance must undo both adds.
            design.AddExtraHide(new TypeFilter(DbElementTypeInstance.LIBY));
            Assert.DoesNotContain("/LIBRO", Host.Texts(Host.Tree(design).Nodes));
            design.RemoveExtraHide(new TypeFilter(DbElementTypeInstance.LIBY));

            Assert.Contains("/LIBRO", Host.Texts(Host.Tree(design).Nodes));
        }

        [Fact]
        public void ATickedFilterShowsOnlyPassingElementsAndTheirOwners()
        {
            Host host = new Host("DESIGN");
            ExplorerCtrl design = host.Explorer("DESIGN EXPLORER");
            ((ExplorerService)host.Addin).GetExplorerConfig("Design").Filters["Piping"] = new TypeFilter(DbElement.GetElement("/PIPE1").ElementType);

            // The box is ticked before UpdateFilter so the named filter applies at once; the
            // expected list keeps both pipes plus the world, site and zone above them.
            design.FilterBoxChecked = true;
            design.UpdateFilter("Piping");

            Assert.Equal(new[] { "/*", "/SITE1", "/ZONE1", "/PIPE1", "/PIPE2" }, Host.Texts(Host.Tree(design).Nodes));
        }

        [Fact]
        public void FoldersGroupMembersByTypeUntilTheSettingsTurnThemOff()
        {
            Host host = new Host("DESIGN");
            TreeView tree = Host.Tree(host.Explorer("SYSTEM EXPLORER"));
            // LIBY and SYGPWL are folder nodes, each ahead of the members it groups.
            Assert.Equal(new[] { "/*", "LIBY", "/LIBRO", "SYGPWL", "/SYSGROUPS" }, Host.Texts(tree.Nodes));

            host.Commands.Commands["MELNOVO.Settings.ExplorerSettings"].Execute();
            // The new value takes effect only when the OK button is clicked, after which the same
            // tree drops its folder nodes.
            host.SettingsForm.DisplayFolders = false;
            ((Button)host.SettingsForm.Controls["OKButton"]).PerformClick();

            Assert.Equal(new[] { "/*", "/LIBRO", "/SYSGROUPS" }, Host.Texts(tree.Nodes));
        }

        #endregion

        #region Current element

        [Fact]
        public void FollowingTheCEWithAutoCollapseCollapsesTheOtherBranches()
        {
            Host host = new Host("DESIGN");
            TreeView tree = Host.Tree(host.Explorer("DESIGN EXPLORER"));
            Host.Node(tree.Nodes, "/ZONE2").Expand();
            // AutoCollapse is static and stays true after the test.
            ExplorerCtrl.AutoCollapse = true;

            // The setter raises CurrentElementChanged only when the element differs from the
            // current one, so a CE already at /ELBO1 would raise nothing here.
            CurrentElement.Element = DbElement.GetElement("/ELBO1");

            Assert.Equal("/ELBO1", tree.SelectedNode.Text);
            Assert.True(Host.Node(tree.Nodes, "/PIPE1").IsExpanded);
            Assert.False(Host.Node(tree.Nodes, "/ZONE2").IsExpanded);
        }

        [Fact]
        public void RefreshToCESelectsTheCEOnlyWithExpandToCE()
        {
            Host host = new Host("DESIGN");
            ExplorerCtrl design = host.Explorer("DESIGN EXPLORER");
            TreeView tree = Host.Tree(design);
            // With FollowCE off, setting the CE does not move the selection, so only RefreshToCE
            // can select.
            design.FollowCE = false;
            CurrentElement.Element = DbElement.GetElement("/EQUI1");

            // ExpandToCE is static: with it off RefreshToCE leaves nothing selected, with it on
            // the same call selects /EQUI1.
            ExplorerCtrl.ExpandToCE = false;
            design.RefreshToCE();
            Assert.Null(tree.SelectedNode);
            ExplorerCtrl.ExpandToCE = true;
            design.RefreshToCE();

            Assert.Equal("/EQUI1", tree.SelectedNode.Text);
        }

        #endregion

        #region Mouse

        [Fact]
        public void DoubleClickMakesTheNodeTheCEAndRunsTheConfiguredCommand()
        {
            CountingCommand open = new CountingCommand();
            open.Key = "MELNOVO.Diagrams.DbMenuOpen";
            // The counting command is registered under its key before the add-in starts, so the
            // double click finds it in the CommandManager.
            Host host = new Host("DIAGRAMS", beforeStart: services => ((CommandManager)services.GetService(typeof(CommandManager))).Commands.Add(open));
            TreeView tree = Host.Tree(host.Explorer("SCHEMATIC EXPLORER"));

            // The arguments give the /SCG1 node, the left button, 2 clicks and point 0,0.
            Host.Raise(tree, "OnNodeMouseDoubleClick", new TreeNodeMouseClickEventArgs(Host.Node(tree.Nodes, "/SCG1"), MouseButtons.Left, 2, 0, 0));

            Assert.Equal(1, open.Executed);
            Assert.Same(DbElement.GetElement("/SCG1"), CurrentElement.Element);
        }

        [Fact]
        public void DroppingANodeOnAnotherSelectsItAndMakesTheTargetTheCE()
        {
            Host host = new Host("DESIGN");
            // Showing the main form lays the tree out, so node Bounds and PointToScreen give a
            // real screen point over /SITE1.
            host.Windows.MainForm.Show();
            TreeView tree = Host.Tree(host.Explorer("DESIGN EXPLORER"));
            TreeNode target = Host.Node(tree.Nodes, "/SITE1");
            // The drop point lies 2 pixels right of and below the target node's top-left corner,
            // inside its bounds.
            Point drop = tree.PointToScreen(new Point(target.Bounds.X + 2, target.Bounds.Y + 2));

            // The DataObject carries the /LIBRO node, with no keys held, All effects allowed and
            // Move chosen.
            Host.Raise(tree, "OnDragDrop", new DragEventArgs(new DataObject(Host.Node(tree.Nodes, "/LIBRO")), 0, drop.X, drop.Y, DragDropEffects.All, DragDropEffects.Move));

            Assert.Same(DbElement.GetElement("/LIBRO"), Selection.CurrentSelection.Members[0]);
            Assert.Same(DbElement.GetElement("/SITE1"), CurrentElement.Element);
        }

        #endregion
    }
}
