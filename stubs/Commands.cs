// Stands in for the CAD host's shared commands and its PML .NET bridge. The commands carry their
// keys only: the host does their work.
using System;
using System.Collections;

using Melnovo.ApplicationFramework;

namespace Melnovo.Pdms.Presentation.PDMSCommands
{
    public class ExplorerCutCommand : Command
    {
        public ExplorerCutCommand()
        {
            Key = "MELNOVO.Explorer.Cut";
        }
    }

    public class ExplorerCopyCommand : Command
    {
        public ExplorerCopyCommand()
        {
            Key = "MELNOVO.Explorer.Copy";
        }
    }

    public class ExplorerPasteCommand : Command
    {
        public ExplorerPasteCommand()
        {
            Key = "MELNOVO.Explorer.Paste";
        }
    }

    public class ExplorerCopyHereCommand : Command
    {
        public ExplorerCopyHereCommand()
        {
            Key = "MELNOVO.Explorer.CopyHere";
        }
    }

    public class ExplorerMoveHereCommand : Command
    {
        public ExplorerMoveHereCommand()
        {
            Key = "MELNOVO.Explorer.MoveHere";
        }
    }

    public class ExplorerCancelCommand : Command
    {
        public ExplorerCancelCommand()
        {
            Key = "MELNOVO.Explorer.Cancel";
        }
    }

    public class NavigateToAssociatedElementMenuCommand : Command
    {
        private static readonly NavigateToAssociatedElementMenuCommand mInstance = new NavigateToAssociatedElementMenuCommand();

        private NavigateToAssociatedElementMenuCommand()
        {
            Key = "MELNOVO.NavigateToAssociatedElementMenu";
        }

        public static NavigateToAssociatedElementMenuCommand Instance
        {
            get { return mInstance; }
        }
    }

    public class NavigateToAssociatedElementListCommand : Command
    {
        private static readonly NavigateToAssociatedElementListCommand mInstance = new NavigateToAssociatedElementListCommand();

        private NavigateToAssociatedElementListCommand()
        {
            Key = "MELNOVO.NavigateToAssociatedElementList";
        }

        public static NavigateToAssociatedElementListCommand Instance
        {
            get { return mInstance; }
        }
    }
}

namespace Melnovo.PDMS.PMLNet
{
    /// <summary>
    /// Marks what PML may call.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class PMLNetCallableAttribute : Attribute
    {
    }

    public class PMLNetDelegate
    {
        /// <summary>
        /// A PML callback; args hold the values passed to PML.
        /// </summary>
        public delegate void PMLNetEventHandler(ArrayList args);
    }
}
