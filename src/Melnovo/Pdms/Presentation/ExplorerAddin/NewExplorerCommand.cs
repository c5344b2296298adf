/*
 * A command that opens a new explorer rooted either on the first selected element or on an element
 * that element references. References rebuilds two parallel lists from the current selection:
 * display strings returned to the caller, and the matching elements kept in mReferences. IsValid
 * and List both call it, so every query refreshes mReferences. Execute then uses the inherited
 * SelectedIndex to pick from mReferences, or the first selected member when that list is empty. It
 * starts the explorer under a fresh GUID key and makes the chosen element current.
 */
using System.Collections;
using Melnovo.ApplicationFramework;
using Melnovo.ApplicationFramework.Presentation;
using Melnovo.Pdms.Database;
using Melnovo.Pdms.Shared;

namespace Melnovo.Pdms.Presentation.ExplorerAddin
{
#pragma warning disable 1591
    public class NewExplorerCommand : Command
    {
        public NewExplorerCommand()
        {
            Key = "MELNOVO.NewExplorer";
            // Created here so Execute can test Count even if List or IsValid has never been read.
            mReferences = new ArrayList();
        }
 
        public override void Execute()
        {    
            // With an empty selection Execute does nothing.
            if (Selection.CurrentSelection.Members.Length > 0)
            {
                if (mReferences.Count > 0)
                {
                    // SelectedIndex indexes the same positions as the strings from List: 0 is the
                    // selected member itself and later indexes are referenced elements. With two
                    // valid reference attributes there are three entries, and SelectedIndex 2
                    // opens the second referenced element.
                    DbElement element = (DbElement)mReferences[SelectedIndex];
                    // A new GUID per call gives two explorers on the same element distinct keys.
                    string key = System.Guid.NewGuid().ToString();
                    ExplorerAddin.StartExplorer(element, key);
                    CurrentElement.Element = element;
                }
                else
                {
                    // Fallback when no reference list has been built: the first selected member is
                    // used.
                    DbElement element = Selection.CurrentSelection.Members[0];
                    string key = System.Guid.NewGuid().ToString();
                    ExplorerAddin.StartExplorer(element, key);
                    CurrentElement.Element = element;
                }
            }
        }
 

        public override bool IsValid
        {
            get
            {
                // True whenever something is selected, because References always adds the selected
                // member first.
                return (References().Count > 0);
            }
        }

        public override ArrayList List
        {
            get
            {
                return References();
            }
        }


        private ArrayList References()
        {
            ArrayList memberList = new ArrayList();
            // Clearing first keeps mReferences aligned position by position with the new
            // memberList.
            mReferences.Clear();
            if (Selection.CurrentSelection.Members.Length > 0)
            {
                DbElement member = Selection.CurrentSelection.Members[0];
                memberList.Add(member.GetString(DbAttributeInstance.FLNM));
                mReferences.Add(member);

                DbAttribute[] attributes = member.GetAttributes();
                foreach (DbAttribute attribute in attributes)
                {
                    // Only single-valued element-reference attributes are listed; array attributes
                    // are skipped.
                    if (attribute.Type == DbAttributeType.ELEMENT && attribute.IsArray == false)
                    {
                        // Any exception while reading one attribute skips that attribute and
                        // leaves both lists unchanged for it.
                        try
                        {
                            DbElement refEle = member.GetElement(attribute);
                            if (refEle.IsValid == true)
                            {
                                // The display text is the attribute name followed by the
                                // referenced element's name.
                                string displayString = attribute.Name + " " +  refEle.GetString(DbAttributeInstance.NAME);
                                memberList.Add(displayString);
                                mReferences.Add(refEle);
                            }
                        }
                        catch
                        {
                        }

                    }
                }
            }
            return memberList;
        }

        ArrayList mReferences;

    }
#pragma warning restore 1591
}
