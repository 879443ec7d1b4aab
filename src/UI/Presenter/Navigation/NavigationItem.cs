namespace ELREVIA.IecSymbolPublishing.UI.Presenter.Navigation
{
    using System.Diagnostics;
    using Infrastructure.Messages;
    using Domain.IecDataTypeEditing;
    using Domain.IecSymbolConfiguration;
    using Infrastructure;

    /// <summary>
    /// Object which stores all information necessary for a later navigation back or forward
    /// </summary>
    [DebuggerDisplay("{NavigationSource}/{ColumnIndex} -> {NavigationTarget} ({NavigationTargetSymbolSetItem})")]
    public sealed class NavigationItem
    {
        /// <summary>
        /// Constructor for a navigation item for navigation target IEC symbol set item
        /// </summary>
        /// <param name="eNavigationSource">editor source for the navigation</param>
        /// <param name="iColumnIndex">the navigation needs a specific column to get the symbolset item later on</param>
        /// <param name="eNavigationTarget">editor target for navigation</param>
        /// <param name="navigationTarget">The navigation target</param>
        internal NavigationItem(EEditorPosition eNavigationSource, int iColumnIndex, EEditorPosition eNavigationTarget, IecSymbolSetItem navigationTarget) : this(eNavigationSource, iColumnIndex, eNavigationTarget)
        {
            // Only one target is set per item, either a symbol set item or a data type entry,
            // never both through these constructors.
            this.NavigationTargetSymbolSetItem = navigationTarget;
        }

        /// <summary>
        /// Constructor for a navigation item for navigation target IEC data type entry
        /// </summary>
        /// <param name="eNavigationSource">editor source for the navigation</param>
        /// <param name="iColumnIndex">the navigation needs a specific column to get the data type entry item later on</param>
        /// <param name="eNavigationTarget">editor target for navigation</param>
        /// <param name="navigationTarget">The navigation target</param>
        internal NavigationItem(EEditorPosition eNavigationSource, int iColumnIndex, EEditorPosition eNavigationTarget, UserDefDataTypeEntry navigationTarget) : this(eNavigationSource, iColumnIndex, eNavigationTarget)
        {
            this.NavigationTargetDataTypeEntry = navigationTarget;
        }

        /// <summary>
        /// Constructor for a navigation item.
        /// </summary>
        /// <param name="eNavigationSource">editor source for the navigation</param>
        /// <param name="iColumnIndex">the navigation needs a specific column to get the data type entry item later on</param>
        /// <param name="eNavigationTarget">editor target for navigation</param>
        private NavigationItem(EEditorPosition eNavigationSource, int iColumnIndex, EEditorPosition eNavigationTarget)

        {
            this.NavigationSource = eNavigationSource;
            this.ColumnIndex = iColumnIndex;
            this.NavigationTarget = eNavigationTarget;
        }

        /// <summary>
        /// Source editor for the navigation
        /// </summary>
        internal EEditorPosition NavigationSource { get; private set; }

        /// <summary>
        /// The column to use
        /// </summary>
        internal int ColumnIndex { get; private set; }

        /// <summary>
        /// Target editor for the navigation
        /// </summary>
        internal EEditorPosition NavigationTarget { get; private set; }

        /// <summary>
        /// Navigation target to find the Symbol set item
        /// </summary>
        internal IecSymbolSetItem NavigationTargetSymbolSetItem { get; private set; }

        /// <summary>
        /// Navigation target to find the Data type entry
        /// </summary>
        internal UserDefDataTypeEntry NavigationTargetDataTypeEntry { get; private set; }

        /// <summary>
        /// Creates a navigation item copy with the new given column index
        /// </summary>
        /// <param name="iColumnIndex">The new column index to use</param>
        /// <returns>The new copy item</returns>
        internal NavigationItem CreateCopy(int iColumnIndex)
        {
            // The copy keeps source, target editor and target object, so it differs from the
            // original only in the column.
            return new NavigationItem(this.NavigationSource, iColumnIndex, this.NavigationTarget)
            {
                NavigationTargetSymbolSetItem = this.NavigationTargetSymbolSetItem,
                NavigationTargetDataTypeEntry = this.NavigationTargetDataTypeEntry,
            };
        }

        public override int GetHashCode()
        {
            // Only the symbol set item is hashed when both targets are present. Since the
            // constructors set just one, this agrees with Equals.
            var hashCode = 746272217;
            hashCode = (hashCode * -1463736372) + this.NavigationSource.GetHashCode();
            hashCode = (hashCode * -1463736372) + this.ColumnIndex.GetHashCode();
            hashCode = (hashCode * -1463736372) + this.NavigationTarget.GetHashCode();
            if (this.NavigationTargetSymbolSetItem is not null)
            {
                hashCode = (hashCode * -1463736372) + this.NavigationTargetSymbolSetItem.GetHashCode();
            }
            else if (this.NavigationTargetDataTypeEntry is not null)
            {
                hashCode = (hashCode * -1463736372) + this.NavigationTargetDataTypeEntry.GetHashCode();
            }

            return hashCode;
        }

        public override bool Equals(object obj)
        {
            NavigationItem other = obj as NavigationItem;

            if (other is null)
            {
                return false;
            }

            if (!this.NavigationSource.Equals(other.NavigationSource)
                || !this.ColumnIndex.Equals(other.ColumnIndex)
                || !this.NavigationTarget.Equals(other.NavigationTarget))
            {
                return false;
            }

            bool bSameSymbolSetItemPresence = (this.NavigationTargetSymbolSetItem is null) == (other.NavigationTargetSymbolSetItem is null);
            bool bSameDataTypeEntryPresence = (this.NavigationTargetDataTypeEntry is null) == (other.NavigationTargetDataTypeEntry is null);
            // The items are rejected only if both presences differ. The checks below then compare
            // whichever target this item holds.
            if (!bSameSymbolSetItemPresence && !bSameDataTypeEntryPresence)
            {
                return false;
            }

            if (this.NavigationTargetSymbolSetItem is not null)
            {
                // A null target on the other item makes this comparison false, which covers a
                // presence mismatch.
                return this.NavigationTargetSymbolSetItem.Equals(other.NavigationTargetSymbolSetItem);
            }

            if (this.NavigationTargetDataTypeEntry is not null)
            {
                return this.NavigationTargetDataTypeEntry.Equals(other.NavigationTargetDataTypeEntry);
            }

            return true;
        }
    }
}
