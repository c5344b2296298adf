using System;

using Melnovo.Pdms.Database;

namespace Melnovo.Pdms.Explorer
{
    /// <summary>
    /// The explorer service that other add-ins get from the service manager.
    /// </summary>
    public abstract class ExplorerService
    {
        /// <summary>
        /// Raised once the explorers have started. A delegate field rather than an event, so the
        /// service that derives from this class can raise it; it holds an empty handler, so
        /// raising it with no listener does not throw.
        /// </summary>
        public static EventHandler ExplorerStartedEvent = delegate { };

        /// <summary>
        /// A new font style for explorer nodes.
        /// </summary>
        public abstract IExplorerNodeFontStyle CreateExplorerNodeFontStyle();

        /// <summary>
        /// A new explorer tree config.
        /// </summary>
        public abstract IExplorerTreeConfig CreateExplorerTreeConfig();

        /// <summary>
        /// The explorer registered under the key, or null.
        /// </summary>
        public abstract IExplorer GetExplorer(string key);

        /// <summary>
        /// The explorer config registered under the key, or null.
        /// </summary>
        public abstract IExplorerTreeConfig GetExplorerConfig(string key);

        /// <summary>
        /// Opens a docked explorer rooted on the element and registers it under the key.
        /// </summary>
        public abstract IExplorer CreateExplorer(string title, DbElement root, string key);
    }
}
