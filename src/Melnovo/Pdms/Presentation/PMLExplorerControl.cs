/*
 * A user control that wraps an ExplorerCtrl so PML can host and drive it. One Initialise overload
 * must run first, because it creates the inner control that resetRoot, selectElement, SetFollowCE
 * and showTubi all use. Initialise builds a config with CE following and changing off, leaves
 * shown, no folders, no editing, one filter, and tubing and invisible elements hidden. It then
 * docks the inner control and hooks its selection and popup events. Those events are passed to PML
 * subscribers as ArrayLists, with the element written as "=" and two reference numbers joined by
 * "/".
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Melnovo.Pdms.Database;
using Melnovo.PDMS.Database.Filters;
using Melnovo.Pdms.Explorer;
using Melnovo.Pdms.Presentation.ExplorerControl;

using Melnovo.PDMS.PMLNet;


namespace MELNOVO.PDMS.Presentation
{
    /// <summary>
    /// Explorer tree control that can be hosted and driven from PML.
    /// </summary>
    [PMLNetCallable]
    public class PMLExplorerControl : System.Windows.Forms.UserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Runs only the designer setup; the inner explorer does not exist until Initialise is
        /// called.
        /// </summary>
        [PMLNetCallable]
        public PMLExplorerControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

           
        }

        /// <summary>
        /// Null until Initialise runs, so the PML-callable methods that use it need Initialise
        /// called first.
        /// </summary>
        private ExplorerCtrl mExplorerCtrl;

        /// Callable methods from PML

        #region Callable Methods

        [PMLNetCallable]
        public void resetRoot(string rootName)
        {
            mExplorerCtrl.resetRoot(rootName);
        }

        [PMLNetCallable]
        public void selectElement(string name)
        {
            // The name is resolved to a database element before the inner control selects it.
            DbElement elem = DbElement.GetElement(name);
            mExplorerCtrl.selectElement(elem);
        }

        [PMLNetCallable]
        public void SetFollowCE(Boolean follow)
        {
            mExplorerCtrl.FollowCE = follow;
        }

        [PMLNetCallable]
        public void showTubi(Boolean tubi)
        {
            // True removes the tubing type filter from the extra hides so tubing appears; false
            // adds it back. Initialise adds it, so tubing starts hidden.
            if (tubi)
            {
                mExplorerCtrl.RemoveExtraHide(new TypeFilter(DbElementTypeInstance.TUBING));
            }
            else
            {
                mExplorerCtrl.AddExtraHide(new TypeFilter(DbElementTypeInstance.TUBING));
            }
        }

        #endregion

        // call back
        #region Call Back

        private event PMLNetDelegate.PMLNetEventHandler onPopup;

        /// <summary>
        /// The custom accessors forward subscriptions to the private event, which the handlers
        /// below raise.
        /// </summary>
        [PMLNetCallable]
        public event PMLNetDelegate.PMLNetEventHandler OnPopup
        {
            add
            {
                onPopup += value;
            }
            remove
            {
                onPopup -= value;
            }
        }

        private event PMLNetDelegate.PMLNetEventHandler onSelectionChanged;

        [PMLNetCallable]
        public event PMLNetDelegate.PMLNetEventHandler OnSelectionChanged
        {
            add
            {
                onSelectionChanged += value;
            }
            remove
            {
                onSelectionChanged -= value;
            }
        }

        #endregion

        #region Override
        [PMLNetCallable]
        public void Initialise(string db, string rootName, string filter)
        {
            // The db string must match a DbType member name exactly, or Enum.Parse throws
            // ArgumentException.
            DbType dbtype = (DbType)Enum.Parse(typeof(DbType), db);
            IExplorerTreeConfig config = new ExplorerTreeConfig();

            config.FollowCE = false;
            config.ChangeCE = false;
            config.ShowLeaves = true;
            config.CreateFolders = false;
            config.EditMode = (byte)ExplorerEditMode.None;
            
            System.Collections.Hashtable filters = new System.Collections.Hashtable();
            // The filter string is the only key, with a null value; Hashtable.Add throws if the
            // filter is null.
            filters.Add(filter, null);
            config.Filters = filters;

            ArrayList extraHides = new ArrayList();
            extraHides.Add(new TypeFilter(DbElementTypeInstance.TUBING));
            extraHides.Add(new InvisibleFilter());
            config.ExtraHides = extraHides;

            DbElement rootEle;
            // The root is found by its NAME attribute in the first database of the requested type.
            rootEle = MDB.CurrentMDB.GetFirstDB(dbtype).FindElement(rootName, DbAttributeInstance.NAME);

            mExplorerCtrl = new ExplorerCtrl(dbtype, rootEle, config);

            mExplorerCtrl.Dock = DockStyle.Fill;
            this.Controls.Add(mExplorerCtrl);
            this.Dock = DockStyle.Fill;
            // Both handlers are attached only after the inner control exists, so PML events can
            // fire only after Initialise.
            mExplorerCtrl.SelectedElementChangedEvent += new ExplorerCtrl.SelectedElementChanged(mExplorerCtrl_SelectedElementChangedEvent);
            mExplorerCtrl.PopupMenuEvent += new ExplorerCtrl.PopupMenu(mExplorerCtrl_PopupMenuEvent);
            mExplorerCtrl.hideFilters();

        }
        [PMLNetCallable]
        public void Initialise(string rootName, string filter)
        {
            DbElement rootEle;            
            // Derives the database type from the named element and passes its name back to the
            // other overload, which looks the root up again by name.
            rootEle = DbElement.GetElement(rootName);
            Initialise(rootEle.DbType.ToString(), rootName, filter);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only an explicit dispose releases designer components; the inner explorer, as a
            // child control, is disposed by the base class.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        [PMLNetCallable]
        public void Assign(PMLExplorerControl that)
        {
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // PMLExplorerControl
            //

            this.Name = "PMLExplorerControl";
        }
        #endregion

        #region Event handlers

        private void mExplorerCtrl_SelectedElementChangedEvent(DbElement ele, DbElementType folderType)
        {
            // Builds the argument list only when a PML subscriber is attached; folderType is not
            // passed on.
            if (onSelectionChanged != null)
            {
                ArrayList args = new ArrayList();
                // Uses the first two entries of RefNo, so RefNo {123, 45} becomes "=123/45".
                string elestr = "=" + ele.RefNo()[0].ToString() + "/" + ele.RefNo()[1].ToString();
                args.Add(elestr);

                onSelectionChanged(args);
            }
        }

        private void mExplorerCtrl_PopupMenuEvent(DbElement ele, DbElementType folderType, double xpos, double ypos)
        {
            if (onPopup != null)
            {

                // PML reads these arguments by position: x, then y, then the element string in the
                // same "=a/b" form as the selection event.
                ArrayList args = new ArrayList();
                args.Add(xpos);
                args.Add(ypos);
                string elestr = "=" + ele.RefNo()[0].ToString() + "/" + ele.RefNo()[1].ToString();
                args.Add(elestr);

                onPopup(args);
            }
        }
        #endregion

    }
}
