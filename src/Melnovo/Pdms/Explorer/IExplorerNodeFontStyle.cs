using System.Drawing;

using Melnovo.Pdms.Database;

namespace Melnovo.Pdms.Explorer
{
    /// <summary>
    /// An attribute shown to the right of each node's name, and how it is drawn.
    /// </summary>
    public interface IExplorerNodeFontStyle
    {
        DbAttribute RightNameAttribute { get; set; }
        FontStyle RightNameFontStyle { get; set; }
        Color RightNameColor { get; set; }
    }
}
