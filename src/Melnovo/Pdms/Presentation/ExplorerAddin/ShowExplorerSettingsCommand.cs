/*
 * A command that shows an explorer settings form filled from a shared ExplorerSettings object.
 * Both objects come from the constructor and are held for the command's lifetime. Each Execute
 * copies the seven boolean flags into the form before showing it.
 */
using Melnovo.ApplicationFramework;
using Melnovo.ApplicationFramework.Presentation;

#pragma warning disable 1591
namespace Melnovo.Pdms.Presentation.ExplorerAddin
{

    public class ShowExplorerSettingsCommand : Command
    {
        private Melnovo.Pdms.Presentation.ExplorerControl.frmExplorerSettings mExplorerSettingsForm;
        private ExplorerSettings mExplorerSettings;

        /// <summary>
        /// The settings object is held by reference, so each Execute reads whatever values it holds
        /// at that moment.
        /// </summary>
        public ShowExplorerSettingsCommand(ExplorerSettings explorerSettings, Melnovo.Pdms.Presentation.ExplorerControl.frmExplorerSettings explorerSettingsForm)
        {
            Key = "MELNOVO.Settings.ExplorerSettings";
            mExplorerSettings = explorerSettings;
            mExplorerSettingsForm = explorerSettingsForm;
        }
 
        /// <summary>
        /// Copies the current settings into the form each time before showing it.
        /// </summary>
        public override void Execute()
        {
            // A null form makes Execute do nothing; the settings object is not checked and must be
            // non-null whenever a form is given.
            if (mExplorerSettingsForm != null)
            {
                mExplorerSettingsForm.AutoCollapse = mExplorerSettings.AutoCollapse;
                mExplorerSettingsForm.ExpandToCE = mExplorerSettings.ExpandToCE;
                mExplorerSettingsForm.HideNonUserSystemData = mExplorerSettings.HideNonUserSystemData;
                mExplorerSettingsForm.HideNonWritableLIBY = mExplorerSettings.HideNonWritableLIBY;
                mExplorerSettingsForm.ShowPointWorlds = mExplorerSettings.ShowPointWorlds;
                mExplorerSettingsForm.ShowTUBIROD = mExplorerSettings.ShowTUBIROD;
                // The secondary-explorer table is not copied to the form, only the boolean flags,
                // and nothing here writes form values back into the settings.
                mExplorerSettingsForm.DisplayFolders = mExplorerSettings.DisplayFolders;
                mExplorerSettingsForm.Show();
            }
        }

    }

}
