// Stands in for the CAD host's shared state: the current selection, the current element and the
// module's mode. Plain, written from the add-in's calls.
using System;

using Melnovo.Pdms.Database;

namespace Melnovo.Pdms.Shared
{
    public class Selection
    {
        private static readonly Selection mCurrentSelection = new Selection();
        private DbElement[] mMembers = new DbElement[0];

        public static Selection CurrentSelection
        {
            get { return mCurrentSelection; }
        }

        public DbElement[] Members
        {
            get { return mMembers; }
            set { mMembers = value; }
        }
    }

    /// <summary>
    /// The current element (CE); CurrentElementChanged is raised when another element becomes it.
    /// </summary>
    public static class CurrentElement
    {
        private static DbElement mElement = DbElement.GetElement(null);

        public static event EventHandler CurrentElementChanged;

        public static DbElement Element
        {
            get { return mElement; }
            set
            {
                if (value != mElement)
                {
                    mElement = value;
                    if (CurrentElementChanged != null)
                    {
                        CurrentElementChanged(null, EventArgs.Empty);
                    }
                }
            }
        }
    }
}

namespace Melnovo.Pdms.Utilities.ModuleInfo
{
    public class ModuleManager
    {
        private static bool mIntegratedMode;

        /// <summary>
        /// Set by the host when the module runs integrated with the schematic modules.
        /// </summary>
        public bool IntegratedMode
        {
            get { return mIntegratedMode; }
            set { mIntegratedMode = value; }
        }
    }
}
