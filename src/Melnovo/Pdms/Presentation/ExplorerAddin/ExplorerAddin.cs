/*
 * Sets up the explorer tree panes of the host application. IAddin.Start matches the upper-cased
 * application name against several overlapping lists, builds an IExplorerTreeConfig with context
 * menus for each explorer that name needs, then creates an ExplorerCtrl and a docked window from
 * that config. Static Hashtables hold configs by short name, controls and windows by upper-case
 * explorer key, and toggle buttons by upper-case window title, so static StartExplorer calls and
 * the command-bar handlers share one state. Settings flow between the settings form, an
 * ExplorerSettings object and the "module" settings group, and ApplyExplorerSettings turns them
 * into hide filters.
 */
namespace Melnovo.Pdms.Presentation.ExplorerAddin
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;

    using Melnovo.ApplicationFramework;
    using Melnovo.ApplicationFramework.Presentation;
    using Melnovo.ApplicationFramework.Presentation.Customize;
    using Melnovo.Pdms.Database;
    using Melnovo.PDMS.Database.Filters;
    using Melnovo.Pdms.Explorer;
    using Melnovo.Pdms.Presentation;
    using Melnovo.Pdms.Presentation.ExplorerControl;
    using Melnovo.Pdms.Presentation.PDMSCommands;
    using Melnovo.Pdms.Shared;
    using Melnovo.Pdms.Utilities.ModuleInfo;

    /// <summary>
    /// Explorer service
    /// </summary>
    public class ExplorerAddin : ExplorerService, IAddin
    {
        #region Static variables
        
        /// <summary>
        /// Explorer controls keyed by explorer key, such as "DESIGN EXPLORER" or the caller's key
        /// for a secondary explorer. Hashtable.Add throws ArgumentException on a key already
        /// present, so each key can be registered only once for the life of the process.
        /// </summary>
        private static readonly Hashtable mExplorers = new Hashtable();
        /// <summary>
        /// Docked windows, keyed like mExplorers with one exception: the Spooler control is stored
        /// as "SPOOLER EXPLORER" but its window as "FABRICATION EXPLORER". RootTools_ToolAdded and
        /// ShowExplorer_ToolClick look windows up by the last dot-separated part of a tool key,
        /// upper-cased.
        /// </summary>
        private static readonly Hashtable mExplorerWindows = new Hashtable();
        /// <summary>
        /// Toggle buttons keyed by their window's upper-cased Title rather than by explorer key,
        /// because Explorer_Closing only has the window to go on. Filled in RootTools_ToolAdded,
        /// emptied in RootTools_ToolRemoved.
        /// </summary>
        private static readonly Hashtable mStateButtonTools = new Hashtable();
        /// <summary>
        /// Tree configs keyed by short names such as "Design" or "Admin". Each Create*Config adds
        /// one and the matching Start* method casts it back; GetConfig falls back to a fresh
        /// default for names not present.
        /// </summary>
        private static readonly Hashtable mConfigs = new Hashtable();
        /// <summary>
        /// Created in StartExplorerSettings and kept for the whole session; it holds the user's
        /// current choices, which SaveSettings and ExplorerSettings_OK copy into mExplorerSettings.
        /// </summary>
        private frmExplorerSettings mExplorerSettingsForm;

        /// <summary>
        /// Set only when a root tool whose last key part is "Explorer Settings" is added after the
        /// settings form exists; while it is set, closing the settings form hides it instead of
        /// closing it.
        /// </summary>
        private ButtonTool mExplorerSettingsButton;
        /// <summary>
        /// Built at the end of Start from the settings object and form, so it exists only after
        /// StartExplorerSettings has run; the settings button click forwards to it.
        /// </summary>
        private ShowExplorerSettingsCommand mShowExplorerSettingsCommand;
        /// <summary>
        /// Running number appended to titles of secondary explorers opened by
        /// StartExplorer(DbElement, string); nothing in this class lowers it, so numbers keep
        /// rising across different root elements.
        /// </summary>
        private static int mSecondaryCount;
        /// <summary>
        /// Shared settings object: created in Start, replaced by the stored copy in LoadSettings
        /// when one exists, read by every ApplyExplorerSettings call and written by SaveSettings
        /// and ExplorerSettings_OK.
        /// </summary>
        private static ExplorerSettings mExplorerSettings;
        private static CommandBarManager mCommandBarManager;
        private static CommandManager mCommandManager;
        private static ServiceManager mServiceManager;
        private static WindowManager mWindowManager;
        /// <summary>
        /// Instance field set in Start; SaveSettings checks it for null while LoadSettings uses it
        /// directly.
        /// </summary>
        private SettingsManager mSettingsManager;
        
        #endregion

        #region IAddin Members

        /// <summary>
        /// Startup order matters: services are fetched and tool events hooked before any explorer
        /// exists, commands are registered, configs and explorers are built for the current
        /// application, this object is published as the ExplorerService, and settings are loaded
        /// last because loading applies filters to the explorers created before it.
        /// </summary>
        void IAddin.Start(ServiceManager serviceManager)
        {
            mServiceManager = serviceManager;
            mExplorerSettings = new ExplorerSettings();
            // Services are cast straight from GetService, so each of these is expected to be
            // registered with the service manager before this add-in starts.
            mCommandBarManager = (CommandBarManager)serviceManager.GetService(typeof(CommandBarManager));
            mCommandManager = (CommandManager)serviceManager.GetService(typeof(CommandManager));
            mWindowManager = (WindowManager) serviceManager.GetService(typeof (WindowManager));
            mSettingsManager = (SettingsManager)serviceManager.GetService(typeof(SettingsManager));
            // ToolAdded fires for every root tool, including the menu tools the Create*Config
            // methods add below; while no window or settings form exists yet those calls only
            // reach the disable check at the end of RootTools_ToolAdded.
            mCommandBarManager.RootTools.ToolAdded += new ToolEventHandler(this.RootTools_ToolAdded);
            mCommandBarManager.RootTools.ToolRemoved += new ToolEventHandler(this.RootTools_ToolRemoved);
            // UILoaded swaps in customised context menus over the defaults built below;
            // WindowLayoutLoaded can hide the schematic explorer whenever a window layout is
            // loaded.
            mCommandBarManager.UILoaded += new EventHandler(mCommandBarManager_UILoaded);
            mWindowManager.WindowLayoutLoaded += new EventHandler(mWindowManager_WindowLayoutLoaded);

            // The explorer's own commands are registered before any menu in this method is built.
            mCommandManager.Commands.Add(new NewExplorerCommand());
            mCommandManager.Commands.Add(new ExplorerCutCommand());
            mCommandManager.Commands.Add(new ExplorerCopyCommand());
            mCommandManager.Commands.Add(new ExplorerPasteCommand());
            mCommandManager.Commands.Add(new ExplorerCopyHereCommand());
            mCommandManager.Commands.Add(new ExplorerMoveHereCommand());
            mCommandManager.Commands.Add(new ExplorerCancelCommand());

            // Upper-cased with the invariant culture so the comparisons are case-insensitive and
            // independent of the user's locale. The blocks below are not exclusive: "DRAFT", for
            // example, matches the Draft, Design and Spooler blocks and gets those three
            // explorers, in that order.
            string applicationName = serviceManager.ApplicationName.ToUpperInvariant();

            if (applicationName == "LEXICON")
            {
                // Within this method only LEXICON shows the main form, and it does so before its
                // dictionary explorer is created.
                mWindowManager.MainForm.Show();
            }

            if (applicationName == "DRAFT" || 
                applicationName == "HULLDESIGN" || 
                applicationName == "MARINEDRAFTING" ||
	            applicationName == "OUTFITTINGDRAFT" ||
                applicationName == "DESIGN")
            {
                // Create must precede Start in every block: each Start* method reads its config
                // back from mConfigs by name, and a missing entry would give it a null config.
                CreateDraftConfig();
                StartDraftExplorer();
            }
            // DESIGN also matches the Draft, Schematic and System blocks, so it ends up with four
            // explorers; those not meant for it are created hidden by the visibility checks in
            // each Start* method.
            if (applicationName == "DESIGN" || 
                applicationName == "SPOOLER" || 
                applicationName == "DRAFT" ||
                applicationName == "ISODRAFT" || 
                applicationName == "HULLDESIGN" ||
                applicationName == "MARINEDRAFTING" || 
                applicationName == "OUTFITTING" || 
                applicationName == "OUTFITTINGDRAFT" ||
	            applicationName == "SCHEMATICMODELMANAGER")
            {
                CreateDesignConfig();
                StartDesignExplorer();
            }
            // PARAGON matches no other block. That matters because CreateCatalogueConfig also
            // claims the "Design" and "Draft" config names, and Hashtable.Add would throw if those
            // were already taken.
            if (applicationName == "PARAGON") 
            {
                CreateCatalogueConfig();
                StartCatalogueExplorer();
            }
            // The schematic block and the system block below both match DESIGN, OUTFITTING and
            // SCHEMATICMODELMANAGER, so those applications get both explorers.
            if (applicationName == "DESIGN" ||
                applicationName == "OUTFITTING" || 
                applicationName == "DIAGRAMS" ||
	            applicationName == "SCHEMATICMODELMANAGER" ||
	            applicationName == "TAGS")
            {
                CreateSchematicConfig();
                StartSchematicExplorer();
            }
            // LEXICON gets only the dictionary explorer from these blocks.
            if (applicationName == "LEXICON")
            {
                CreateDictionaryConfig();
                StartDictionaryExplorer();
            }
            // Both spellings of the administration application build the same config and explorer.
            if ((applicationName == "ADMINISTRATION") || applicationName == "ADMIN")
            {
                CreateAdminConfig();
                StartAdminExplorer();
                // IsGlobal is read from the current project, so the global explorer exists only
                // when Start runs inside a global project; it reuses the "Admin" config built just
                // above.
                if (Project.CurrentProject.IsGlobal)
                    StartGlobalExplorer();
            }

	        // The marine applications get the manufacturing explorer on top of the design and
	        // draft ones they matched earlier.
	        if (applicationName == "HULLDESIGN" || 
                applicationName == "MARINEDRAFTING" || 
                applicationName == "OUTFITTING" || 
                applicationName == "OUTFITTINGDRAFT"
		        )
            {
                CreateManuConfig();
                StartManuExplorer();
            }
            // SPOOLER and ISODRAFT get the spooler explorer; DRAFT and OUTFITTINGDRAFT also build
            // it but leave it hidden.
            if (applicationName == "SPOOLER" || 
                applicationName == "ISODRAFT" || 
                applicationName == "DRAFT" || 
                applicationName == "OUTFITTINGDRAFT")
            {
                CreateSpoolerConfig();
                StartSpoolerExplorer();                
            }

            // The system explorer is always created hidden by StartSystemExplorer, whatever the
            // application.
            if (applicationName == "DIAGRAMS" || 
                applicationName == "DESIGN" || 
                applicationName == "OUTFITTING" ||
	            applicationName == "SCHEMATICMODELMANAGER")
            {
                CreateSystemConfig();
                StartSystemExplorer();
            }

            // Published only after all explorers exist, so GetExplorer on this service can return
            // any of them from the first lookup.
            mServiceManager.AddService(typeof(ExplorerService), this);
            // Raised with a null sender, so handlers must not depend on the sender argument.
            ExplorerService.ExplorerStartedEvent(null, new EventArgs());
            // Must come before the command below is built, because it creates the settings form
            // that the command receives; it also loads stored settings and filters, which need the
            // explorers created above.
            StartExplorerSettings();

            mShowExplorerSettingsCommand = new ShowExplorerSettingsCommand(mExplorerSettings, mExplorerSettingsForm);
            mCommandManager.Commands.Add(mShowExplorerSettingsCommand);
        }

        /// <summary>
        /// Creates the settings form and wires its OK and Closing events before LoadSettings, which
        /// writes stored values into the form and so needs it to exist.
        /// </summary>
        private void StartExplorerSettings()
        {
            mExplorerSettingsForm = new frmExplorerSettings();
            mExplorerSettingsForm.frmExplorerSettingsOK += new frmExplorerSettingsDelegate(this.ExplorerSettings_OK);
            mExplorerSettingsForm.Closing += new CancelEventHandler(ExplorerSettings_Closing);

            LoadSettings();
        }

        public static void StartExplorer(DbElement ele, string key)
        {
            // The counter is incremented before formatting, so the first call is numbered 1: for
            // an element whose ToString gives "X", successive titles are "X Explorer(1)", "X
            // Explorer(2)", and the count continues across different elements.
            mSecondaryCount++;
            string explorerTitle = string.Format("{0} Explorer({1})", ele, mSecondaryCount);
            StartExplorer(explorerTitle, ele, key);
        }

        /// <summary>
        /// Starts an explorer with a specific root element in a specific DocumentWindow (explorer tree view)
        /// </summary>
        /// <param name="explorerTitle">The title for the explorer window</param>
        /// <param name="ele">The root element for the explorer</param>
        /// <param name="key">Key value of the explorer tree view</param>
        public static void StartExplorer(
            string explorerTitle,
            DbElement ele,
            string key)
        {
            // Forwards with serialize set to true, so explorers opened this way are recorded in
            // the settings.
            StartExplorer(explorerTitle, ele, key, true);
        }

        /// <summary>
        /// Builds a secondary explorer rooted at any element. The config comes from GetConfig with
        /// the element's DbType text, which yields a fresh default when no config of that name
        /// exists. The key must be new: Hashtable.Add throws on a duplicate, and the same key names
        /// the settings entry, the docked window and the mExplorerWindows entry.
        /// </summary>
        public static void StartExplorer(
            string explorerTitle,
            DbElement ele,
            string key,
            bool serialize)
        {
            IExplorerTreeConfig config = GetConfig(ele.DbType.ToString());
            ExplorerCtrl secondaryExplorerCtrl = new ExplorerCtrl(ele, config);
            // Added before ApplyExplorerSettings because that method fetches the control back from
            // mExplorers by this key.
            mExplorers.Add(key, secondaryExplorerCtrl);
            ApplyExplorerSettings(key);
            // Records key to element text in the settings so SaveSettings persists it;
            // SecondaryExplorer_Closing removes the entry when the window closes.
            if (serialize)
                mExplorerSettings.SecondarExplorers[key] = ele.ToString();
            // Without a window manager the control is still registered and filtered but gets no
            // window, so GetExplorer returns it while ShowExplorer_ToolClick never finds a window
            // for it.
            if (TheWindowManager != null)
            {
                // The explorer key doubles as the docked window's key, which is what
                // SecondaryExplorer_Closing reads back to find the settings entry.
                DockedWindow explorerWindow = TheWindowManager.CreateDockedWindow(key, explorerTitle, secondaryExplorerCtrl, DockedPosition.Left);
                explorerWindow.Show();
                explorerWindow.HelpALink = "F1_EXPLORER_ADDIN";

                mExplorerWindows.Add(key, explorerWindow);
                explorerWindow.Width = 225;

                // Secondary windows get the static closing handler, which only drops the settings
                // entry; they are not linked to a toggle button as the main explorers are through
                // Explorer_Closing.
                explorerWindow.Closing += new CancelEventHandler(SecondaryExplorer_Closing);
            }
        }

        /// <summary>
        /// Builds the main design explorer rooted at WORLD from the "Design" config. Control and
        /// window share the table key "DESIGN EXPLORER" so toggle buttons can reach the window,
        /// while the docked window's own key is "DesignExplorer". Visibility is settled in two
        /// steps: shown only for DESIGN, HULLDESIGN and OUTFITTING, then hidden again when the MDB
        /// has no WORLD database.
        /// </summary>
        private void StartDesignExplorer()
        {
            // Under PARAGON this name belongs to the catalogue config, but PARAGON never reaches
            // this method.
            ExplorerTreeConfig designConfig = (ExplorerTreeConfig)mConfigs["Design"];
            ExplorerCtrl designExplorer = new ExplorerCtrl(DbType.WORLD, designConfig);
            mExplorers.Add("DESIGN EXPLORER", designExplorer);

            // The title is a localised resource string, and it is also the Title that
            // mStateButtonTools keys on after upper-casing.
            string title = ResourceManager.Instance.GetString("ID_EXPLORER_DESIGN_TITLE", "Shared");
            DockedWindow designExplorerWindow = mWindowManager.CreateDockedWindow(
                "DesignExplorer",
                title,
                designExplorer,
                DockedPosition.Left);
            designExplorerWindow.SaveLayout = true;

            mExplorerWindows.Add("DESIGN EXPLORER", designExplorerWindow);
            designExplorerWindow.Width = 225;

            // Explorer_Closing unticks the matching toggle button when the user closes this
            // window.
            designExplorerWindow.Closing += new CancelEventHandler(this.Explorer_Closing);

            if (mServiceManager.ApplicationName.ToUpperInvariant() == "DESIGN" || mServiceManager.ApplicationName.ToUpperInvariant() == "HULLDESIGN" || mServiceManager.ApplicationName.ToUpperInvariant() == "OUTFITTING")
            {
                designExplorerWindow.Show();
            }
            else
            {
                designExplorerWindow.Hide();
            }


            // Checked after the application test so an MDB without a WORLD database always leaves
            // the window hidden, e.g. DESIGN with no design database: shown, then hidden.
            if (MDB.CurrentMDB.GetFirstWorld(DbType.WORLD).IsNull)
            {
                designExplorerWindow.Hide();
            }
        }

        /// <summary>
        /// Same pattern for the DRAFT database: shown for DRAFT, OUTFITTINGDRAFT and
        /// MARINEDRAFTING, hidden otherwise, and hidden whatever the application when the MDB has
        /// no DRAFT database.
        /// </summary>
        private void StartDraftExplorer()
        {
            ExplorerTreeConfig draftConfig = (ExplorerTreeConfig)mConfigs["Draft"];
            ExplorerCtrl draftExplorer = new ExplorerCtrl(DbType.DRAFT, draftConfig);
            mExplorers.Add("DRAFT EXPLORER", draftExplorer);
            string title = ResourceManager.Instance.GetString("ID_EXPLORER_DRAFT_TITLE", "Shared");
            DockedWindow draftExplorerWindow = mWindowManager.CreateDockedWindow(
                "DraftExplorer",
                title,
                draftExplorer,
                DockedPosition.Left);
            draftExplorerWindow.SaveLayout = true;
            draftExplorerWindow.HelpALink = "F1_EXPLORER_ADDIN";
            mExplorerWindows.Add("DRAFT EXPLORER", draftExplorerWindow);
            draftExplorerWindow.Width = 225;

            draftExplorerWindow.Closing += new CancelEventHandler(this.Explorer_Closing);

            if ((mServiceManager.ApplicationName.ToUpperInvariant() == "DRAFT") ||
                (mServiceManager.ApplicationName.ToUpperInvariant() == "OUTFITTINGDRAFT") ||
                (mServiceManager.ApplicationName.ToUpperInvariant() == "MARINEDRAFTING"))
            {
                draftExplorerWindow.Show();
            }
            else
            {
                draftExplorerWindow.Hide();
            }

            // A missing DRAFT database overrides the application test above, so DRAFT with no
            // draft database ends hidden.
            if (MDB.CurrentMDB.GetFirstWorld(DbType.DRAFT).IsNull)
            {
                draftExplorerWindow.Hide();
            }
        }

        /// <summary>
        /// Builds the catalogue explorer. The window is hidden straight after creation, shown again
        /// only for PARAGON, and finally hidden when the MDB has no CATALOGUE database.
        /// </summary>
        private void StartCatalogueExplorer()
        {
            ExplorerTreeConfig config = (ExplorerTreeConfig)mConfigs["Catalogue"];
            ExplorerCtrl catalogueExplorer = new ExplorerCtrl(DbType.CATALOGUE, config);
            mExplorers.Add("CATALOGUE EXPLORER", catalogueExplorer);
            string title = ResourceManager.Instance.GetString("ID_EXPLORER_CATALOGUE_TITLE", "Shared");
            DockedWindow catalogueWindow = mWindowManager.CreateDockedWindow(
                "CatalogueExplorer",
                title,
                catalogueExplorer,
                DockedPosition.Left);
            catalogueWindow.SaveLayout = true;
            catalogueWindow.HelpALink = "F1_EXPLORER_ADDIN";
            catalogueWindow.Hide();
            mExplorerWindows.Add("CATALOGUE EXPLORER", catalogueWindow);
            catalogueWindow.Width = 225;

            catalogueWindow.Closing += new CancelEventHandler(this.Explorer_Closing);

            // PARAGON is the only application that calls this method from Start, so this branch is
            // the usual path.
            if (mServiceManager.ApplicationName.ToUpperInvariant() == "PARAGON")
            {
                catalogueWindow.Show();
            }
            else
            {
                catalogueWindow.Hide();
            }

            if (MDB.CurrentMDB.GetFirstWorld(DbType.CATALOGUE).IsNull)
            {
                catalogueWindow.Hide();
            }
        }

        /// <summary>
        /// The control is stored as "SPOOLER EXPLORER", the name overrideExplorerContextMenu uses,
        /// but the window as "FABRICATION EXPLORER", so a toggle tool must end in "Fabrication
        /// Explorer" to reach it. Shown for SPOOLER and ISODRAFT unless the MDB has no SPOOLER
        /// database.
        /// </summary>
        private void StartSpoolerExplorer()
        {
            ExplorerTreeConfig config = (ExplorerTreeConfig)mConfigs["Spooler"];

            ExplorerCtrl explorer = new ExplorerCtrl(DbType.SPOOLER, config);
            mExplorers.Add("SPOOLER EXPLORER", explorer);
            string title = ResourceManager.Instance.GetString("ID_EXPLORER_FABRICATION_TITLE", "Shared");
            DockedWindow window = mWindowManager.CreateDockedWindow(
                "SpoolerExplorer",
                title,
                explorer,
                DockedPosition.Left);
            window.SaveLayout = true;
            window.HelpALink = "F1_EXPLORER_ADDIN";
            mExplorerWindows.Add("FABRICATION EXPLORER", window);
            window.Width = 225;

            window.Closing += new CancelEventHandler(this.Explorer_Closing);

            if ((mServiceManager.ApplicationName.ToUpperInvariant() == "SPOOLER")
                || (mServiceManager.ApplicationName.ToUpperInvariant() == "ISODRAFT"))
            {
                window.Show();
            }
            else
            {
                window.Hide();
            }

            if (MDB.CurrentMDB.GetFirstWorld(DbType.SPOOLER).IsNull)
            {
                window.Hide();
            }
        }

        /// <summary>
        /// Rooted at DIAGRAM and shown for DIAGRAMS, SCHEMATICMODELMANAGER and TAGS. DESIGN and
        /// OUTFITTING create it hidden, and mWindowManager_WindowLayoutLoaded may hide it again
        /// after a layout load.
        /// </summary>
        private void StartSchematicExplorer()
        {
            ExplorerTreeConfig schematicConfig = (ExplorerTreeConfig)mConfigs["Schematic"];
            ExplorerCtrl schematicExplorer = new ExplorerCtrl(DbType.DIAGRAM, schematicConfig);
            mExplorers.Add("SCHEMATIC EXPLORER", schematicExplorer);
            string title = ResourceManager.Instance.GetString("ID_EXPLORER_SCHEMATIC_TITLE", "Shared");
            DockedWindow schematicExplorerWindow = mWindowManager.CreateDockedWindow(
                "SchematicExplorer",
                title,
                schematicExplorer,
                DockedPosition.Left);
            schematicExplorerWindow.SaveLayout = true;
            mExplorerWindows.Add("SCHEMATIC EXPLORER", schematicExplorerWindow);
            schematicExplorerWindow.Width = 225;

            schematicExplorerWindow.Closing += new CancelEventHandler(this.Explorer_Closing);

            string appName = mServiceManager.ApplicationName.ToUpperInvariant();
            if (appName == "DIAGRAMS" || appName == "SCHEMATICMODELMANAGER" || appName == "TAGS")
            {
                schematicExplorerWindow.Show();
            }
            else
            {
                schematicExplorerWindow.Hide();
            }

            // A missing DIAGRAM database hides the window even for the applications that showed it
            // above.
            if (MDB.CurrentMDB.GetFirstWorld(DbType.DIAGRAM).IsNull)
            {
                schematicExplorerWindow.Hide();
            }
        }

        /// <summary>
        /// Rooted at WORLD like the design explorer but uses the "System" config, whose extra hides
        /// drop most world types. The window is shown and then hidden at the end of this method, so
        /// it always ends this method hidden.
        /// </summary>
        private void StartSystemExplorer()
        {
            ExplorerTreeConfig systemConfig = (ExplorerTreeConfig)mConfigs["System"];
            ExplorerCtrl systemExplorer = new ExplorerCtrl(DbType.WORLD, systemConfig);
            mExplorers.Add("SYSTEM EXPLORER", systemExplorer);
            string title = ResourceManager.Instance.GetString("ID_EXPLORER_SYSTEM_TITLE", "Shared");
            DockedWindow systemExplorerWindow = mWindowManager.CreateDockedWindow(
                "SystemExplorer",
                title,
                systemExplorer,
                DockedPosition.Left);
            systemExplorerWindow.SaveLayout = true;
            systemExplorerWindow.Show();
            mExplorerWindows.Add("SYSTEM EXPLORER", systemExplorerWindow);
            systemExplorerWindow.Width = 225;

            systemExplorerWindow.Closing += new CancelEventHandler(this.Explorer_Closing);

            systemExplorerWindow.Hide();
        }

        /// <summary>
        /// Rooted at DICTIONARY with a fixed English title rather than a resource string, and shown
        /// only for LEXICON. There is no empty-database check here, unlike the design and draft
        /// explorers.
        /// </summary>
        private void StartDictionaryExplorer()
        {
            ExplorerTreeConfig dictionaryConfig = (ExplorerTreeConfig)mConfigs["Dictionary"];
            ExplorerCtrl dictionaryExplorer = new ExplorerCtrl(DbType.DICTIONARY, dictionaryConfig);
            mExplorers.Add("DICTIONARY EXPLORER", dictionaryExplorer);
            string title = "Dictionary Explorer";
            DockedWindow dictionaryExplorerWindow = mWindowManager.CreateDockedWindow(
                "DictionaryExplorer",
                title,
                dictionaryExplorer,
                DockedPosition.Left);
            dictionaryExplorerWindow.SaveLayout = true;
            dictionaryExplorerWindow.HelpALink = "F1_EXPLORER_ADDIN";
            mExplorerWindows.Add("DICTIONARY EXPLORER", dictionaryExplorerWindow);
            dictionaryExplorerWindow.Width = 225;

            dictionaryExplorerWindow.Closing += new CancelEventHandler(this.Explorer_Closing);

            if (mServiceManager.ApplicationName.ToUpperInvariant() == "LEXICON")
            {
                dictionaryExplorerWindow.Show();
            }
            else
            {
                dictionaryExplorerWindow.Hide();
            }
        }

        /// <summary>
        /// Rooted at SYSTEM_ADMIN; the title depends on Project.CurrentProject.IsGlobal and also
        /// serves as the docked window key. In a global project the window key is "System Explorer"
        /// while the table key stays "ADMIN EXPLORER": toggle tools are matched by table key,
        /// Explorer_Closing by title.
        /// </summary>
        private void StartAdminExplorer()
        {
            ExplorerTreeConfig adminConfig = (ExplorerTreeConfig)mConfigs["Admin"];
            ExplorerCtrl adminExplorer = new ExplorerCtrl(DbType.SYSTEM_ADMIN, adminConfig);
            mExplorers.Add("ADMIN EXPLORER", adminExplorer);
            string title = Project.CurrentProject.IsGlobal ? "System Explorer" : "Admin Explorer";
            DockedWindow adminExplorerWindow = mWindowManager.CreateDockedWindow(
                title,
                title,
                adminExplorer,
                DockedPosition.Left);
            adminExplorerWindow.SaveLayout = true;

            mExplorerWindows.Add("ADMIN EXPLORER", adminExplorerWindow);
            adminExplorerWindow.Width = 225;

            adminExplorerWindow.Closing += new CancelEventHandler(this.Explorer_Closing);

            if ((mServiceManager.ApplicationName.ToUpperInvariant() == "ADMIN")
                || (mServiceManager.ApplicationName.ToUpperInvariant() == "ADMINISTRATION"))
            {
                adminExplorerWindow.Show();
            }
            else
            {
                adminExplorerWindow.Hide();
            }
        }

        /// <summary>
        /// Rooted at SYSTEM_GLOBAL but reuses the "Admin" config object, so a context menu later
        /// set on that config applies to both the admin and global explorers.
        /// </summary>
        private void StartGlobalExplorer()
        {
            ExplorerTreeConfig adminConfig = (ExplorerTreeConfig)mConfigs["Admin"];
            ExplorerCtrl globalExplorer = new ExplorerCtrl(DbType.SYSTEM_GLOBAL, adminConfig);
            mExplorers.Add("GLOBAL EXPLORER", globalExplorer);
            string title = "Global Explorer";
            DockedWindow globalExplorerWindow = mWindowManager.CreateDockedWindow(
                "Global Explorer",
                title,
                globalExplorer,
                DockedPosition.Left);
            globalExplorerWindow.SaveLayout = true;
            globalExplorerWindow.HelpALink = "F1_EXPLORER_ADDIN";
            mExplorerWindows.Add("GLOBAL EXPLORER", globalExplorerWindow);
            globalExplorerWindow.Width = 225;

            globalExplorerWindow.Closing += new CancelEventHandler(this.Explorer_Closing);

            if ((mServiceManager.ApplicationName.ToUpperInvariant() == "ADMIN") || (mServiceManager.ApplicationName.ToUpperInvariant() == "ADMINISTRATION"))
            {
                globalExplorerWindow.Show();
            }
            else
            {
                globalExplorerWindow.Hide();
            }
        }

        /// <summary>
        /// Rooted at MANUFACTURING. Unlike the other Start* methods this one makes no Show or Hide
        /// call, so the window keeps whatever visibility it has after creation.
        /// </summary>
        private void StartManuExplorer()
        {
            ExplorerTreeConfig manuConfig = (ExplorerTreeConfig)mConfigs["Manu"];
            ExplorerCtrl manuExplorer = new ExplorerCtrl(DbType.MANUFACTURING, manuConfig);
            mExplorers.Add("MANUFACTURING EXPLORER", manuExplorer);
            string title = "Manufacturing Explorer";
            DockedWindow manuExplorerWindow = mWindowManager.CreateDockedWindow(
                "ManuExplorer",
                title,
                manuExplorer,
                DockedPosition.Left);
            manuExplorerWindow.SaveLayout = true;
            manuExplorerWindow.HelpALink = "F1_EXPLORER_ADDIN";
            mExplorerWindows.Add("MANUFACTURING EXPLORER", manuExplorerWindow);
            manuExplorerWindow.Width = 225;

            manuExplorerWindow.Closing += new CancelEventHandler(this.Explorer_Closing);
        }

        /// <summary>
        /// Persists settings and filters on shutdown; nothing else is released here.
        /// </summary>
        void IAddin.Stop()
        {
            SaveSettings();
        }

        string IAddin.Name
        {
            get
            {
                return "Explorer";
            }
        }

        string IAddin.Description
        {
            get
            {
                return "Explorer";
            }
        }
        #endregion

        #region Public Methods/Properties
        /// <summary>
        /// Saves the addin settings
        /// </summary>
        public void SaveSettings()
        {
            // Nothing to save before Start has created the settings object.
            if (mExplorerSettings == null)
                return;

            // Form values are copied into mExplorerSettings even when the settings manager or
            // module group is missing below, so the in-memory settings stay current either way.
            mExplorerSettings.AutoCollapse = mExplorerSettingsForm.AutoCollapse;
            mExplorerSettings.ExpandToCE = mExplorerSettingsForm.ExpandToCE;
            mExplorerSettings.HideNonUserSystemData = mExplorerSettingsForm.HideNonUserSystemData;
            mExplorerSettings.HideNonWritableLIBY = mExplorerSettingsForm.HideNonWritableLIBY;
            mExplorerSettings.ShowPointWorlds = mExplorerSettingsForm.ShowPointWorlds;
            mExplorerSettings.ShowTUBIROD = mExplorerSettingsForm.ShowTUBIROD;
            mExplorerSettings.DisplayFolders = mExplorerSettingsForm.DisplayFolders;

            if (mSettingsManager == null)
                return;

            // Without a "module" group the values stay in memory only and nothing is stored.
            SettingsGroup module = mSettingsManager.SettingsGroups["module"];

            if (module == null)
                return;

            // The whole ExplorerSettings object is stored, including SecondarExplorers filled by
            // StartExplorer.
            module["ExplorerSettings"] = mExplorerSettings;


            // save the filters for each explorer
            Hashtable filters = new Hashtable();
            // Only explorers with a ticked filter box are saved, keyed by explorer key;
            // LoadSettings ticks the box again for every key it finds. E.g. design ticked with
            // filter F and draft unticked saves just DESIGN EXPLORER to F, and the draft explorer
            // comes back unfiltered.
            foreach (string key in mExplorers.Keys)
            {
                ExplorerCtrl explorer = (ExplorerCtrl)mExplorers[key];

                if (explorer.FilterBoxChecked)
                {
                    filters[key] = explorer.CurrentFilter;
                }
            }

            // A new table replaces the stored one each time, so explorers unticked since the last
            // save drop out.
            module["ExplorerFilters"] = filters;
        }

        /// <summary>
        /// Loads the settings from the settings profile file
        /// </summary>
        private void LoadSettings()
        {
            // Requires mSettingsManager and mExplorerSettingsForm to be set; Start and
            // StartExplorerSettings set both before this runs.
            object settings = null;
            SettingsGroup module = mSettingsManager.SettingsGroups["module"];

            if (module != null)
            {
                settings = module["ExplorerSettings"];
            }

            if (settings != null)
            {
                // A stored object replaces the default created in Start; with none, the defaults
                // are kept and pushed to the form.
                mExplorerSettings = (ExplorerSettings)settings;
            }

            mExplorerSettingsForm.AutoCollapse = mExplorerSettings.AutoCollapse;
            mExplorerSettingsForm.ExpandToCE = mExplorerSettings.ExpandToCE;
            mExplorerSettingsForm.HideNonUserSystemData = mExplorerSettings.HideNonUserSystemData;
            mExplorerSettingsForm.HideNonWritableLIBY = mExplorerSettings.HideNonWritableLIBY;
            mExplorerSettingsForm.ShowPointWorlds = mExplorerSettings.ShowPointWorlds;
            mExplorerSettingsForm.ShowTUBIROD = mExplorerSettings.ShowTUBIROD;
            mExplorerSettingsForm.DisplayFolders = mExplorerSettings.DisplayFolders;

            // Runs for every explorer created so far, which is why Start builds all explorers
            // before loading settings.
            ApplyExplorerSettings();

            Hashtable filters = null;

            // Load the filters for each explorer

            if (module != null)
            {
                // Cast directly, so the stored value must be a Hashtable of explorer key to filter
                // string, as SaveSettings writes it.
                filters = (Hashtable)module["ExplorerFilters"];
            }

            if (filters != null)
            {
                foreach (string key in filters.Keys)
                {
                    // A key saved by another application may have no explorer here; the Hashtable
                    // indexer returns null for it and the entry is skipped.
                    ExplorerCtrl explorer = (ExplorerCtrl)mExplorers[key];

                    if (explorer != null)
                    {
                        // The box is ticked before the filter text is applied, matching the state
                        // SaveSettings saw when it stored the entry.
                        explorer.FilterBoxChecked = true;
                        explorer.UpdateFilter((string) filters[key] );                        
                    }
                }
            }
        }

        /// <summary>
        /// Maps a toggle tool to its window by the last dot-separated part of the tool key,
        /// upper-cased: a key such as "A.B.Design Explorer" gives "DESIGN EXPLORER"; a key with no
        /// dot is used whole. The tool's new Checked state picks Show or Hide, and keys with no
        /// window are ignored.
        /// </summary>
        private void ShowExplorer_ToolClick(object sender, EventArgs e)
        {
            StateButtonTool tool = (StateButtonTool)sender;

            string[] toolKeyFragments = tool.Key.Split('.');
            string explorerWindowKey = toolKeyFragments[toolKeyFragments.Length - 1];

            if (mExplorerWindows.ContainsKey(explorerWindowKey.ToUpperInvariant()))
            {
                IWindow window = (IWindow)mExplorerWindows[explorerWindowKey.ToUpperInvariant()];

                if (tool.Checked)
                {
                    window.Show();
                }
                else
                {
                    window.Hide();
                }
            }
        }

        private void ShowExplorerSettings_ToolClick(object sender, EventArgs e)
        {
            // Opens the settings form through the command created at the end of Start.
            mShowExplorerSettingsCommand.Execute();
        }

        private void Explorer_Closing(object sender, CancelEventArgs e)
        {
            // Looks the toggle button up by the window's upper-cased Title, the key
            // RootTools_ToolAdded used, and unticks it so the button matches the closed window.
            // The close itself is never cancelled here.
            IWindow explorerWindow = (IWindow)sender;

            if (mStateButtonTools.ContainsKey(explorerWindow.Title.ToUpperInvariant()))
            {
                StateButtonTool tool = (StateButtonTool)mStateButtonTools[explorerWindow.Title.ToUpperInvariant()];

                if (tool != null)
                    tool.Checked = false;
            }
        }

        private void ExplorerSettings_Closing(object sender, CancelEventArgs e)
        {
            // When a settings button exists the form is kept alive: the close is cancelled and the
            // form hidden, so the same instance held by the command can be shown again. Without
            // the button the close goes ahead.
            if (mExplorerSettingsButton != null)
            {
                e.Cancel = true;
                this.mExplorerSettingsForm.Hide();
            }
        }

        private void RootTools_ToolAdded(Object sender, ToolEventArgs args)
        {
            // Runs for every root tool. The last dot-separated part of its key, upper-cased, is
            // matched against the explorer window keys; a match must be a StateButtonTool, since
            // the cast throws otherwise.
            ITool tool = mCommandBarManager.RootTools[args.Key];

            string[] toolKeyFragments = tool.Key.Split('.');
            string windowKey = toolKeyFragments[toolKeyFragments.Length - 1];

            if (mExplorerWindows.ContainsKey(windowKey.ToUpperInvariant()))
            {
                IWindow explorerWindow = (IWindow)mExplorerWindows[windowKey.ToUpperInvariant()];
                StateButtonTool toggleTool = (StateButtonTool)tool;
                // The tick follows the window's current visibility, so a window created hidden
                // gets an unticked button.
                toggleTool.Checked = explorerWindow.Visible;
                toggleTool.ToolClick += new EventHandler(this.ShowExplorer_ToolClick);
                // Stored by window title for Explorer_Closing; Hashtable.Add throws if a second
                // toggle for a window with the same title arrives before the first is removed.
                mStateButtonTools.Add(explorerWindow.Title.ToUpperInvariant(), toggleTool);
            }
            else if (mExplorerSettingsForm != null)
            {
                // The settings button is recognised only once the settings form exists, and the
                // tool must be a ButtonTool.
                if (windowKey.ToUpperInvariant() == "EXPLORER SETTINGS")
                {
                    mExplorerSettingsButton = (ButtonTool)tool;
                    mExplorerSettingsButton.ToolClick += new EventHandler(this.ShowExplorerSettings_ToolClick);
                }
            }



            // Toggles for known explorer names whose explorer this application did not create are
            // disabled, e.g. a tool ending "Dictionary Explorer" in DESIGN. System, admin and
            // global explorers are not in this list, so their tools stay enabled.
            string key = windowKey.ToUpperInvariant();

            if (key == "DESIGN EXPLORER" || key == "DRAFT EXPLORER" ||
                key == "CATALOGUE EXPLORER" || key == "FABRICATION EXPLORER" ||
                key == "SCHEMATIC EXPLORER" || key == "DICTIONARY EXPLORER" || key == "MANUFACTURING EXPLORER")
            {
                if (!mExplorerWindows.ContainsKey(key))
                    tool.Enabled = false;
            }
        }

        /// <summary>
        /// Entries were added under the window's upper-cased title, so they are removed by it.
        /// </summary>
        private void RootTools_ToolRemoved(Object sender, ToolEventArgs args)
        {
            // Derives the same upper-cased window key as RootTools_ToolAdded from args.Key; keys
            // with no window remove nothing.
            string[] toolKeyFragments = args.Key.Split('.');
            string windowKey = toolKeyFragments[toolKeyFragments.Length - 1].ToUpperInvariant();

            if (mExplorerWindows.ContainsKey(windowKey))
            {
                mStateButtonTools.Remove(((IWindow)mExplorerWindows[windowKey]).Title.ToUpperInvariant());
            }
        }

        /// <summary>
        /// Runs when the form reports OK: the form's values are copied over and every explorer is
        /// refiltered at once. Nothing reaches the settings store until SaveSettings.
        /// </summary>
        private void ExplorerSettings_OK()
        {
            mExplorerSettings.AutoCollapse = mExplorerSettingsForm.AutoCollapse;
            mExplorerSettings.ExpandToCE = mExplorerSettingsForm.ExpandToCE;
            mExplorerSettings.HideNonUserSystemData = mExplorerSettingsForm.HideNonUserSystemData;
            mExplorerSettings.HideNonWritableLIBY = mExplorerSettingsForm.HideNonWritableLIBY;
            mExplorerSettings.ShowPointWorlds = mExplorerSettingsForm.ShowPointWorlds;
            mExplorerSettings.ShowTUBIROD = mExplorerSettingsForm.ShowTUBIROD;
            mExplorerSettings.DisplayFolders = mExplorerSettingsForm.DisplayFolders;

            ApplyExplorerSettings();
        }

        private static void ApplyExplorerSettings()
        {
            // The static ExplorerCtrl options are set once for all controls, then each control
            // gets its own hide filters.
            ExplorerCtrl.AutoCollapse = mExplorerSettings.AutoCollapse;
            ExplorerCtrl.ExpandToCE = mExplorerSettings.ExpandToCE;
            ExplorerCtrl.DisplayFolders = mExplorerSettings.DisplayFolders;

            foreach (string explorerKey in mExplorers.Keys)
            {
                ApplyExplorerSettings(explorerKey);
            }
        }

        private static void ApplyExplorerSettings(string explorerKey)
        {
            // The Hashtable indexer gives null for an unknown key and the calls below need a
            // control, so callers pass only keys already in mExplorers.
            ExplorerCtrl explorer = (ExplorerCtrl)mExplorers[explorerKey];

            // Falls back to defaults when no settings exist yet, e.g. a StartExplorer call made
            // before Start.
            if (mExplorerSettings == null)
            {
                mExplorerSettings = new ExplorerSettings();
            }

            // Each option switches its filter both ways, so reapplying after a change adds or
            // removes hides to match: ShowTUBIROD false adds the TUBING type filter, true removes
            // it.
            if (mExplorerSettings.ShowTUBIROD)
            {
                explorer.RemoveExtraHide(new TypeFilter(DbElementTypeInstance.TUBING));
            }
            else
            {
                explorer.AddExtraHide(new TypeFilter(DbElementTypeInstance.TUBING));
            }

            // Point worlds follow the same add-or-remove rule through ShowPointWorlds.
            if (mExplorerSettings.ShowPointWorlds)
            {
                explorer.RemoveExtraHide(new TypeFilter(DbElementTypeInstance.PTWLD));
            }
            else
            {
                explorer.AddExtraHide(new TypeFilter(DbElementTypeInstance.PTWLD));
            }

            // These worlds are hidden only where DBWRIT is false: the AND needs both the element
            // type and the attribute test to hold.
            AndFilter tpwld = new AndFilter(new TypeFilter(DbElementTypeInstance.TPWLD),
                                            new AttributeFalseFilter(DbAttributeInstance.DBWRIT));

            AndFilter basicWorld = new AndFilter(new TypeFilter(DbElementTypeInstance.ASDFWL),
                                                 new AttributeFalseFilter(DbAttributeInstance.DBWRIT));

            AndFilter applicationData = new AndFilter(new TypeFilter(DbElementTypeInstance.APPLDWORLD),
                                                      new AttributeFalseFilter(DbAttributeInstance.DBWRIT));

            AndFilter linkWorld = new AndFilter(new TypeFilter(DbElementTypeInstance.LINKWLD),
                                                 new AttributeFalseFilter(DbAttributeInstance.DBWRIT));


            // An empty AndFilter stands in for the system explorer and is neither added nor
            // removed there, so that explorer keeps showing SYGPWL worlds whatever
            // HideNonUserSystemData says.
            AndFilter systemGroupWorld = new AndFilter();

            if (explorerKey != "SYSTEM EXPLORER")
                systemGroupWorld = new AndFilter(new TypeFilter(DbElementTypeInstance.SYGPWL),
                                                      new AttributeFalseFilter(DbAttributeInstance.DBWRIT));


            // These three filters hide by type alone, regardless of DBWRIT.
            TypeFilter assoWorld = new TypeFilter(DbElementTypeInstance.ASSOWL);

            TypeFilter bendingElement = new TypeFilter(DbElementTypeInstance.BUWLD);

            TypeFilter drawingElement = new TypeFilter(DbElementTypeInstance.DOWLD);


            // One option governs the whole group built above, added together or removed together.
            if (mExplorerSettings.HideNonUserSystemData)
            {
                explorer.AddExtraHide(tpwld);
                explorer.AddExtraHide(basicWorld);
                explorer.AddExtraHide(applicationData);
                explorer.AddExtraHide(linkWorld);

                if (explorerKey != "SYSTEM EXPLORER")
                    explorer.AddExtraHide(systemGroupWorld);

                explorer.AddExtraHide(assoWorld);
                explorer.AddExtraHide(bendingElement);
                explorer.AddExtraHide(drawingElement);
            }
            else
            {
                explorer.RemoveExtraHide(tpwld);
                explorer.RemoveExtraHide(basicWorld);
                explorer.RemoveExtraHide(applicationData);
                explorer.RemoveExtraHide(linkWorld);

                if (explorerKey != "SYSTEM EXPLORER")
                    explorer.RemoveExtraHide(systemGroupWorld);

                explorer.RemoveExtraHide(assoWorld);
                explorer.RemoveExtraHide(bendingElement);
                explorer.RemoveExtraHide(drawingElement);
            }

            // Hides LIBY elements whose DBWRIT attribute is false when HideNonWritableLIBY is on.
            TypeFilter liby = new TypeFilter(DbElementTypeInstance.LIBY);
            AttributeFalseFilter isWritable = new AttributeFalseFilter(DbAttributeInstance.DBWRIT);
            AndFilter libyNotWritable = new AndFilter(liby, isWritable);

            if (mExplorerSettings.HideNonWritableLIBY)
            {
                explorer.AddExtraHide(libyNotWritable);
            }
            else
            {
                explorer.RemoveExtraHide(libyNotWritable);
            }

            // Called once, after all filter changes for this control have been made.
            explorer.RefreshToCE();
        }

        /// <summary>
        /// Explorer window manager
        /// </summary>
        /// <returns>Explorer window manager</returns>
        public static WindowManager TheWindowManager
        {
            get
            {
                // Null until Start runs; StartExplorer checks it before creating a window.
                return mWindowManager;
            }
        }

        private static bool ReadOnly(DbType type)
        {
            // True only for an exact ReadOnly write mode; every other mode counts as writable in
            // the menu checks that call this.
            return (MDB.CurrentMDB.WriteMode(type) == DbWriteMode.ReadOnly);
        }

        private static bool MarineDesignConfig()
        {
            // True for the four marine applications unless MARINE_DESIGN_EXPLORER_PLAIN is
            // defined; any exception while reading the variable is swallowed and leaves the result
            // true.
            bool marineDesign = false;
            string applicationName = mServiceManager.ApplicationName.ToUpperInvariant();

            if (applicationName == "HULLDESIGN" || 
                applicationName == "MARINEDRAFTING" || 
                applicationName == "OUTFITTING" ||
	            applicationName == "OUTFITTINGDRAFT"
	            )
            {
                marineDesign = true;
                try
                {
                    if (Environment.GetEnvironmentVariable("MARINE_DESIGN_EXPLORER_PLAIN") != null)
                        marineDesign = false;
                }
                catch { }
            }
            return marineDesign;
        }

        /// <summary>
        /// Creates the Design explorer config
        /// </summary>
        private static void CreateDesignConfig()
        {
            // Builds the "Design" config: follow CE, show leaves, no folders, Edit mode only.
            // Marine applications get PARNAM shown in italics to the right of node names and four
            // extra filter names. It then builds a left-click context menu and a right-click menu
            // whose items depend on the application, the edit-mode bits and whether WORLD is
            // writable.
            IExplorerTreeConfig designConfig = new ExplorerTreeConfig();

            designConfig.FollowCE = true;
            designConfig.ShowLeaves = true;
            designConfig.CreateFolders = false;
            designConfig.EditMode = (byte)ExplorerEditMode.Edit;

            if (MarineDesignConfig())
            {
                designConfig.FontStyle.RightNameAttribute = DbAttributeInstance.PARNAM;
                designConfig.FontStyle.RightNameFontStyle = FontStyle.Italic;
                designConfig.FontStyle.RightNameColor = SystemColors.WindowText;
            }


            // Take a copy of the filters
            Hashtable filters = new Hashtable();
            // Filter names are localised resource strings mapped to null; Hashtable.Add throws if
            // two resources resolve to the same text.
            filters.Add(ResourceManager.Instance.GetString("ID_FILTER_PIPING", "Shared"), null);
            filters.Add(ResourceManager.Instance.GetString("ID_FILTER_STRUCTURAL", "Shared"), null);
            filters.Add(ResourceManager.Instance.GetString("ID_FILTER_HANGERS&SUPPORTS", "Shared"), null);
            filters.Add(ResourceManager.Instance.GetString("ID_FILTER_EQUIPMENT", "Shared"), null);
            if (MarineDesignConfig())
            {
                filters.Add(ResourceManager.Instance.GetString("ID_FILTER_HPANELS", "Shared"), null);
                filters.Add(ResourceManager.Instance.GetString("ID_FILTER_CURVEDHULL", "Shared"), null);
                filters.Add(ResourceManager.Instance.GetString("ID_FILTER_REFMOD", "Shared"), null);
                filters.Add(ResourceManager.Instance.GetString("ID_FILTER_SPACEARR", "Shared"), null);
            }
            designConfig.Filters = filters;

            // Add Extra Filters
            ArrayList extraFilters = new ArrayList();
            // Extra hides start with TUBING and invisible elements; ApplyExplorerSettings later
            // adds or removes TUBING according to ShowTUBIROD.
            extraFilters.Add(new TypeFilter(DbElementTypeInstance.TUBING));
            extraFilters.Add(new InvisibleFilter());
            designConfig.ExtraHides = extraFilters;

            ////////////////////////////////////////////////////////////////

            // Design explorer context menu

            MenuTool designContextMenuTool = mCommandBarManager.RootTools.AddMenuTool("ExplorerMenu", "", null, "");
            // Keys for this menu are unprefixed; the other Create*Config methods use prefixes such
            // as "Draft_", which keeps root tool keys distinct when several configs are built in
            // one application.
            designContextMenuTool.IsContextMenu = true;

            string appName = mServiceManager.ApplicationName.ToUpperInvariant();

            // Of the applications that call this from Start, every one except
            // SCHEMATICMODELMANAGER takes this branch.
            if (appName == "DESIGN" ||
                appName == "DRAFT" ||
                appName == "ISODRAFT" ||
                appName == "DIAGRAMS" ||
                appName == "HULLDESIGN" ||
                appName == "MARINEDRAFTING" || 
                appName == "OUTFITTING" ||
                appName == "OUTFITTINGDRAFT" ||
                appName == "SPOOLER"
                )
            {
                string key3D = ResourceManager.Instance.GetString("ID_COMMAND_3D_VIEW", "Shared");
                // A 3D View submenu of draw-list commands in three groups (add, remove,
                // highlight), with IsFirstInGroup starting the second and third.
                MenuTool view3DExplorerTool = mCommandBarManager.RootTools.AddMenuTool("View3D", key3D, null);
                view3DExplorerTool.IsContextMenu = true;

                string addKey = ResourceManager.Instance.GetString("ID_COMMAND_ADD_ELEMENT", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("Add", addKey, null, "MELNOVO.DrawList.Add");
                view3DExplorerTool.Tools.AddTool("Add");

                string addOnlyKey = ResourceManager.Instance.GetString("ID_COMMAND_ADDONLY_ELEMENT", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("AddOnly", addOnlyKey, null, "MELNOVO.DrawList.AddOnly");
                view3DExplorerTool.Tools.AddTool("AddOnly");

                string addConnectedKey = ResourceManager.Instance.GetString("ID_COMMAND_ADD_CONNECTED", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("AddConnected", addConnectedKey, null, "MELNOVO.DrawList.AddConnected");
                view3DExplorerTool.Tools.AddTool("AddConnected");

                string addWithinVolumeKey = ResourceManager.Instance.GetString("ID_COMMAND_ADD_WITHIN_VOLUME", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("AddWithinVolume", addWithinVolumeKey, null, "MELNOVO.DrawList.AddWithinVolume");
                view3DExplorerTool.Tools.AddTool("AddWithinVolume");


                string removeKey = ResourceManager.Instance.GetString("ID_COMMAND_REMOVE_ELEMENT", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("Remove", removeKey, null, "MELNOVO.DrawList.Remove");
                ITool menuItem = view3DExplorerTool.Tools.AddTool("Remove");
                menuItem.IsFirstInGroup = true;

                string removeOnlyKey = ResourceManager.Instance.GetString("ID_COMMAND_REMOVEONLY_ELEMENT", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("RemoveOnly", removeOnlyKey, null, "MELNOVO.DrawList.RemoveOnly");
                view3DExplorerTool.Tools.AddTool("RemoveOnly");

                string highlightKey = ResourceManager.Instance.GetString("ID_COMMAND_HIGHLIGHT", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("Highlight", highlightKey, null, "MELNOVO.DrawList.Highlight");
                menuItem = view3DExplorerTool.Tools.AddTool("Highlight");
                menuItem.IsFirstInGroup = true;

                string unhighlightKey = ResourceManager.Instance.GetString("ID_COMMAND_UNHIGHLIGHT", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("Unhighlight", unhighlightKey, null, "MELNOVO.DrawList.Unhighlight");
                view3DExplorerTool.Tools.AddTool("Unhighlight");

                designContextMenuTool.Tools.AddTool("View3D");

                string attrKey = ResourceManager.Instance.GetString("ID_COMMAND_SHOW_ATTRIBUTES", "Shared");
                // Here Attributes toggles a docked window through DockedWindowStateCommand; the
                // else branch binds a command key instead.
                mCommandBarManager.RootTools.AddStateButtonTool("Attributes", attrKey, null, new DockedWindowStateCommand("Melnovo.AttributesUtility"));
                menuItem = designContextMenuTool.Tools.AddTool("Attributes");
                menuItem.IsFirstInGroup = true;

                // Rename and Delete appear only while the WORLD database is writable.
                if (!ReadOnly(DbType.WORLD))
                {
                    string renameKey = ResourceManager.Instance.GetString("ID_COMMAND_RENAME", "Shared");
                    mCommandBarManager.RootTools.AddButtonTool("Rename", renameKey, null, "MELNOVO.Rename");
                    designContextMenuTool.Tools.AddTool("Rename");

                    string deleteKey = ResourceManager.Instance.GetString("ID_COMMAND_DELETE", "Shared");
                    mCommandBarManager.RootTools.AddButtonTool("Delete", deleteKey, null, "MELNOVO.Delete");
                    designContextMenuTool.Tools.AddTool("Delete");
                }

                string addToMyDataKey = ResourceManager.Instance.GetString("ID_COMMAND_ADD_TO_MY_DATA", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("AddToMyData", addToMyDataKey, null, "MELNOVO.MyData.Add");
                menuItem = designContextMenuTool.Tools.AddTool("AddToMyData");
                menuItem.IsFirstInGroup = true;
            }
            else
            {
                // Reached by SCHEMATICMODELMANAGER when this runs from Start.
                string attrKey = ResourceManager.Instance.GetString("ID_COMMAND_SHOW_ATTRIBUTES", "Shared");
                mCommandBarManager.RootTools.AddStateButtonTool("Attributes", attrKey, null, "MELNOVO.Attributes.Show");
                designContextMenuTool.Tools.AddTool("Attributes");

                if (!ReadOnly(DbType.WORLD))
                {
                    string renameKey = ResourceManager.Instance.GetString("ID_COMMAND_RENAME", "Shared");
                    mCommandBarManager.RootTools.AddButtonTool("Rename", renameKey, null, "MELNOVO.Rename");
                    designContextMenuTool.Tools.AddTool("Rename");

                    string deleteKey = ResourceManager.Instance.GetString("ID_COMMAND_DELETE", "Shared");
                    mCommandBarManager.RootTools.AddButtonTool("Delete", deleteKey, null, "MELNOVO.Delete");
                    designContextMenuTool.Tools.AddTool("Delete");
                }

                if (mServiceManager.ApplicationName.ToUpperInvariant() != "ISODRAFT")
                {
                    string addToMyDataKey = ResourceManager.Instance.GetString("ID_COMMAND_ADD_TO_MY_DATA", "Shared");
                    mCommandBarManager.RootTools.AddButtonTool("AddToMyData", addToMyDataKey, null, "MELNOVO.MyData.Add");
                    ITool menuItem = designContextMenuTool.Tools.AddTool("AddToMyData");
                    menuItem.IsFirstInGroup = true;
                }

            }


            string explorerKey = ResourceManager.Instance.GetString("ID_COMMAND_EXPLORER", "Shared");
            // The Explorer submenu holds a list tool bound to "MELNOVO.NewExplorer", shown without
            // checkmarks.
            MenuTool designNewExplorerMenu = mCommandBarManager.RootTools.AddMenuTool("Design_NewExplorer", explorerKey, null);
            designNewExplorerMenu.IsContextMenu = true;
            ListTool designNewExplorerList = mCommandBarManager.RootTools.AddListTool("Design_NewExplorerList", "MELNOVO.NewExplorer");
            designNewExplorerList.DisplayCheckmark = false;
            designNewExplorerMenu.Tools.AddTool("Design_NewExplorerList");
            ITool designNewExplorerMenuTool = designContextMenuTool.Tools.AddTool("Design_NewExplorer");
            designNewExplorerMenuTool.IsFirstInGroup = true;


            // The navigate-to commands are shared singletons also used by
            // InitDynamicSchematicExplorerContextMenuItems, so each is registered only if its key
            // is absent.
            if (!mCommandManager.Commands.ContainsKey(NavigateToAssociatedElementMenuCommand.Instance.Key))
                mCommandManager.Commands.Add(NavigateToAssociatedElementMenuCommand.Instance);
            if (!mCommandManager.Commands.ContainsKey(NavigateToAssociatedElementListCommand.Instance.Key))
                mCommandManager.Commands.Add(NavigateToAssociatedElementListCommand.Instance);
            string navigateToMenuKey = "MELNOVO.DesignExplorer.NavigateToAssociatedElementMenu";
            string navigateToListKey = "MELNOVO.DesignExplorer.NavigateToAssociatedElementList";
            string navigateToKey = ResourceManager.Instance.GetString("ID_COMMAND_CoreContextMenu_NavigateTo", "Shared");
            // The submenu and its list tool are bound to the two navigate-to singletons rather
            // than to command keys.
            MenuTool navigateToMenu = mCommandBarManager.RootTools.AddMenuTool(navigateToMenuKey, navigateToKey, null, NavigateToAssociatedElementMenuCommand.Instance);
            navigateToMenu.IsContextMenu = true;
            ITool navigateToMenuTool = designContextMenuTool.Tools.AddTool(navigateToMenuKey);
            navigateToMenuTool.IsFirstInGroup = true;

            ListTool navigateToList = mCommandBarManager.RootTools.AddListTool(navigateToListKey, NavigateToAssociatedElementListCommand.Instance);
            navigateToList.DisplayCheckmark = false;
            navigateToMenu.Tools.AddTool(navigateToListKey);

            // With EditMode set to Edit only: Cut is skipped because the Drag bit is clear, Copy
            // is added and starts the group since no Cut precedes it, and Paste is added because
            // Edit is set.
            if (!ReadOnly(DbType.WORLD))
            {
                if (designConfig.EditMode != 0)
                {
                    if ((designConfig.EditMode & (byte)ExplorerEditMode.Drag) != 0)
                    {
                        string cutKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_CUT", "Shared");
                        mCommandBarManager.RootTools.AddButtonTool("ExplorerCut", cutKey, null, "MELNOVO.Explorer.Cut");
                        ITool menuTool = designContextMenuTool.Tools.AddTool("ExplorerCut");
                        menuTool.IsFirstInGroup = true;
                    }
                    if ((designConfig.EditMode & (byte)ExplorerEditMode.Edit) != 0)
                    {
                        string copyKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_COPY", "Shared");
                        mCommandBarManager.RootTools.AddButtonTool("ExplorerCopy", copyKey, null, "MELNOVO.Explorer.Copy");
                        ITool menuTool = designContextMenuTool.Tools.AddTool("ExplorerCopy");
                        if ((designConfig.EditMode & (byte)ExplorerEditMode.Drag) == 0)
                        {
                            menuTool.IsFirstInGroup = true;
                        }
                    }
                    if (((designConfig.EditMode & (byte)ExplorerEditMode.Edit) != 0 || (designConfig.EditMode & (byte)ExplorerEditMode.Drag) != 0))
                    {
                        string pasteKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_PASTE", "Shared");
                        mCommandBarManager.RootTools.AddButtonTool("ExplorerPaste", pasteKey, null, "MELNOVO.Explorer.Paste");
                        designContextMenuTool.Tools.AddTool("ExplorerPaste");
                    }
                }
            }

            // The default menu is set now; mCommandBarManager_UILoaded may replace it with a
            // customised one.
            designConfig.ContextMenu = designContextMenuTool;

            // Second menu, assigned to RightContextMenu: with Edit only it holds Copy Here and
            // Cancel, since Move Here needs the Drag bit.
            MenuTool designRightClickContextMenuTool = mCommandBarManager.RootTools.AddMenuTool("RightExplorerMenu", "", null, "");

            if ((designConfig.EditMode & (byte)ExplorerEditMode.Edit) != 0)
            {
                string copyHereKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_COPY_HERE", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("ExplorerCopyHere", copyHereKey, null, "MELNOVO.Explorer.CopyHere");
                designRightClickContextMenuTool.Tools.AddTool("ExplorerCopyHere");
            }

            if ((designConfig.EditMode & (byte)ExplorerEditMode.Drag) != 0)
            {
                string moveHereKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_MOVE_HERE", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("ExplorerMoveHere", moveHereKey, null, "MELNOVO.Explorer.MoveHere");
                designRightClickContextMenuTool.Tools.AddTool("ExplorerMoveHere");
            }

            string cancelKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_CANCEL", "Shared");
            mCommandBarManager.RootTools.AddButtonTool("ExplorerCancel", cancelKey, null, "MELNOVO.Explorer.Cancel");
            ITool cancelTool = designRightClickContextMenuTool.Tools.AddTool("ExplorerCancel");
            cancelTool.IsFirstInGroup = true;
            designConfig.RightContextMenu = designRightClickContextMenuTool;

            // add the new explorer config
            mConfigs.Add("Design", designConfig);
        }

        /// <summary>
        /// Creates the draft explorer
        /// </summary>
        private static void CreateDraftConfig()
        {
            // Builds the "Draft" config: Edit mode, two localised filters, and hides for invisible
            // and VMSUBV elements. MARINEDRAFTING gets a reduced menu with no Rename, Delete, Cut,
            // Copy, Paste or right-click menu; MARINEDRAFTING, HULLDESIGN and OUTFITTINGDRAFT also
            // get Add To LinkDoc.
            IExplorerTreeConfig draftConfig = new ExplorerTreeConfig();
            draftConfig.FollowCE = true;
            draftConfig.ShowLeaves = true;
            draftConfig.CreateFolders = false;
            draftConfig.EditMode = (byte)ExplorerEditMode.Edit;

            // Take a copy of the filters to be shown on the Explorer
            Hashtable filters = new Hashtable();
            filters.Add(ResourceManager.Instance.GetString("ID_FILTER_GENERAL_USER", "Shared"), null);
            filters.Add(ResourceManager.Instance.GetString("ID_FILTER_ADMINISTRATOR", "Shared"), null);
            draftConfig.Filters = filters;

            // Add Extra Filters
            ArrayList extraFilters = new ArrayList();
            extraFilters.Add(new InvisibleFilter());
            extraFilters.Add(new TypeFilter(DbElementTypeInstance.VMSUBV));
            draftConfig.ExtraHides = extraFilters;


            ////////////////////////////////////////////////////////////////

            // Draft explorer context menu
            MenuTool draftContextMenuTool = mCommandBarManager.RootTools.AddMenuTool("Draft_ExplorerMenu", "", null, "");
            draftContextMenuTool.IsContextMenu = true;

            string openSheetKey = ResourceManager.Instance.GetString("ID_COMMAND_OPEN_SHEET", "Shared");
            mCommandBarManager.RootTools.AddButtonTool("OpenSheet", openSheetKey, null, "MELNOVO.Draft.OpenSheet");
            draftContextMenuTool.Tools.AddTool("OpenSheet");

            string appName = mServiceManager.ApplicationName.ToUpperInvariant();

            if (appName == "MARINEDRAFTING" ||
                appName == "HULLDESIGN" ||
	            appName == "OUTFITTINGDRAFT"
	            )
            {
                string addToLinkDocKey = ResourceManager.Instance.GetString("ID_COMMAND_ADD_TO_LINKDOC", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("AddToLinkdoc", addToLinkDocKey, null, "MELNOVO.Draft.AddToLinkDoc");
                draftContextMenuTool.Tools.AddTool("AddToLinkdoc");
            }

            string attrKey = ResourceManager.Instance.GetString("ID_COMMAND_SHOW_ATTRIBUTES", "Shared");
            mCommandBarManager.RootTools.AddStateButtonTool("Draft_Attributes", attrKey, null, "MELNOVO.Attributes.Show");
            ITool menuItem = draftContextMenuTool.Tools.AddTool("Draft_Attributes");
            menuItem.IsFirstInGroup = true;

            // Rename and Delete need a writable DRAFT database and an application other than
            // MARINEDRAFTING.
            if (!ReadOnly(DbType.DRAFT))
            {
                if (mServiceManager.ApplicationName.ToUpperInvariant() != "MARINEDRAFTING")
                {
                    string renameKey = ResourceManager.Instance.GetString("ID_COMMAND_RENAME", "Shared");
                    mCommandBarManager.RootTools.AddButtonTool("Draft_Rename", renameKey, null, "MELNOVO.Draft.Rename");
                    draftContextMenuTool.Tools.AddTool("Draft_Rename");

                    string deleteKey = ResourceManager.Instance.GetString("ID_COMMAND_DELETE", "Shared");
                    mCommandBarManager.RootTools.AddButtonTool("Draft_Delete", deleteKey, null, "MELNOVO.Delete");
                    draftContextMenuTool.Tools.AddTool("Draft_Delete");
                }
            }

            // Add To My Data is offered in every application that builds this config.
            string addToMyDataKey = ResourceManager.Instance.GetString("ID_COMMAND_ADD_TO_MY_DATA", "Shared");
            mCommandBarManager.RootTools.AddButtonTool("Draft_AddToMyData", addToMyDataKey, null, "MELNOVO.MyData.Add");
            menuItem = draftContextMenuTool.Tools.AddTool("Draft_AddToMyData");
            menuItem.IsFirstInGroup = true;

            string explorerKey = ResourceManager.Instance.GetString("ID_COMMAND_EXPLORER", "Shared");
            MenuTool draftNewExplorerMenu = mCommandBarManager.RootTools.AddMenuTool("Draft_NewExplorer", explorerKey, null);
            draftNewExplorerMenu.IsContextMenu = true;
            ListTool draftNewExplorerList = mCommandBarManager.RootTools.AddListTool("Draft_NewExplorerList", "MELNOVO.NewExplorer");
            draftNewExplorerList.DisplayCheckmark = false;
            draftNewExplorerMenu.Tools.AddTool("Draft_NewExplorerList");
            ITool draftNewExplorerMenuTool = draftContextMenuTool.Tools.AddTool("Draft_NewExplorer");
            draftNewExplorerMenuTool.IsFirstInGroup = true;

            // The edit items follow the same gating as Rename and Delete; with Edit only, Copy
            // starts the group and Paste follows.
            if (!ReadOnly(DbType.DRAFT))
            {
                if (mServiceManager.ApplicationName.ToUpperInvariant() != "MARINEDRAFTING")
                {
                    if (draftConfig.EditMode != 0)
                    {
                        if ((draftConfig.EditMode & (byte)ExplorerEditMode.Drag) != 0)
                        {
                            string cutKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_CUT", "Shared");
                            mCommandBarManager.RootTools.AddButtonTool("Draft_ExplorerCut", cutKey, null, "MELNOVO.Explorer.Cut");
                            ITool menuTool = draftContextMenuTool.Tools.AddTool("Draft_ExplorerCut");
                            menuTool.IsFirstInGroup = true;
                        }
                        if ((draftConfig.EditMode & (byte)ExplorerEditMode.Edit) != 0)
                        {
                            string copyKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_COPY", "Shared");
                            mCommandBarManager.RootTools.AddButtonTool("Draft_ExplorerCopy", copyKey, null, "MELNOVO.Explorer.Copy");
                            ITool menuTool = draftContextMenuTool.Tools.AddTool("Draft_ExplorerCopy");
                            if ((draftConfig.EditMode & (byte)ExplorerEditMode.Drag) == 0)
                            {
                                menuTool.IsFirstInGroup = true;
                            }
                        }
                        if (((draftConfig.EditMode & (byte)ExplorerEditMode.Edit) != 0 || (draftConfig.EditMode & (byte)ExplorerEditMode.Drag) != 0))
                        {
                            string pasteKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_PASTE", "Shared");
                            mCommandBarManager.RootTools.AddButtonTool("Draft_ExplorerPaste", pasteKey, null, "MELNOVO.Explorer.Paste");
                            draftContextMenuTool.Tools.AddTool("Draft_ExplorerPaste");
                        }
                    }
                }
            }

            // A tool named "Melnovo.ContextMenu.DraftExplorer" already in RootTools replaces the
            // default menu, but only if it is a MenuTool; anything else falls back to the menu
            // built above.
            if (mCommandBarManager.RootTools.Contains("Melnovo.ContextMenu.DraftExplorer"))
            {
                object contextMenu = mCommandBarManager.RootTools["Melnovo.ContextMenu.DraftExplorer"];
                if (contextMenu is MenuTool)
                {
                    draftConfig.ContextMenu = (MenuTool)contextMenu;
                }
                else
                {
                    draftConfig.ContextMenu = draftContextMenuTool;
                }
            }
            else
            {
                draftConfig.ContextMenu = draftContextMenuTool;
            }

            // When this block is skipped, MARINEDRAFTING leaves RightContextMenu unset on the
            // draft config.
            if (mServiceManager.ApplicationName.ToUpperInvariant() != "MARINEDRAFTING")
            {
                MenuTool draftRightClickContextMenuTool = mCommandBarManager.RootTools.AddMenuTool("Draft_RightExplorerMenu", "", null, "");

                if ((draftConfig.EditMode & (byte)ExplorerEditMode.Edit) != 0)
                {
                    string copyHereKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_COPY_HERE", "Shared");
                    mCommandBarManager.RootTools.AddButtonTool("Draft_ExplorerCopyHere", copyHereKey, null, "MELNOVO.Explorer.CopyHere");
                    draftRightClickContextMenuTool.Tools.AddTool("Draft_ExplorerCopyHere");
                }
                if ((draftConfig.EditMode & (byte)ExplorerEditMode.Drag) != 0)
                {
                    string moveHereKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_MOVE_HERE", "Shared");
                    mCommandBarManager.RootTools.AddButtonTool("Draft_ExplorerMoveHere", moveHereKey, null, "MELNOVO.Explorer.MoveHere");
                    draftRightClickContextMenuTool.Tools.AddTool("Draft_ExplorerMoveHere");
                }
                string cancelKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_CANCEL", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("Draft_ExplorerCancel", cancelKey, null, "MELNOVO.Explorer.Cancel");
                ITool cancelTool = draftRightClickContextMenuTool.Tools.AddTool("Draft_ExplorerCancel");
                cancelTool.IsFirstInGroup = true;
                draftConfig.RightContextMenu = draftRightClickContextMenuTool;
            }
            // add the new explorer config
            mConfigs.Add("Draft", draftConfig);
        }

        /// <summary>
        /// Creates the Spooler explorer
        /// </summary>
        private static void CreateSpoolerConfig()
        {
            // Builds the "Spooler" config with Edit mode, an empty filter table and only the
            // invisible hide. Its menu mirrors the design one under "Spooler_" keys, and no
            // right-click menu is built.
            IExplorerTreeConfig spoolerConfig = new ExplorerTreeConfig();
            spoolerConfig.FollowCE = true;
            spoolerConfig.ShowLeaves = true;
            spoolerConfig.CreateFolders = false;
            spoolerConfig.EditMode = (byte)ExplorerEditMode.Edit;

            // Take a copy of the filters
            Hashtable filters = new Hashtable();
            spoolerConfig.Filters = filters;

            // Add Extra Filters
            ArrayList extraFilters = new ArrayList();
            extraFilters.Add(new InvisibleFilter());
            spoolerConfig.ExtraHides = extraFilters;
            ////////////////////////////////////////////////////////////////

            // Spooler explorer context menu

            MenuTool spoolerContextMenuTool = mCommandBarManager.RootTools.AddMenuTool("Spooler_ExplorerMenu", "", null, "");
            spoolerContextMenuTool.IsContextMenu = true;

            string key3D = ResourceManager.Instance.GetString("ID_COMMAND_3D_VIEW", "Shared");
            MenuTool view3DExplorerTool = mCommandBarManager.RootTools.AddMenuTool("Spooler_View3D", key3D, null);
            view3DExplorerTool.IsContextMenu = true;

            string addKey = ResourceManager.Instance.GetString("ID_COMMAND_ADD_ELEMENT", "Shared");
            mCommandBarManager.RootTools.AddButtonTool("Spooler_Add", addKey, null, "MELNOVO.DrawList.Add");
            view3DExplorerTool.Tools.AddTool("Spooler_Add");

            string addOnlyKey = ResourceManager.Instance.GetString("ID_COMMAND_ADDONLY_ELEMENT", "Shared");
            mCommandBarManager.RootTools.AddButtonTool("Spooler_AddOnly", addOnlyKey, null, "MELNOVO.DrawList.AddOnly");
            view3DExplorerTool.Tools.AddTool("Spooler_AddOnly");

            string addConnectedKey = ResourceManager.Instance.GetString("ID_COMMAND_ADD_CONNECTED", "Shared");
            mCommandBarManager.RootTools.AddButtonTool("Spooler_AddConnected", addConnectedKey, null, "MELNOVO.DrawList.AddConnected");
            view3DExplorerTool.Tools.AddTool("Spooler_AddConnected");

            string addWithinVolumeKey = ResourceManager.Instance.GetString("ID_COMMAND_ADD_WITHIN_VOLUME", "Shared");
            mCommandBarManager.RootTools.AddButtonTool("Spooler_AddWithinVolume", addWithinVolumeKey, null, "MELNOVO.DrawList.AddWithinVolume");
            view3DExplorerTool.Tools.AddTool("Spooler_AddWithinVolume");

            string removeKey = ResourceManager.Instance.GetString("ID_COMMAND_REMOVE_ELEMENT", "Shared");
            mCommandBarManager.RootTools.AddButtonTool("Spooler_Remove", removeKey, null, "MELNOVO.DrawList.Remove");
            ITool menuItem = view3DExplorerTool.Tools.AddTool("Spooler_Remove");
            menuItem.IsFirstInGroup = true;

            string removeOnlyKey = ResourceManager.Instance.GetString("ID_COMMAND_REMOVEONLY_ELEMENT", "Shared");
            mCommandBarManager.RootTools.AddButtonTool("Spooler_RemoveOnly", removeOnlyKey, null, "MELNOVO.DrawList.RemoveOnly");
            view3DExplorerTool.Tools.AddTool("Spooler_RemoveOnly");

            string highlightKey = ResourceManager.Instance.GetString("ID_COMMAND_HIGHLIGHT", "Shared");
            mCommandBarManager.RootTools.AddButtonTool("Spooler_Highlight", highlightKey, null, "MELNOVO.DrawList.Highlight");
            menuItem = view3DExplorerTool.Tools.AddTool("Spooler_Highlight");
            menuItem.IsFirstInGroup = true;

            string unhighlightKey = ResourceManager.Instance.GetString("ID_COMMAND_UNHIGHLIGHT", "Shared");
            mCommandBarManager.RootTools.AddButtonTool("Spooler_Unhighlight", unhighlightKey, null, "MELNOVO.DrawList.Unhighlight");
            view3DExplorerTool.Tools.AddTool("Spooler_Unhighlight");

            spoolerContextMenuTool.Tools.AddTool("Spooler_View3D");

            string attrKey = ResourceManager.Instance.GetString("ID_COMMAND_SHOW_ATTRIBUTES", "Shared");
            mCommandBarManager.RootTools.AddStateButtonTool("Spooler_Attributes", attrKey, null, "MELNOVO.Attributes.Show");
            menuItem = spoolerContextMenuTool.Tools.AddTool("Spooler_Attributes");
            menuItem.IsFirstInGroup = true;
            // Rename here binds "MELNOVO.Spooler.Rename" rather than the generic rename command.
            if (!ReadOnly(DbType.SPOOLER))
            {
                string renameKey = ResourceManager.Instance.GetString("ID_COMMAND_RENAME", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("Spooler_Rename", renameKey, null, "MELNOVO.Spooler.Rename");
                spoolerContextMenuTool.Tools.AddTool("Spooler_Rename");

                string deleteKey = ResourceManager.Instance.GetString("ID_COMMAND_DELETE", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("Spooler_Delete", deleteKey, null, "MELNOVO.Delete");
                spoolerContextMenuTool.Tools.AddTool("Spooler_Delete");
            }
            // ISODRAFT gets no Add To My Data item.
            if (mServiceManager.ApplicationName.ToUpperInvariant() != "ISODRAFT")
            {
                string addToMyDataKey = ResourceManager.Instance.GetString("ID_COMMAND_ADD_TO_MY_DATA", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("Spooler_AddToMyData", addToMyDataKey, null, "MELNOVO.MyData.Add");
                menuItem = spoolerContextMenuTool.Tools.AddTool("Spooler_AddToMyData");
                menuItem.IsFirstInGroup = true;
            }

            string explorerKey = ResourceManager.Instance.GetString("ID_COMMAND_EXPLORER", "Shared");
            MenuTool spoolerNewExplorerMenu = mCommandBarManager.RootTools.AddMenuTool("Spooler_NewExplorer", explorerKey, null);
            spoolerNewExplorerMenu.IsContextMenu = true;
            ListTool spoolerNewExplorerList = mCommandBarManager.RootTools.AddListTool("Spooler_NewExplorerList", "MELNOVO.NewExplorer");
            spoolerNewExplorerList.DisplayCheckmark = false;
            spoolerNewExplorerMenu.Tools.AddTool("Spooler_NewExplorerList");
            ITool spoolerNewExplorerMenuTool = spoolerContextMenuTool.Tools.AddTool("Spooler_NewExplorer");
            spoolerNewExplorerMenuTool.IsFirstInGroup = true;

            // With Edit only, this adds Copy as a new group and Paste, but no Cut.
            if (!ReadOnly(DbType.SPOOLER))
            {
                if (spoolerConfig.EditMode != 0)
                {
                    if ((spoolerConfig.EditMode & (byte)ExplorerEditMode.Drag) != 0)
                    {
                        string cutKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_CUT", "Shared");
                        mCommandBarManager.RootTools.AddButtonTool("Spooler_ExplorerCut", cutKey, null, "MELNOVO.Explorer.Cut");
                        ITool menuTool = spoolerContextMenuTool.Tools.AddTool("Spooler_ExplorerCut");
                        menuTool.IsFirstInGroup = true;
                    }
                    if ((spoolerConfig.EditMode & (byte)ExplorerEditMode.Edit) != 0)
                    {
                        string copyKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_COPY", "Shared");
                        mCommandBarManager.RootTools.AddButtonTool("Spooler_ExplorerCopy", copyKey, null, "MELNOVO.Explorer.Copy");
                        ITool menuTool = spoolerContextMenuTool.Tools.AddTool("Spooler_ExplorerCopy");
                        if ((spoolerConfig.EditMode & (byte)ExplorerEditMode.Drag) == 0)
                        {
                            menuTool.IsFirstInGroup = true;
                        }
                    }
                    if (((spoolerConfig.EditMode & (byte)ExplorerEditMode.Edit) != 0 || (spoolerConfig.EditMode & (byte)ExplorerEditMode.Drag) != 0))
                    {
                        string pasteKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_PASTE", "Shared");
                        mCommandBarManager.RootTools.AddButtonTool("Spooler_ExplorerPaste", pasteKey, null, "MELNOVO.Explorer.Paste");
                        spoolerContextMenuTool.Tools.AddTool("Spooler_ExplorerPaste");
                    }
                }
            }

            // A MenuTool registered as "Melnovo.ContextMenu.SpoolerExplorer" takes precedence over
            // the default menu; any other tool type falls back.
            if (mCommandBarManager.RootTools.Contains("Melnovo.ContextMenu.SpoolerExplorer"))
            {
                object contextMenu = mCommandBarManager.RootTools["Melnovo.ContextMenu.SpoolerExplorer"];
                if (contextMenu is MenuTool)
                {
                    spoolerConfig.ContextMenu = (MenuTool)contextMenu;
                }
                else
                {
                    spoolerConfig.ContextMenu = spoolerContextMenuTool;
                }
            }
            else
            {
                spoolerConfig.ContextMenu = spoolerContextMenuTool;
            }

            // add the new explorer config
            mConfigs.Add("Spooler", spoolerConfig);


        }

        /// <summary>
        /// Creates the catalogue explorer
        /// </summary>
        private static void CreateCatalogueConfig()
        {
            // Builds one config and registers it under four names. EditMode None means no cut,
            // copy or paste items and no right-click menu, and every item except the Explorer
            // submenu appears only for PARAGON.
            IExplorerTreeConfig catalogueConfig = new ExplorerTreeConfig();

            catalogueConfig.ShowDbNodes = true;



            ////////////////////////////////////////////////////////////////

            // Catalogue explorer context menu
            MenuTool catalogueContextMenuTool = mCommandBarManager.RootTools.AddMenuTool("Cat_ExplorerMenu", "", null, "");
            catalogueContextMenuTool.IsContextMenu = true;

            string appName = mServiceManager.ApplicationName.ToUpperInvariant();
            if (appName == "PARAGON")
            {
                string attrKey = ResourceManager.Instance.GetString("ID_COMMAND_SHOW_ATTRIBUTES", "Shared");
                mCommandBarManager.RootTools.AddStateButtonTool("Cat_Attributes", attrKey, null, "MELNOVO.Attributes.Show");
                ITool menuItem = catalogueContextMenuTool.Tools.AddTool("Cat_Attributes");
                menuItem.IsFirstInGroup = true;

                // Counts as read-only only when all four databases are read-only; e.g. a read-only
                // CATALOGUE with a writable PROPERTY database still gets Rename and Delete.
                bool readOnly = ReadOnly(DbType.CATALOGUE) &&
                ReadOnly(DbType.WORLD) &&
                ReadOnly(DbType.DRAFT) &&
                ReadOnly(DbType.PROPERTY);

                if (!readOnly)
                {
                    string renameKey = ResourceManager.Instance.GetString("ID_COMMAND_RENAME", "Shared");
                    mCommandBarManager.RootTools.AddButtonTool("Cat_Rename", renameKey, null, "MELNOVO.Rename");
                    catalogueContextMenuTool.Tools.AddTool("Cat_Rename");

                    string deleteKey = ResourceManager.Instance.GetString("ID_COMMAND_DELETE", "Shared");
                    mCommandBarManager.RootTools.AddButtonTool("Cat_Delete", deleteKey, null, "MELNOVO.Delete");
                    catalogueContextMenuTool.Tools.AddTool("Cat_Delete");
                }
            }

            string explorerKey = ResourceManager.Instance.GetString("ID_COMMAND_EXPLORER", "Shared");
            MenuTool catalogueNewExplorerMenu = mCommandBarManager.RootTools.AddMenuTool("Cat_NewExplorer", explorerKey, null);
            catalogueNewExplorerMenu.IsContextMenu = true;
            ListTool catalogueNewExplorerList = mCommandBarManager.RootTools.AddListTool("Cat_NewExplorerList", "MELNOVO.NewExplorer");
            catalogueNewExplorerList.DisplayCheckmark = false;
            catalogueNewExplorerMenu.Tools.AddTool("Cat_NewExplorerList");
            ITool catalogueNewExplorerMenuTool = catalogueContextMenuTool.Tools.AddTool("Cat_NewExplorer");
            catalogueNewExplorerMenuTool.IsFirstInGroup = true;


            // A specific Catalogue Explorer (window) may already have been 
            // assigned a context menu.  If it has then use that instead of the default one

            if (mCommandBarManager.RootTools.Contains("Melnovo.ContextMenu.CatalogueExplorer"))
            {
                object contextMenu = mCommandBarManager.RootTools["Melnovo.ContextMenu.CatalogueExplorer"];
                if (contextMenu is MenuTool)
                {
                    catalogueConfig.ContextMenu = (MenuTool)contextMenu;
                }
                else
                {
                    catalogueConfig.ContextMenu = catalogueContextMenuTool;
                }
            }
            else
            {
                catalogueConfig.ContextMenu = catalogueContextMenuTool;
            }

            // Nothing above reads these options, so setting them after the menu is chosen has no
            // effect on it.
            catalogueConfig.FollowCE = true;
            catalogueConfig.ShowLeaves = true;
            catalogueConfig.CreateFolders = true;
            catalogueConfig.EditMode = (byte)ExplorerEditMode.None;


            // add the new explorer config
            mConfigs.Add("Catalogue", catalogueConfig);
            // Hashtable.Add throws on a name already present; from Start only PARAGON calls this,
            // and PARAGON creates no Design or Draft config. StartExplorer then finds this config
            // for any element whose DbType text matches one of the four names.
            mConfigs.Add("Property", catalogueConfig);
            mConfigs.Add("Design", catalogueConfig);
            mConfigs.Add("Draft", catalogueConfig);
        }

        /// <summary>
        /// Creates the schematic explorer
        /// </summary>
        private static void CreateSchematicConfig()
        {
            IExplorerTreeConfig schematicConfig = new ExplorerTreeConfig();

            // Applications outside this list get a bare config with only the invisible hide, still
            // registered so StartSchematicExplorer finds a config.
            if (mServiceManager.ApplicationName.ToUpperInvariant() != "DIAGRAMS" && 
                mServiceManager.ApplicationName.ToUpperInvariant() != "SCHEMATICMODELMANAGER" &&
	            mServiceManager.ApplicationName.ToUpperInvariant() != "TAGS" &&
	            mServiceManager.ApplicationName.ToUpperInvariant() != "DESIGN" &&
	            mServiceManager.ApplicationName.ToUpperInvariant() != "OUTFITTING"
	            )
            {
                // Add Extra Filters
                ArrayList extraFilters = new ArrayList();
                extraFilters.Add(new InvisibleFilter());
                schematicConfig.ExtraHides = extraFilters;
                mConfigs.Add("Schematic", schematicConfig);
                return;
            }

            schematicConfig.FollowCE = true;
            // No leaves and no database nodes; folders are created using the DcfGen1BNoun field.
            schematicConfig.ShowLeaves = false;
            schematicConfig.CreateFolders = true;
            schematicConfig.ShowDbNodes = false;
            schematicConfig.NounFieldForFolders = DbNounField.DcfGen1BNoun;
            // The double-click command is looked up now, so it must already be registered in the
            // command manager when this runs.
            schematicConfig.DoubleClickCommand = mCommandManager.Commands["MELNOVO.Diagrams.DbMenuOpen"];
            schematicConfig.EditMode = (byte)ExplorerEditMode.None;

            // Take a copy of the filters
            Hashtable schematicFilters = new Hashtable();
            schematicFilters.Add(ResourceManager.Instance.GetString("ID_FILTER_SCHEMATIC_PIPING", "Shared"), null);
            schematicFilters.Add(ResourceManager.Instance.GetString("ID_FILTER_SCHEMATIC_HVAC", "Shared"), null);
            schematicFilters.Add(ResourceManager.Instance.GetString("ID_FILTER_SCHEMATIC_ELECTRICAL", "Shared"), null);
            // Three localised schematic filter names, each mapped to null.
            schematicConfig.Filters = schematicFilters;

            // Add Extra Filters
            ArrayList schematicExtraFilters = new ArrayList();
            schematicExtraFilters.Add(new InvisibleFilter());
            schematicConfig.ExtraHides = schematicExtraFilters;

            mConfigs.Add("Schematic", schematicConfig);

        }

        /// <summary>
        /// Creates the system explorer
        /// </summary>
        private static void CreateSystemConfig()
        {
            IExplorerTreeConfig systemConfig = new ExplorerTreeConfig();

            string appName = mServiceManager.ApplicationName.ToUpperInvariant();
            // Applications outside this list get a default config under "System" with no filters,
            // hides or menus.
            if (appName != "DIAGRAMS" && appName != "SCHEMATICMODELMANAGER" && appName != "DESIGN" && appName != "OUTFITTING")
            {
                mConfigs.Add("System", systemConfig);
                return;
            }

            systemConfig.FollowCE = true;
            systemConfig.ShowLeaves = false;
            systemConfig.CreateFolders = true;
            systemConfig.ShowDbNodes = false;
            systemConfig.NounFieldForFolders = DbNounField.DcfGen1BNoun;
            // Both Drag and Edit are set, so the menus below get Cut starting the group, Copy not
            // starting one since Cut precedes it, Paste, and on the right-click menu both Copy
            // Here and Move Here.
            systemConfig.EditMode = (byte)ExplorerEditMode.Drag | (byte)ExplorerEditMode.Edit;

            // Take a copy of the filters
            Hashtable systemFilters = new Hashtable();
            systemFilters.Add(ResourceManager.Instance.GetString("ID_FILTER_SCHEMATIC_PIPING", "Shared"), null);
            systemFilters.Add(ResourceManager.Instance.GetString("ID_FILTER_SCHEMATIC_HVAC", "Shared"), null);
            systemFilters.Add(ResourceManager.Instance.GetString("ID_FILTER_SCHEMATIC_ELECTRICAL", "Shared"), null);
            systemConfig.Filters = systemFilters;


            // One TypeFilter grows to cover many world types and is added as a single extra hide,
            // so the system explorer omits all of them.
            TypeFilter systemtypefilter = new TypeFilter(DbElementTypeInstance.SYSCDA);

            systemtypefilter.Add(DbElementTypeInstance.SYSMDA);
            systemtypefilter.Add(DbElementTypeInstance.SITE);
            systemtypefilter.Add(DbElementTypeInstance.GPWLD);
            systemtypefilter.Add(DbElementTypeInstance.TPWLD);
            systemtypefilter.Add(DbElementTypeInstance.BUWLD);
            systemtypefilter.Add(DbElementTypeInstance.RLWLD);
            systemtypefilter.Add(DbElementTypeInstance.DOWLD);
            systemtypefilter.Add(DbElementTypeInstance.AREAWLD);
            systemtypefilter.Add(DbElementTypeInstance.FMWLD);
            systemtypefilter.Add(DbElementTypeInstance.GRIDWLD);
            systemtypefilter.Add(DbElementTypeInstance.HBLWLD);
            systemtypefilter.Add(DbElementTypeInstance.SSOWLD);
            systemtypefilter.Add(DbElementTypeInstance.RSOWLD);
            systemtypefilter.Add(DbElementTypeInstance.COMWLD);
            systemtypefilter.Add(DbElementTypeInstance.MOGWLD);
            systemtypefilter.Add(DbElementTypeInstance.STDWLD);
            systemtypefilter.Add(DbElementTypeInstance.GBLOCK);
            systemtypefilter.Add(DbElementTypeInstance.BLOCK);
            systemtypefilter.Add(DbElementTypeInstance.ASDFWL);
            systemtypefilter.Add(DbElementTypeInstance.ASSOWL);
            systemtypefilter.Add(DbElementTypeInstance.ASWLD);
            systemtypefilter.Add(DbElementTypeInstance.APPLDWORLD);
            systemtypefilter.Add(DbElementTypeInstance.CYMWRL);
            systemtypefilter.Add(DbElementTypeInstance.LINKWLD);
            systemtypefilter.Add(DbElementTypeInstance.BBLOCK);
            systemtypefilter.Add(DbElementTypeInstance.HCMWLD);


            // Add Extra Filters
            ArrayList systemExtraFilters = new ArrayList();
            systemExtraFilters.Add(systemtypefilter);
            systemExtraFilters.Add(new InvisibleFilter());
            systemConfig.ExtraHides = systemExtraFilters;
            ////////////////////////////////////////////////////////////////

            // System explorer context menu
            /////////////////System Context Menu////////////////////

            if (appName == "DESIGN" || appName == "OUTFITTING" || appName == "SCHEMATICMODELMANAGER")
            {
                MenuTool systemContextMenuTool = mCommandBarManager.RootTools.AddMenuTool("System_ExplorerMenu", "", null, "");
                systemContextMenuTool.IsContextMenu = true;


                string attrKey = ResourceManager.Instance.GetString("ID_COMMAND_SHOW_ATTRIBUTES", "Shared");
                mCommandBarManager.RootTools.AddStateButtonTool("System_Attributes", attrKey, null, "MELNOVO.Attributes.Show");
                ITool menuItem = systemContextMenuTool.Tools.AddTool("System_Attributes");
                menuItem.IsFirstInGroup = true;


                string linkKey = ResourceManager.Instance.GetString("ID_COMMAND_ADD_LINK", "Shared");
                // Add Link binds a command key from the links add-in rather than one registered by
                // this class.
                mCommandBarManager.RootTools.AddButtonTool("System_AddLink", linkKey, null, "Melnovo.Pdms.LinksAddin.Command.AddLink");
                systemContextMenuTool.Tools.AddTool("System_AddLink");
                

                // Rename and Delete need a writable WORLD database, the same test that gates the
                // edit items below.
                if (!ReadOnly(DbType.WORLD))
                {
                    string renameKey = ResourceManager.Instance.GetString("ID_COMMAND_RENAME", "Shared");
                    mCommandBarManager.RootTools.AddButtonTool("System_Rename", renameKey, null, "MELNOVO.Rename");
                    systemContextMenuTool.Tools.AddTool("System_Rename");

                    string deleteKey = ResourceManager.Instance.GetString("ID_COMMAND_DELETE", "Shared");
                    mCommandBarManager.RootTools.AddButtonTool("System_Delete", deleteKey, null, "MELNOVO.Delete");
                    systemContextMenuTool.Tools.AddTool("System_Delete");
                }


                string explorerKey = ResourceManager.Instance.GetString("ID_COMMAND_EXPLORER", "Shared");
                MenuTool systemNewExplorerMenu = mCommandBarManager.RootTools.AddMenuTool("System_NewExplorer", explorerKey, null);
                systemNewExplorerMenu.IsContextMenu = true;
                ListTool systemNewExplorerList = mCommandBarManager.RootTools.AddListTool("System_NewExplorerList", "MELNOVO.NewExplorer");
                systemNewExplorerList.DisplayCheckmark = false;
                systemNewExplorerMenu.Tools.AddTool("System_NewExplorerList");
                menuItem = systemContextMenuTool.Tools.AddTool("System_NewExplorer");
                menuItem.IsFirstInGroup = true;


                if (!ReadOnly(DbType.WORLD))
                {
                    if (systemConfig.EditMode != 0)
                    {
                        if ((systemConfig.EditMode & (byte)ExplorerEditMode.Drag) != 0)
                        {
                            string cutKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_CUT", "Shared");
                            mCommandBarManager.RootTools.AddButtonTool("System_ExplorerCut", cutKey, null, "MELNOVO.Explorer.Cut");
                            menuItem = systemContextMenuTool.Tools.AddTool("System_ExplorerCut");
                            menuItem.IsFirstInGroup = true;
                        }
                        if ((systemConfig.EditMode & (byte)ExplorerEditMode.Edit) != 0)
                        {
                            string copyKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_COPY", "Shared");
                            mCommandBarManager.RootTools.AddButtonTool("System_ExplorerCopy", copyKey, null, "MELNOVO.Explorer.Copy");
                            menuItem = systemContextMenuTool.Tools.AddTool("System_ExplorerCopy");
                            if ((systemConfig.EditMode & (byte)ExplorerEditMode.Drag) == 0)
                            {
                                menuItem.IsFirstInGroup = true;
                            }
                        }
                        if (((systemConfig.EditMode & (byte)ExplorerEditMode.Edit) != 0 || (systemConfig.EditMode & (byte)ExplorerEditMode.Drag) != 0))
                        {
                            string pasteKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_PASTE", "Shared");
                            mCommandBarManager.RootTools.AddButtonTool("System_ExplorerPaste", pasteKey, null, "MELNOVO.Explorer.Paste");
                            systemContextMenuTool.Tools.AddTool("System_ExplorerPaste");
                        }
                    }
                }


                /////////////////////Right Click Context Menu ////////////////////////

                MenuTool systemRightClickContextMenuTool = mCommandBarManager.RootTools.AddMenuTool("System_RightExplorerMenu", "", null, "");

                if ((systemConfig.EditMode & (byte)ExplorerEditMode.Edit) != 0)
                {
                    string copyHereKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_COPY_HERE", "Shared");
                    mCommandBarManager.RootTools.AddButtonTool("System_ExplorerCopyHere", copyHereKey, null, "MELNOVO.Explorer.CopyHere");
                    systemRightClickContextMenuTool.Tools.AddTool("System_ExplorerCopyHere");
                }
                if ((systemConfig.EditMode & (byte)ExplorerEditMode.Drag) != 0)
                {
                    string moveHereKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_MOVE_HERE", "Shared");
                    mCommandBarManager.RootTools.AddButtonTool("System_ExplorerMoveHere", moveHereKey, null, "MELNOVO.Explorer.MoveHere");
                    systemRightClickContextMenuTool.Tools.AddTool("System_ExplorerMoveHere");
                }
                string cancelKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_CANCEL", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("System_ExplorerCancel", cancelKey, null, "MELNOVO.Explorer.Cancel");
                menuItem = systemRightClickContextMenuTool.Tools.AddTool("System_ExplorerCancel");
                menuItem.IsFirstInGroup = true;

                // Both menus are set only inside this block; for DIAGRAMS both stay at the config
                // defaults.
                systemConfig.ContextMenu = systemContextMenuTool;
                systemConfig.RightContextMenu = systemRightClickContextMenuTool;
            }

            // add the new explorer config
            mConfigs.Add("System", systemConfig);
        }

        /// <summary>
        /// Creates the dictionary explorer
        /// </summary>
        private static void CreateDictionaryConfig()
        {
            // Builds the "Dictionary" config. EditMode allows Drag and Edit, yet the left-click
            // menu gets no Cut, Copy or Paste; the right-click menu, built only for a writable
            // DICTIONARY, gets Copy Here, Move Here and Cancel.
            IExplorerTreeConfig dictionaryConfig = new ExplorerTreeConfig();

            ////////////////////////////////////////////////////////////////

            // Dictionary explorer context menu
            MenuTool dictionaryContextMenuTool = mCommandBarManager.RootTools.AddMenuTool("Dict_ExplorerMenu", "", null, "");
            dictionaryContextMenuTool.IsContextMenu = true;


            // Attributes, Rename and Delete are offered only in LEXICON, the last two only for a
            // writable DICTIONARY.
            if (mServiceManager.ApplicationName.ToUpperInvariant() == "LEXICON")
            {
                string attrKey = ResourceManager.Instance.GetString("ID_COMMAND_SHOW_ATTRIBUTES", "Shared");
                mCommandBarManager.RootTools.AddStateButtonTool("Dict_Attributes", attrKey, null, "MELNOVO.Attributes.Show");
                ITool menuTool = dictionaryContextMenuTool.Tools.AddTool("Dict_Attributes");
                menuTool.IsFirstInGroup = true;

                if (!ReadOnly(DbType.DICTIONARY))
                {
                    string renameKey = ResourceManager.Instance.GetString("ID_COMMAND_RENAME", "Shared");
                    mCommandBarManager.RootTools.AddButtonTool("Dict_Rename", renameKey, null, "MELNOVO.Rename");
                    dictionaryContextMenuTool.Tools.AddTool("Dict_Rename");

                    string deleteKey = ResourceManager.Instance.GetString("ID_COMMAND_DELETE", "Shared");
                    mCommandBarManager.RootTools.AddButtonTool("Dict_Delete", deleteKey, null, "MELNOVO.Delete");
                    dictionaryContextMenuTool.Tools.AddTool("Dict_Delete");
                }
            }

            string explorerKey = ResourceManager.Instance.GetString("ID_COMMAND_EXPLORER", "Shared");
            MenuTool dictionaryNewExplorerMenu = mCommandBarManager.RootTools.AddMenuTool("Dict_NewExplorer", explorerKey, null);
            dictionaryNewExplorerMenu.IsContextMenu = true;
            ListTool dictionaryNewExplorerList = mCommandBarManager.RootTools.AddListTool("Dict_NewExplorerList", "MELNOVO.NewExplorer");
            dictionaryNewExplorerList.DisplayCheckmark = false;
            dictionaryNewExplorerMenu.Tools.AddTool("Dict_NewExplorerList");
            ITool dictionaryNewExplorerMenuTool = dictionaryContextMenuTool.Tools.AddTool("Dict_NewExplorer");
            dictionaryNewExplorerMenuTool.IsFirstInGroup = true;

            // A specific Dictionary Explorer (window) may already have been 
            // assigned a context menu.  If it has then use that instead of the default one

            if (mCommandBarManager.RootTools.Contains("Melnovo.ContextMenu.DictionaryExplorer"))
            {
                object contextMenu = mCommandBarManager.RootTools["Melnovo.ContextMenu.DictionaryExplorer"];
                if (contextMenu is MenuTool)
                {
                    dictionaryConfig.ContextMenu = (MenuTool)contextMenu;
                }
                else
                {
                    dictionaryConfig.ContextMenu = dictionaryContextMenuTool;
                }
            }
            else
            {
                dictionaryConfig.ContextMenu = dictionaryContextMenuTool;
            }

            dictionaryConfig.FollowCE = true;
            dictionaryConfig.ShowLeaves = true;
            dictionaryConfig.CreateFolders = true;
            // Set before the right-click menu below, whose Copy Here and Move Here items test
            // these bits.
            dictionaryConfig.EditMode = (byte) ExplorerEditMode.Drag | (byte) ExplorerEditMode.Edit;

            if (!ReadOnly(DbType.DICTIONARY))
            {
                /////////////////////Right Click Context Menu ////////////////////////

                MenuTool dictionaryRightClickContextMenuTool = mCommandBarManager.RootTools.AddMenuTool("Dictionary_RightExplorerMenu", "", null, "");

                if ((dictionaryConfig.EditMode & (byte)ExplorerEditMode.Edit) != 0)
                {
                    string copyHereKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_COPY_HERE", "Shared");
                    mCommandBarManager.RootTools.AddButtonTool("Dictionary_ExplorerCopyHere", copyHereKey, null, "MELNOVO.Explorer.CopyHere");
                    dictionaryRightClickContextMenuTool.Tools.AddTool("Dictionary_ExplorerCopyHere");
                }
                if ((dictionaryConfig.EditMode & (byte)ExplorerEditMode.Drag) != 0)
                {
                    string moveHereKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_MOVE_HERE", "Shared");
                    mCommandBarManager.RootTools.AddButtonTool("Dictionary_ExplorerMoveHere", moveHereKey, null, "MELNOVO.Explorer.MoveHere");
                    dictionaryRightClickContextMenuTool.Tools.AddTool("Dictionary_ExplorerMoveHere");
                }
                string cancelKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_CANCEL", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("Dictionary_ExplorerCancel", cancelKey, null, "MELNOVO.Explorer.Cancel");
                dictionaryNewExplorerMenuTool = dictionaryRightClickContextMenuTool.Tools.AddTool("Dictionary_ExplorerCancel");
                dictionaryNewExplorerMenuTool.IsFirstInGroup = true;
                dictionaryConfig.RightContextMenu = dictionaryRightClickContextMenuTool;
            }
           

            // add the new explorer config
            mConfigs.Add("Dictionary", dictionaryConfig);
        }

        /// <summary>
        /// Creates the admin explorer
        /// </summary>
        private static void CreateAdminConfig()
        {
            // Builds the "Admin" config shared by the admin and global explorers. The Explorer
            // entry here is a plain button, not a submenu with a list. With EditMode None, the
            // right-click menu, built only for a writable SYSTEM_ADMIN database, holds just
            // Cancel.
            IExplorerTreeConfig adminConfig = new ExplorerTreeConfig();

            ////////////////////////////////////////////////////////////////

            // Admin explorer context menu
            MenuTool adminContextMenuTool = mCommandBarManager.RootTools.AddMenuTool("Admin_ExplorerMenu", "", null, "");
            adminContextMenuTool.IsContextMenu = true;

            // Only the exact name "ADMIN" gets Attributes; "ADMINISTRATION" does not.
            if (mServiceManager.ApplicationName.ToUpperInvariant() == "ADMIN")
            {
                string attrKey = ResourceManager.Instance.GetString("ID_COMMAND_SHOW_ATTRIBUTES", "Shared");
                mCommandBarManager.RootTools.AddStateButtonTool("Admin_Attributes", attrKey, null, "MELNOVO.Attributes.Show");
                ITool menuTool = adminContextMenuTool.Tools.AddTool("Admin_Attributes");
                menuTool.IsFirstInGroup = true;
            }

            string explorerKey = ResourceManager.Instance.GetString("ID_COMMAND_EXPLORER", "Shared");
            mCommandBarManager.RootTools.AddButtonTool("Admin_NewExplorer", explorerKey, null, "MELNOVO.NewExplorer");
            ITool menuItem = adminContextMenuTool.Tools.AddTool("Admin_NewExplorer");
            menuItem.IsFirstInGroup = true;

            // A specific Admin Explorer (window) may already have been 
            // assigned a context menu.  If it has then use that instead of the default one

            if (mCommandBarManager.RootTools.Contains("Melnovo.ContextMenu.AdminExplorer"))
            {
                object contextMenu = mCommandBarManager.RootTools["Melnovo.ContextMenu.AdminExplorer"];
                if (contextMenu is MenuTool)
                {
                    adminConfig.ContextMenu = (MenuTool)contextMenu;
                }
                else
                {
                    adminConfig.ContextMenu = adminContextMenuTool;
                }
            }
            else
            {
                adminConfig.ContextMenu = adminContextMenuTool;
            }

            adminConfig.FollowCE = true;
            adminConfig.ShowLeaves = true;
            adminConfig.CreateFolders = true;
            adminConfig.EditMode = (byte)ExplorerEditMode.None;

            // EditMode None clears both bit tests inside, so only the Cancel item is added.
            if (!ReadOnly(DbType.SYSTEM_ADMIN))
            {
                /////////////////////Right Click Context Menu ////////////////////////

                MenuTool adminRightClickContextMenuTool = mCommandBarManager.RootTools.AddMenuTool("Admin_RightExplorerMenu", "", null, "");

                if ((adminConfig.EditMode & (byte)ExplorerEditMode.Edit) != 0)
                {
                    string copyHereKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_COPY_HERE", "Shared");
                    mCommandBarManager.RootTools.AddButtonTool("Admin_ExplorerCopyHere", copyHereKey, null, "MELNOVO.Explorer.CopyHere");
                    adminRightClickContextMenuTool.Tools.AddTool("Admin_ExplorerCopyHere");
                }
                if ((adminConfig.EditMode & (byte)ExplorerEditMode.Drag) != 0)
                {
                    string moveHereKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_MOVE_HERE", "Shared");
                    mCommandBarManager.RootTools.AddButtonTool("Admin_ExplorerMoveHere", moveHereKey, null, "MELNOVO.Explorer.MoveHere");
                    adminRightClickContextMenuTool.Tools.AddTool("Admin_ExplorerMoveHere");
                }
                string cancelKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_CANCEL", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("Admin_ExplorerCancel", cancelKey, null, "MELNOVO.Explorer.Cancel");
                menuItem = adminRightClickContextMenuTool.Tools.AddTool("Admin_ExplorerCancel");
                menuItem.IsFirstInGroup = true;
                adminConfig.RightContextMenu = adminRightClickContextMenuTool;
            }

            // add the new explorer config
            mConfigs.Add("Admin", adminConfig);
        }

        /// <summary>
        /// Create the marine engineering explorer
        /// </summary>
        private static void CreateManuConfig()
        {
            // Builds the "Manu" config with TUBING and invisible elements hidden. EditMode is left
            // at the ExplorerTreeConfig default, so whether Cut, Copy and Paste appear below
            // depends on that default.
            ITool menuItem;

            IExplorerTreeConfig manuConfig = new ExplorerTreeConfig();


            manuConfig.FollowCE = true;
            manuConfig.ShowLeaves = true;
            manuConfig.CreateFolders = false;
            manuConfig.ShowDbNodes = false;

            // Take a copy of the filters
            Hashtable manuFilters = new Hashtable();
            manuConfig.Filters = manuFilters;

            // Add Extra Filters
            ArrayList manuExtraFilters = new ArrayList();
            manuExtraFilters.Add(new TypeFilter(DbElementTypeInstance.TUBING));
            manuExtraFilters.Add(new InvisibleFilter());
            manuConfig.ExtraHides = manuExtraFilters;


            ////////////////////////////////////////////////////////////////

            // Manu explorer context menu
            MenuTool manuContextMenuTool = mCommandBarManager.RootTools.AddMenuTool("Manu_ExplorerMenu", "", null, "");
            manuContextMenuTool.IsContextMenu = true;

            string appName = mServiceManager.ApplicationName.ToUpperInvariant();
            // Start calls this only for HULLDESIGN, MARINEDRAFTING, OUTFITTING and
            // OUTFITTINGDRAFT, all of which are in this list.
            if (appName == "DESIGN" 
                || appName == "DRAFT" 
                || appName == "DIAGRAMS" 
                || appName == "SCHEMATICMODELMANAGER" 
                || appName == "HULLDESIGN" 
                || appName == "MARINEDRAFTING"
                || appName == "OUTFITTING" 
                || appName == "OUTFITTINGDRAFT" 
                || appName == "SPOOLER"
                )
            {
                string key3D = ResourceManager.Instance.GetString("ID_COMMAND_3D_VIEW", "Shared");
                MenuTool view3DmanuTool = mCommandBarManager.RootTools.AddMenuTool("Manu_View3D", key3D, null);
                view3DmanuTool.IsContextMenu = true;

                string addKey = ResourceManager.Instance.GetString("ID_COMMAND_ADD_ELEMENT", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("Manu_Add", addKey, null, "MELNOVO.DrawList.Add");
                view3DmanuTool.Tools.AddTool("Manu_Add");

                string addOnlyKey = ResourceManager.Instance.GetString("ID_COMMAND_ADDONLY_ELEMENT", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("Menu_AddOnly", addOnlyKey, null, "MELNOVO.DrawList.AddOnly");
                view3DmanuTool.Tools.AddTool("Menu_AddOnly");

                string addConnectedKey = ResourceManager.Instance.GetString("ID_COMMAND_ADD_CONNECTED", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("Manu_AddConnected", addConnectedKey, null, "MELNOVO.DrawList.AddConnected");
                view3DmanuTool.Tools.AddTool("Manu_AddConnected");

                string addWithinVolumeKey = ResourceManager.Instance.GetString("ID_COMMAND_ADD_WITHIN_VOLUME", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("Manu_AddWithinVolume", addWithinVolumeKey, null, "MELNOVO.DrawList.AddWithinVolume");
                view3DmanuTool.Tools.AddTool("Manu_AddWithinVolume");

                string removeKey = ResourceManager.Instance.GetString("ID_COMMAND_REMOVE_ELEMENT", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("Manu_Remove", removeKey, null, "MELNOVO.DrawList.Remove");
                menuItem = view3DmanuTool.Tools.AddTool("Manu_Remove");
                menuItem.IsFirstInGroup = true;

                string removeOnlyKey = ResourceManager.Instance.GetString("ID_COMMAND_REMOVEONLY_ELEMENT", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("Manu_RemoveOnly", removeOnlyKey, null, "MELNOVO.DrawList.RemoveOnly");
                view3DmanuTool.Tools.AddTool("Manu_RemoveOnly");

                string highlightKey = ResourceManager.Instance.GetString("ID_COMMAND_HIGHLIGHT", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("Manu_Highlight", highlightKey, null, "MELNOVO.DrawList.Highlight");
                menuItem = view3DmanuTool.Tools.AddTool("Manu_Highlight");
                menuItem.IsFirstInGroup = true;

                string unhighlightKey = ResourceManager.Instance.GetString("ID_COMMAND_UNHIGHLIGHT", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("Manu_Unhighlight", unhighlightKey, null, "MELNOVO.DrawList.Unhighlight");
                view3DmanuTool.Tools.AddTool("Manu_Unhighlight");

                manuContextMenuTool.Tools.AddTool("Manu_View3D");

                string attrKey = ResourceManager.Instance.GetString("ID_COMMAND_SHOW_ATTRIBUTES", "Shared");
                mCommandBarManager.RootTools.AddStateButtonTool("Manu_Attributes", attrKey, null, "MELNOVO.Attributes.Show");
                menuItem = manuContextMenuTool.Tools.AddTool("Manu_Attributes");
                menuItem.IsFirstInGroup = true;

                // Rename and Delete need a writable MANUFACTURING database.
                if (!ReadOnly(DbType.MANUFACTURING))
                {
                    string renameKey = ResourceManager.Instance.GetString("ID_COMMAND_RENAME", "Shared");
                    mCommandBarManager.RootTools.AddButtonTool("Manu_Rename", renameKey, null, "MELNOVO.Rename");
                    manuContextMenuTool.Tools.AddTool("Manu_Rename");

                    string deleteKey = ResourceManager.Instance.GetString("ID_COMMAND_DELETE", "Shared");
                    mCommandBarManager.RootTools.AddButtonTool("Manu_Delete", deleteKey, null, "MELNOVO.Delete");
                    manuContextMenuTool.Tools.AddTool("Manu_Delete");
                }


                string addToMyDataKey = ResourceManager.Instance.GetString("ID_COMMAND_ADD_TO_MY_DATA", "Shared");
                mCommandBarManager.RootTools.AddButtonTool("Manu_AddToMyData", addToMyDataKey, null, "MELNOVO.MyData.Add");
                menuItem = manuContextMenuTool.Tools.AddTool("Manu_AddToMyData");
                menuItem.IsFirstInGroup = true;
            }

            string explorerKey = ResourceManager.Instance.GetString("ID_COMMAND_EXPLORER", "Shared");
            MenuTool manuNewExplorerMenu = mCommandBarManager.RootTools.AddMenuTool("Manu_NewExplorer", explorerKey, null);
            manuNewExplorerMenu.IsContextMenu = true;
            ListTool manuNewExplorerList = mCommandBarManager.RootTools.AddListTool("Manu_NewExplorerList", "MELNOVO.NewExplorer");
            manuNewExplorerList.DisplayCheckmark = false;
            manuNewExplorerMenu.Tools.AddTool("Manu_NewExplorerList");
            menuItem = manuContextMenuTool.Tools.AddTool("Manu_NewExplorer");
            menuItem.IsFirstInGroup = true;

            // These items test the default EditMode bits, since none were set for this config.
            if (!ReadOnly(DbType.MANUFACTURING))
            {
                if (manuConfig.EditMode != 0)
                {
                    if ((manuConfig.EditMode & (byte)ExplorerEditMode.Drag) != 0)
                    {
                        string cutKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_CUT", "Shared");
                        mCommandBarManager.RootTools.AddButtonTool("Manu_ExplorerCut", cutKey, null, "MELNOVO.Explorer.Cut");
                        menuItem = manuContextMenuTool.Tools.AddTool("Manu_ExplorerCut");
                        menuItem.IsFirstInGroup = true;
                    }
                    if ((manuConfig.EditMode & (byte)ExplorerEditMode.Edit) != 0)
                    {
                        string copyKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_COPY", "Shared");
                        mCommandBarManager.RootTools.AddButtonTool("Manu_ExplorerCopy", copyKey, null, "MELNOVO.Explorer.Copy");
                        menuItem = manuContextMenuTool.Tools.AddTool("Manu_ExplorerCopy");
                        if ((manuConfig.EditMode & (byte)ExplorerEditMode.Drag) == 0)
                        {
                            menuItem.IsFirstInGroup = true;
                        }
                    }
                    if (((manuConfig.EditMode & (byte)ExplorerEditMode.Edit) != 0 || (manuConfig.EditMode & (byte)ExplorerEditMode.Drag) != 0))
                    {
                        string pasteKey = ResourceManager.Instance.GetString("ID_EXPLORER_MENU_PASTE", "Shared");
                        mCommandBarManager.RootTools.AddButtonTool("Manu_ExplorerPaste", pasteKey, null, "MELNOVO.Explorer.Paste");
                        manuContextMenuTool.Tools.AddTool("Manu_ExplorerPaste");
                    }
                }
            }

            // A MenuTool already registered as "Melnovo.ContextMenu.ManuExplorer" replaces the
            // default menu; any other tool type falls back to it.
            if (mCommandBarManager.RootTools.Contains("Melnovo.ContextMenu.ManuExplorer"))
            {
                object contextMenu = mCommandBarManager.RootTools["Melnovo.ContextMenu.ManuExplorer"];
                if (contextMenu is MenuTool)
                {
                    manuConfig.ContextMenu = (MenuTool)contextMenu;
                }
                else
                {
                    manuConfig.ContextMenu = manuContextMenuTool;
                }
            }
            else
            {
                manuConfig.ContextMenu = manuContextMenuTool;
            }

            // add the new explorer config
            mConfigs.Add("Manu", manuConfig);
        }

        /// <summary>
        /// Retrieve an explorer config
        /// </summary>
        /// <param name="name">Key value of the explorer config i.e. Design, Draft, ...</param>
        /// <returns>Returns the Explorer Tree configuration.</returns>
        public static IExplorerTreeConfig GetConfig(string name)
        {
            // Unknown names give a new default config that is not stored, so two calls with the
            // same unknown name return different objects. A stored value is cast to
            // ExplorerTreeConfig.
            if (mConfigs.ContainsKey(name))
            {
                return (ExplorerTreeConfig)mConfigs[name];
            }
            else
            {
                return new ExplorerTreeConfig();
            }

        }

        public Hashtable GetExplorerWindows
        {
            // Returns the shared static table itself, so changes made by callers affect this
            // add-in directly.
            get { return mExplorerWindows; }
        }

        public Hashtable GetExplorers
        {
            get { return mExplorers; }
        }

        public ExplorerSettings GetExplorerSettings
        {
            get { return mExplorerSettings; }
        }

        private static void SecondaryExplorer_Closing(object sender, CancelEventArgs e)
        {
            // Drops only the persisted entry keyed by the window key; the control stays in
            // mExplorers and the window in mExplorerWindows, so the key is still taken for a later
            // StartExplorer call.
            IWindow secondaryExplorerWindow = (IWindow)sender;
            string key = secondaryExplorerWindow.Key;

            if (mExplorerSettings.SecondarExplorers.ContainsKey(key))
            {
                mExplorerSettings.SecondarExplorers.Remove(key);
            }
        }

        /// <summary>
        /// Creates the explorer tool state commands for the command bar
        /// </summary>
        /// <param name="sender">Command Manager</param>
        /// <param name="e">EventArgs</param>
        private void mCommandBarManager_UILoaded(object sender, EventArgs e)
        {
            // Each call replaces a default context menu with a customised one when a root tool of
            // that key exists, and skips it otherwise. The live control and its config are both
            // updated; the config also serves secondary explorers that StartExplorer builds from
            // it later.
            overrideExplorerContextMenu("MELNOVO.DesignExplorer.ContextMenu", "DESIGN EXPLORER", "Design");
            overrideExplorerContextMenu("MELNOVO.DraftExplorer.ContextMenu", "DRAFT EXPLORER", "Draft");
            overrideExplorerContextMenu("MELNOVO.CatalogueExplorer.ContextMenu", "CATALOGUE EXPLORER", "Catalogue");
            overrideExplorerContextMenu("MELNOVO.SpoolerExplorer.ContextMenu", "SPOOLER EXPLORER", "Spooler");
            overrideExplorerContextMenu("MELNOVO.SchematicsExplorer.ContextMenu", "SCHEMATIC EXPLORER", "Schematic");
            overrideExplorerContextMenu("MELNOVO.SystemExplorer.ContextMenu", "SYSTEM EXPLORER", "System");
            overrideExplorerContextMenu("MELNOVO.DictionaryExplorer.ContextMenu", "DICTIONARY EXPLORER", "Dictionary");
            overrideExplorerContextMenu("MELNOVO.ManufacturingExplorer.ContextMenu", "MANUFACTURING EXPLORER", "Manu");

            // This alternative key also feeds the schematic explorer, and in DIAGRAMS the system
            // explorer too; only when it exists are the navigate-to items added.
            string key = "MELNOVO.SchematicExplorer.Menu.Context";
            if (mCommandBarManager.RootTools.Contains(key))
            {
                overrideExplorerContextMenu(key, "SCHEMATIC EXPLORER", "Schematic");

                if (mServiceManager.ApplicationName.ToUpper(CultureInfo.InvariantCulture) == "DIAGRAMS")
                {
                    overrideExplorerContextMenu(key, "SYSTEM EXPLORER", "System");
                }

                InitDynamicSchematicExplorerContextMenuItems();
            }
        }

        private void overrideExplorerContextMenu(string contextMenuKey, string explorerName, string explorerConfigName)
        {
            // The tool is cast directly, so a tool under this key must be a MenuTool. The control
            // is found by upper-case explorer key and the config by short name; either may be
            // absent for this application and is then skipped.
            if (!mCommandBarManager.RootTools.Contains(contextMenuKey))
                return;

            MenuTool menu = (MenuTool)mCommandBarManager.RootTools[contextMenuKey];
            ExplorerCtrl explorerCtrl = (ExplorerCtrl)mExplorers[explorerName];
            if (explorerCtrl != null)
            {
                explorerCtrl.ExplorerContextMenu = menu;
            }

            IExplorerTreeConfig config = (IExplorerTreeConfig)mConfigs[explorerConfigName];
            if (config != null)
            {
                config.ContextMenu = menu;
            }
        }

        private void InitDynamicSchematicExplorerContextMenuItems()
        {
            // Registers the shared navigate-to commands unless CreateDesignConfig has already done
            // so.
            if (!mCommandManager.Commands.ContainsKey(NavigateToAssociatedElementMenuCommand.Instance.Key))
                mCommandManager.Commands.Add(NavigateToAssociatedElementMenuCommand.Instance);
            if (!mCommandManager.Commands.ContainsKey(NavigateToAssociatedElementListCommand.Instance.Key))
                mCommandManager.Commands.Add(NavigateToAssociatedElementListCommand.Instance);

            string navigateToMenuKey = "MELNOVO.SchematicExplorer.NavigateToAssociatedElementMenu";
            string navigateToListKey = "MELNOVO.SchematicExplorer.NavigateToAssociatedElementList";
            string navigateToKey = ResourceManager.Instance.GetString("ID_COMMAND_CoreContextMenu_NavigateTo", "Shared");


            // if "navigate to" submenu does not exist in context menu, add it under "new explorer" command
            MenuTool schematicContextMenuTool = (MenuTool)mCommandBarManager.RootTools["MELNOVO.SchematicExplorer.Menu.Context"];
            // Cast directly; this runs only after mCommandBarManager_UILoaded has checked that the
            // key exists in RootTools.
            MenuTool navigateToMenu = null;

            if (schematicContextMenuTool.Tools.Contains(navigateToMenuKey))
            {
                navigateToMenu = (MenuTool)schematicContextMenuTool.Tools[navigateToMenuKey];
            }
            else
            {
                // Insertion point: right after "MELNOVO.NewExplorer" when the menu holds it,
                // otherwise at the end. E.g. with 5 tools and NewExplorer at index 2 the submenu
                // goes to index 3; without it the index starts at 4 and the submenu goes to 5,
                // after the last tool.
                int index = schematicContextMenuTool.Tools.Count - 1;
                if (schematicContextMenuTool.Tools.Contains("MELNOVO.NewExplorer"))
                    index = schematicContextMenuTool.Tools.IndexOf("MELNOVO.NewExplorer");

                navigateToMenu = mCommandBarManager.RootTools.AddMenuTool(navigateToMenuKey, navigateToKey, null, NavigateToAssociatedElementMenuCommand.Instance);
                navigateToMenu.IsContextMenu = true;

                ITool navigateToMenuTool = schematicContextMenuTool.Tools.InsertTool(navigateToMenuKey, index + 1);
                navigateToMenuTool.IsFirstInGroup = true;
            }


            ListTool navigateToList = null;

            // An existing list tool is reused instead of being added to RootTools again, and it is
            // added to the submenu only when missing, so a repeated call adds nothing twice.
            if (mCommandBarManager.RootTools.Contains(navigateToListKey))
            {
                navigateToList = (ListTool)mCommandBarManager.RootTools[navigateToListKey];
            }
            else
            {
                navigateToList = mCommandBarManager.RootTools.AddListTool(navigateToListKey, NavigateToAssociatedElementListCommand.Instance);
            }
            navigateToList.DisplayCheckmark = false;

            if (!navigateToMenu.Tools.Contains(navigateToListKey))
            {
                navigateToMenu.Tools.AddTool(navigateToListKey);
            }
        }

        private void mWindowManager_WindowLayoutLoaded(object sender, EventArgs e)
        {
            // In DESIGN and OUTFITTING the schematic explorer is hidden after each layout load
            // unless ModuleManager reports integrated mode. The window is read with the Hashtable
            // indexer, which gives null if it was never created.
            if (mServiceManager.ApplicationName.ToUpper(CultureInfo.InvariantCulture) == "DESIGN" || mServiceManager.ApplicationName.ToUpper(CultureInfo.InvariantCulture) == "OUTFITTING")
            {
                ModuleManager module = new ModuleManager();

                if (!module.IntegratedMode)
                {
                    DockedWindow schematicDockWindow = (DockedWindow)mExplorerWindows["SCHEMATIC EXPLORER"];
                    if (schematicDockWindow != null)
                    {
                        schematicDockWindow.Hide();
                    }
                }
            }
        }
        #endregion

        #region Public method
        /// <summary>
        /// Provides an ExplorerNodeFontStyle when after a call to
        /// function CreateExplorerNodeFontStyle
        /// </summary>
        public override IExplorerNodeFontStyle CreateExplorerNodeFontStyle()
        {
            // Returns a fresh object on every call.
            return new ExplorerNodeFontStyle();
        }

        /// <summary>
        /// Provides an ExplorerTreeConfig when after a call to
        /// function CreateExplorerTreeConfig
        /// </summary>        
        public override IExplorerTreeConfig CreateExplorerTreeConfig()
        {
            return new ExplorerTreeConfig();
        }

        /// <summary>
        /// Provides an Explorer respective to the key value passed in after a call to
        /// the function GetExplorer.
        /// </summary>
        /// <param name="key">Key value of the explorer</param>        
        public override IExplorer GetExplorer(string key)
        {
            // Gives null for an unknown key instead of throwing.
            if (mExplorers.ContainsKey(key))
                return (IExplorer)mExplorers[key];

            return null;
        }


        /// <summary>
        /// Provides the ExplorerTreeconfig respective to the key value passed in
        /// </summary>
        /// <param name="key">Key value of the explorer tree config</param>        
        public override IExplorerTreeConfig GetExplorerConfig(string key)
        {
            // Unlike GetConfig, an unknown key gives null here rather than a new default.
            if (mConfigs.ContainsKey(key))
                return (IExplorerTreeConfig)mConfigs[key];

            return null;
        }

        public override IExplorer CreateExplorer(string title, DbElement root, string key)
        {
            // Goes through StartExplorer, so the key must be unused, the explorer is recorded in
            // SecondarExplorers, and a window is created when a window manager exists; the control
            // is then read back from mExplorers by the same key.
            StartExplorer(title, root, key);

            IExplorer explorer = (IExplorer)mExplorers[key];

            return explorer;
        }
        #endregion
    }
}
