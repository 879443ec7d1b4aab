/*
 * Pairs a symbol set item with an integer index; both are set at construction and are read-only.
 */
using System;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;

namespace ELREVIA.IecSymbolPublishing.UI.Actions
{
    class RemoveNodeInfo
    {
        internal RemoveNodeInfo(IecSymbolSetItem node, int index)
        {
            SymbolSetItem = node;
            Index = index;
        }

        public IecSymbolSetItem SymbolSetItem { get; }
        public int Index { get; }
    }
}
