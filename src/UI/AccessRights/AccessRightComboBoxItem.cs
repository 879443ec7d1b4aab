/*
 * Wraps an access right as an icon combo-box item, taking its caption and icon from two static
 * tables that the static constructor fills once. CreateInstance builds the items, and AllItems
 * yields Read, Write and ReadWrite but not None. Equals and GetHashCode look only at the access
 * right, so two items created separately for the same right count as equal, for example when a
 * combo box looks for a stored value among its items.
 */
using System.Collections.Generic;
using System.Drawing;
using ELREVIA.IecSymbolPublishing.Domain;
using _3S.ElreVia.Controls.Controls;

namespace ELREVIA.IecSymbolPublishing.UI.AccessRights
{
    internal class AccessRightComboBoxItem : IconComboBoxItem
    {
        private static readonly Dictionary<EAccessRight, Icon> s_htIcons;
        private static readonly Dictionary<EAccessRight, string> s_htDescriptions;

        internal EAccessRight AccessRight { get; }

        static AccessRightComboBoxItem()
        {
            s_htIcons = new Dictionary<EAccessRight, Icon>();
            s_htIcons[EAccessRight.None] = Icons.None;
            s_htIcons[EAccessRight.Read] = Icons.ReadSmall;
            s_htIcons[EAccessRight.Write] = Icons.WriteSmall;
            s_htIcons[EAccessRight.ReadWrite] = Icons.ReadWriteSmall;

            s_htDescriptions = new Dictionary<EAccessRight, string>();
            s_htDescriptions[EAccessRight.None] = Strings.AccessRightNone;
            s_htDescriptions[EAccessRight.Read] = Strings.AccessRightRead;
            s_htDescriptions[EAccessRight.Write] = Strings.AccessRightWrite;
            s_htDescriptions[EAccessRight.ReadWrite] = Strings.AccessRightReadWrite;
        }

        private AccessRightComboBoxItem(EAccessRight eAccessRight, string stDescription, Icon icon) : base(stDescription, icon, null)
        {
            AccessRight = eAccessRight;
        }

        internal static AccessRightComboBoxItem CreateInstance(EAccessRight eAccessRight)
        {
            // Both tables must hold the key. If either lookup fails, the fallback below is used,
            // so an unknown value still produces an item.
            if (s_htIcons.TryGetValue(eAccessRight, out Icon icon) &&
                s_htDescriptions.TryGetValue(eAccessRight, out string stDescription))
            {
                return new AccessRightComboBoxItem(eAccessRight, stDescription, icon);
            }

            // A right missing from the tables shows the caption "???" with the None icon.
            // AccessRight still keeps the real value.
            return new AccessRightComboBoxItem(eAccessRight, "???", Icons.None);
        }

        internal static IEnumerable<AccessRightComboBoxItem> AllItems
        {
            get
            {
                yield return CreateInstance(EAccessRight.Read);
                yield return CreateInstance(EAccessRight.Write);
                yield return CreateInstance(EAccessRight.ReadWrite);
            }
        }

        /// <summary>
        /// For a value that is not in the table, TryGetValue leaves icon at its default, so this
        /// returns null.
        /// </summary>
        internal static Icon GetIcon(EAccessRight eAccessRight)
        {
            s_htIcons.TryGetValue(eAccessRight, out Icon icon);
            return icon;
        }

        public override bool Equals(object obj)
        {
            return (obj is AccessRightComboBoxItem item) && (AccessRight == item.AccessRight);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiplication wrap around instead of throwing an overflow error
            // in a checked build.
            unchecked
            {
                int hashCode = 321773176;
                hashCode = (hashCode * -1521134295) + AccessRight.GetHashCode();
                return hashCode;
            }
        }
    }
}
