/*
 * Pairs the access-right items that a combo-box cell offers with the item now selected; the
 * tree-table editor reads both when it opens its combo box.
 */
using System.Collections.Generic;

namespace ELREVIA.IecSymbolPublishing.UI.AccessRights
{
    internal class AccessRightComboBoxValue
    {
        internal IEnumerable<AccessRightComboBoxItem> Items { get; }
        internal AccessRightComboBoxItem Value { get; }

        internal AccessRightComboBoxValue(IEnumerable<AccessRightComboBoxItem> items, AccessRightComboBoxItem value)
        {
            Items = items;
            Value = value;
        }
    }
}
