/*
 * Explorer settings dialog that keeps its values only in its check boxes: a caller sets the
 * properties before showing it and reads them back when frmExplorerSettingsOK fires. The OK
 * handler raises the event before closing, so handlers read the boxes while the form is still
 * open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Melnovo.Pdms.Presentation.ExplorerControl
{
    /// <summary>
    /// Raised by the settings form's OK button.
    /// </summary>
    public delegate void frmExplorerSettingsDelegate();

    /// <summary>
    /// Explorer settings dialog: seven check boxes, OK and Cancel. OK raises
    /// frmExplorerSettingsOK and closes; Cancel only closes.
    /// </summary>
    public class frmExplorerSettings : Form
    {
        private CheckBox mAutoCollapseCheckBox;
        private CheckBox mExpandToCECheckBox;
        private CheckBox mHideNonUserSystemDataCheckBox;
        private CheckBox mHideNonWritableLIBYCheckBox;
        private CheckBox mShowPointWorldsCheckBox;
        private CheckBox mShowTUBIRODCheckBox;
        private CheckBox mDisplayFoldersCheckBox;
        private Button mOKButton;
        private Button mCancelButton;

        /// <summary>
        /// Handlers take no arguments and read the chosen values from this form's properties.
        /// </summary>
        public event frmExplorerSettingsDelegate frmExplorerSettingsOK;

        public frmExplorerSettings()
        {
            InitializeComponent();
        }

        #region Settings

        /// <summary>
        /// Each property reads or writes its check box directly, so nothing is applied until a
        /// handler copies the values out.
        /// </summary>
        public bool AutoCollapse
        {
            get { return mAutoCollapseCheckBox.Checked; }
            set { mAutoCollapseCheckBox.Checked = value; }
        }

        public bool ExpandToCE
        {
            get { return mExpandToCECheckBox.Checked; }
            set { mExpandToCECheckBox.Checked = value; }
        }

        public bool HideNonUserSystemData
        {
            get { return mHideNonUserSystemDataCheckBox.Checked; }
            set { mHideNonUserSystemDataCheckBox.Checked = value; }
        }

        public bool HideNonWritableLIBY
        {
            get { return mHideNonWritableLIBYCheckBox.Checked; }
            set { mHideNonWritableLIBYCheckBox.Checked = value; }
        }

        public bool ShowPointWorlds
        {
            get { return mShowPointWorldsCheckBox.Checked; }
            set { mShowPointWorldsCheckBox.Checked = value; }
        }

        public bool ShowTUBIROD
        {
            get { return mShowTUBIRODCheckBox.Checked; }
            set { mShowTUBIRODCheckBox.Checked = value; }
        }

        public bool DisplayFolders
        {
            get { return mDisplayFoldersCheckBox.Checked; }
            set { mDisplayFoldersCheckBox.Checked = value; }
        }

        #endregion

        #region Form layout

        /// <summary>
        /// Enter presses OK and Escape presses Cancel, through AcceptButton and CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            mAutoCollapseCheckBox = CreateCheckBox("Collapse other branches (auto collapse)", 0);
            mExpandToCECheckBox = CreateCheckBox("Expand to the current element", 1);
            mHideNonUserSystemDataCheckBox = CreateCheckBox("Hide non-user system data", 2);
            mHideNonWritableLIBYCheckBox = CreateCheckBox("Hide non-writable libraries (LIBY)", 3);
            mShowPointWorldsCheckBox = CreateCheckBox("Show point worlds (PTWLD)", 4);
            mShowTUBIRODCheckBox = CreateCheckBox("Show tubing (TUBI/ROD)", 5);
            mDisplayFoldersCheckBox = CreateCheckBox("Display folders", 6);

            mOKButton = new Button();
            mOKButton.Name = "OKButton";
            mOKButton.Text = "OK";
            mOKButton.Location = new Point(200, 200);
            mOKButton.Click += new EventHandler(OKButton_Click);
            mCancelButton = new Button();
            mCancelButton.Name = "CancelButton";
            mCancelButton.Text = "Cancel";
            mCancelButton.Location = new Point(290, 200);
            mCancelButton.Click += new EventHandler(CancelButton_Click);
            Controls.Add(mOKButton);
            Controls.Add(mCancelButton);

            AcceptButton = mOKButton;
            CancelButton = mCancelButton;
            ClientSize = new Size(380, 235);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            Name = "frmExplorerSettings";
            Text = "Explorer Settings";
        }

        private CheckBox CreateCheckBox(string text, int row)
        {
            CheckBox checkBox = new CheckBox();
            checkBox.Text = text;
            // Rows are 26 pixels apart from y 12, so row 6, the last, spans y 168 to 190, just
            // above the buttons at 200.
            checkBox.Location = new Point(12, 12 + row * 26);
            checkBox.Size = new Size(356, 22);
            Controls.Add(checkBox);
            return checkBox;
        }

        #endregion

        private void OKButton_Click(object sender, EventArgs e)
        {
            if (frmExplorerSettingsOK != null)
            {
                frmExplorerSettingsOK();
            }
            // Closes after the handlers have run, whether or not any is attached.
            Close();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
