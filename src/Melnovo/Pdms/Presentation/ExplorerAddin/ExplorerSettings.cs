/*
 * A serializable set of explorer display options, each a boolean whose default comes from its
 * field initializer, plus a table of secondary explorers. ExpandToCE, HideNonUserSystemData and
 * DisplayFolders start true; the other four flags start false. Each flag is a plain read-write
 * property with no validation or change notification, so a reader sees a new value only when it
 * reads the property again.
 */
using System;
using System.Collections;

using Melnovo.ApplicationFramework;
using Melnovo.Pdms.Explorer;

namespace Melnovo.Pdms.Presentation.ExplorerAddin
{
#pragma warning disable 1591
    /// <summary>
    /// Formatter-based serialization works on the private fields, so renaming or retyping an
    /// m-prefixed field changes the serialized layout.
    /// </summary>
    [Serializable()]
    public class ExplorerSettings
    {
        private Boolean mAutoCollapse = false;
        public Boolean AutoCollapse
        {
            get { return mAutoCollapse; }
            set { mAutoCollapse = value; }
        }

        private Boolean mExpandToCE = true;
        public Boolean ExpandToCE
        {
            get { return mExpandToCE; }
            set { mExpandToCE = value; }
        }


        private Boolean mHideNonUserSystemData = true;
        public Boolean HideNonUserSystemData
        {
            get { return mHideNonUserSystemData; }
            set { mHideNonUserSystemData = value; }
        }

        private Boolean mShowTUBIROD = false;
        public Boolean ShowTUBIROD
        {
            get { return mShowTUBIROD; }
            set { mShowTUBIROD = value; }
        }

        private Boolean mHideNonWritableLIBY = false;
        public Boolean HideNonWritableLIBY
        {
            get { return mHideNonWritableLIBY; }
            set { mHideNonWritableLIBY = value; }
        }

        private Boolean mShowPointWorlds = false;
        public Boolean ShowPointWorlds
        {
            get { return mShowPointWorlds; }
            set { mShowPointWorlds = value; }
        }

        private Boolean mDisplayFolders = true;
        public Boolean DisplayFolders
        {
            get { return mDisplayFolders; }
            set { mDisplayFolders = value; }
        }

        /// <summary>
        /// Created with the object, so it is not null on a newly constructed instance; for
        /// serialization to succeed every key and value stored here must itself be serializable.
        /// </summary>
        private Hashtable mSecondaryExplorers = new Hashtable();
        /// <summary>
        /// Has no setter, so callers change the entries of this one table rather than replacing it.
        /// </summary>
        public Hashtable SecondarExplorers
        {
            get { return mSecondaryExplorers; }
        }

    }
#pragma warning restore 1591
}
