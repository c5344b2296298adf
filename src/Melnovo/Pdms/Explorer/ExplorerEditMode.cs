using System;

namespace Melnovo.Pdms.Explorer
{
    /// <summary>
    /// What an explorer lets the user do to its elements; stored as a byte in the config.
    /// </summary>
    [Flags]
    public enum ExplorerEditMode
    {
        None = 0,
        Edit = 1,
        Drag = 2
    }
}
