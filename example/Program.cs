// The host's part and no more: loads the stand-in database, builds the host's managers for a
// module, starts the add-in and adds the tools a host's UI file would; or hosts the PML explorer
// control as a PML form would.
using System;
using System.Collections;
using System.Windows.Forms;

using Melnovo.ApplicationFramework;
using Melnovo.ApplicationFramework.Presentation;
using Melnovo.Pdms.Database;
using Melnovo.Pdms.Presentation.ExplorerAddin;
using MELNOVO.PDMS.Presentation;

namespace ExplorerExample
{
    public static class Program
    {
        private static readonly string[] mExplorers =
        {
            "Design", "Draft", "Catalogue", "Fabrication", "Schematic", "System", "Dictionary", "Manufacturing", "Admin", "Global"
        };

        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 2 || (args[0].ToUpperInvariant() == "PML" && args.Length < 4))
            {
                Console.Error.WriteLine("usage: MODULE DBFILE [SETTINGSFILE]  |  PML DBFILE ROOT FILTER");
                return 1;
            }
            MDB.Load(args[1]);
            if (args[0].ToUpperInvariant() == "PML")
            {
                RunPmlForm(args[2], args[3]);
                return 0;
            }

            SettingsManager settingsManager = new SettingsManager(args.Length > 2 ? args[2] : "explorer.settings");
            ServiceManager serviceManager = CreateServiceManager(args[0], settingsManager);
            IAddin addin = new ExplorerAddin();
            addin.Start(serviceManager);

            WindowManager windowManager = (WindowManager)serviceManager.GetService(typeof(WindowManager));
            CommandBarManager commandBarManager = (CommandBarManager)serviceManager.GetService(typeof(CommandBarManager));
            foreach (MenuTool menu in AddRibbonTools(commandBarManager))
            {
                windowManager.MainForm.MainMenuStrip.Items.Add(menu.CreateMenuItem());
            }
            commandBarManager.RaiseUILoaded();
            windowManager.RaiseWindowLayoutLoaded();
            Application.Run(windowManager.MainForm);

            addin.Stop();
            settingsManager.Save();
            return 0;
        }

        /// <summary>
        /// The module's service manager with the host's command bar, command, window and settings
        /// managers; the project is global when the loaded data holds a SYSTEM_GLOBAL database.
        /// </summary>
        public static ServiceManager CreateServiceManager(string module, SettingsManager settingsManager)
        {
            Project.CurrentProject.IsGlobal = !MDB.CurrentMDB.GetFirstWorld(DbType.SYSTEM_GLOBAL).IsNull;
            if (settingsManager.SettingsGroups["module"] == null)
            {
                settingsManager.SettingsGroups.Add("module");
            }
            CommandManager commandManager = new CommandManager();
            ServiceManager serviceManager = new ServiceManager(module);
            serviceManager.AddService(typeof(CommandManager), commandManager);
            serviceManager.AddService(typeof(CommandBarManager), new CommandBarManager(commandManager));
            serviceManager.AddService(typeof(WindowManager), new WindowManager());
            serviceManager.AddService(typeof(SettingsManager), settingsManager);
            return serviceManager;
        }

        /// <summary>
        /// Adds the ribbon tools a host's UI file would: a toggle per standard explorer and the
        /// Explorer Settings button, in two menus for the main form's menu bar.
        /// </summary>
        public static MenuTool[] AddRibbonTools(CommandBarManager commandBarManager)
        {
            MenuTool explorersMenu = commandBarManager.RootTools.AddMenuTool("MELNOVO.Explorers", "Explorers", null);
            foreach (string explorer in mExplorers)
            {
                string key = "MELNOVO.Explorers." + explorer + " Explorer";
                commandBarManager.RootTools.AddStateButtonTool(key, explorer + " Explorer", null, "");
                explorersMenu.Tools.AddTool(key);
            }
            MenuTool settingsMenu = commandBarManager.RootTools.AddMenuTool("MELNOVO.Settings", "Settings", null);
            commandBarManager.RootTools.AddButtonTool("MELNOVO.Settings.Explorer Settings", "Explorer Settings", null, "");
            settingsMenu.Tools.AddTool("MELNOVO.Settings.Explorer Settings");
            return new MenuTool[] { explorersMenu, settingsMenu };
        }

        /// <summary>
        /// A form hosting the PML explorer control; each callback prints its arguments.
        /// </summary>
        private static void RunPmlForm(string root, string filter)
        {
            Form form = new Form();
            form.Text = "PML form";
            form.Size = new System.Drawing.Size(400, 500);
            PMLExplorerControl control = new PMLExplorerControl();
            form.Controls.Add(control);
            control.Initialise(root, filter);
            control.OnSelectionChanged += delegate(ArrayList callbackArgs) { Print("OnSelectionChanged", callbackArgs); };
            control.OnPopup += delegate(ArrayList callbackArgs) { Print("OnPopup", callbackArgs); };
            Application.Run(form);
        }

        private static void Print(string callback, ArrayList callbackArgs)
        {
            Console.WriteLine(callback + " " + string.Join(" ", callbackArgs.ToArray()));
        }
    }
}
