// Stands in for the CAD host's window manager: a main form with a menu bar and docked windows on
// its left. Plain, written from the add-in's calls.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Melnovo.ApplicationFramework.Presentation
{
    public enum DockedPosition
    {
        Left
    }

    public interface IWindow
    {
        string Key { get; }
        string Title { get; }
        bool Visible { get; }
        void Show();
        void Hide();
    }

    /// <summary>
    /// A window docked in the main form: a caption with a close button over the hosted control.
    /// </summary>
    public class DockedWindow : IWindow
    {
        private readonly string mKey;
        private readonly string mTitle;
        private readonly Panel mPanel = new Panel();
        private bool mVisible;
        private bool mSaveLayout;
        private string mHelpALink;

        internal DockedWindow(string key, string title, Control control)
        {
            mKey = key;
            mTitle = title;

            Label caption = new Label();
            caption.Text = title;
            caption.Dock = DockStyle.Fill;
            caption.TextAlign = ContentAlignment.MiddleLeft;
            Button closeButton = new Button();
            closeButton.Text = "x";
            closeButton.Width = 24;
            closeButton.Dock = DockStyle.Right;
            closeButton.Click += delegate { Close(); };
            Panel header = new Panel();
            header.Height = 24;
            header.Dock = DockStyle.Top;
            header.Controls.Add(caption);
            header.Controls.Add(closeButton);

            control.Dock = DockStyle.Fill;
            mPanel.Dock = DockStyle.Left;
            mPanel.BorderStyle = BorderStyle.FixedSingle;
            mPanel.Controls.Add(control);
            mPanel.Controls.Add(header);
            mPanel.Visible = false;
        }

        /// <summary>
        /// Raised by the close button; the window hides unless a handler cancels.
        /// </summary>
        public event CancelEventHandler Closing;

        public string Key
        {
            get { return mKey; }
        }

        public string Title
        {
            get { return mTitle; }
        }

        /// <summary>
        /// Whether the window is shown, also while the main form itself is not yet on screen.
        /// </summary>
        public bool Visible
        {
            get { return mVisible; }
        }

        public int Width
        {
            get { return mPanel.Width; }
            set { mPanel.Width = value; }
        }

        public bool SaveLayout
        {
            get { return mSaveLayout; }
            set { mSaveLayout = value; }
        }

        public string HelpALink
        {
            get { return mHelpALink; }
            set { mHelpALink = value; }
        }

        internal Panel Panel
        {
            get { return mPanel; }
        }

        public void Show()
        {
            mVisible = true;
            mPanel.Visible = true;
        }

        public void Hide()
        {
            mVisible = false;
            mPanel.Visible = false;
        }

        /// <summary>
        /// What the close button does.
        /// </summary>
        public void Close()
        {
            CancelEventArgs args = new CancelEventArgs();
            if (Closing != null)
            {
                Closing(this, args);
            }
            if (!args.Cancel)
            {
                Hide();
            }
        }
    }

    public class WindowManager
    {
        private readonly Form mMainForm = new Form();
        private readonly Panel mDockArea = new Panel();

        public WindowManager()
        {
            MenuStrip menuBar = new MenuStrip();
            menuBar.Dock = DockStyle.Top;
            mDockArea.Dock = DockStyle.Fill;
            mMainForm.Text = "CAD host stand-in";
            mMainForm.Size = new Size(1000, 700);
            mMainForm.Controls.Add(mDockArea);
            mMainForm.Controls.Add(menuBar);
            mMainForm.MainMenuStrip = menuBar;
        }

        public event EventHandler WindowLayoutLoaded;

        /// <summary>
        /// The main form; its MainMenuStrip is the menu bar of the host's ribbon tools.
        /// </summary>
        public Form MainForm
        {
            get { return mMainForm; }
        }

        public DockedWindow CreateDockedWindow(string key, string title, Control control, DockedPosition position)
        {
            DockedWindow window = new DockedWindow(key, title, control);
            mDockArea.Controls.Add(window.Panel);
            // The first window created docks leftmost.
            window.Panel.BringToFront();
            return window;
        }

        /// <summary>
        /// Called by the host once it has restored the saved window layout.
        /// </summary>
        public void RaiseWindowLayoutLoaded()
        {
            if (WindowLayoutLoaded != null)
            {
                WindowLayoutLoaded(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// The host's state command of a docked window; this stand-in keeps only the window key.
    /// </summary>
    public class DockedWindowStateCommand : Command
    {
        public DockedWindowStateCommand(string windowKey)
        {
            Key = windowKey;
        }
    }
}
