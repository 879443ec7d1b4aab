/*
 * Shared base for the undo actions; its Merge always answers false.
 */
using _3S.ElreVia.Core.Objects;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    internal abstract class AbstractAction
    {
        public bool Merge(IUndoableAction action)
        {
            return false;
        }
    }
}
