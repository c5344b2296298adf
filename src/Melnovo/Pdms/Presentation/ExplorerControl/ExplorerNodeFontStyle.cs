/*
 * Holds the settings for the text drawn to the right of each explorer node's name: which attribute
 * supplies it, and its font style and colour. It starts as regular text in the system window-text
 * colour with no attribute, so nodes show their name alone until RightNameAttribute is set.
 */
using System.Drawing;

using Melnovo.Pdms.Database;
using Melnovo.Pdms.Explorer;

namespace Melnovo.Pdms.Presentation.ExplorerControl
{
    /// <summary>
    /// Font style of explorer nodes; no right-hand attribute unless one is set.
    /// </summary>
    public class ExplorerNodeFontStyle : IExplorerNodeFontStyle
    {
        private DbAttribute mRightNameAttribute;
        private FontStyle mRightNameFontStyle = FontStyle.Regular;
        private Color mRightNameColor = SystemColors.WindowText;

        public DbAttribute RightNameAttribute
        {
            get { return mRightNameAttribute; }
            set { mRightNameAttribute = value; }
        }

        public FontStyle RightNameFontStyle
        {
            get { return mRightNameFontStyle; }
            set { mRightNameFontStyle = value; }
        }

        public Color RightNameColor
        {
            get { return mRightNameColor; }
            set { mRightNameColor = value; }
        }
    }
}
