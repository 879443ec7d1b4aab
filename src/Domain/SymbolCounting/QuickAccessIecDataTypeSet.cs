/*
 * Wraps a data type set in a dictionary keyed by symbol type, so names can be looked up quickly
 * without regard to case. Member lookups by id still go to the wrapped set.
 */
using System;
using System.Collections.Generic;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;

namespace ELREVIA.IecSymbolPublishing.Domain.SymbolCounting
{
    internal sealed class QuickAccessIecDataTypeSet : Dictionary<String, UserDefDataTypeEntry>
    {
        private readonly IecDataTypeSet _iecDataTypeSet;

        internal QuickAccessIecDataTypeSet(IecDataTypeSet iecDataTypeSet) : base(StringComparer.InvariantCultureIgnoreCase)
        {
            _iecDataTypeSet = iecDataTypeSet;
            // A null data type set gives an empty dictionary.
            if (iecDataTypeSet == null) return;

            foreach (UserDefDataTypeEntry item in iecDataTypeSet.AllDataTypes())
            {
                // The indexer overwrites, so if two entries share a symbol type, compared without
                // regard to case, the later one wins.
                this[item.SymbolType] = item;
            }
        }

        /// <summary>
        /// Returns null when the name is not known, instead of throwing.
        /// </summary>
        internal UserDefDataTypeEntry TryGetDataTypeByName(string symbolType)
        {
            if (TryGetValue(symbolType, out UserDefDataTypeEntry entry))
            {
                return entry;
            }

            return null;
        }

        internal MemberDataTypeEntry MemberEntryFor(int id)
        {
            return _iecDataTypeSet.MemberEntryFor(id);
        }
    }
}
