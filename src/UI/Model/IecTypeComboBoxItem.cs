namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    /// <summary>
    /// Item of the symbol type combo box: the name of a symbol type and whether it may be chosen.
    /// </summary>
    internal class IecTypeComboBoxItem
    {
        internal IecTypeComboBoxItem(bool bIsValid, string stName)
        {
            IsValid = bIsValid;
            Name = stName;
        }

        internal bool IsValid { get; }

        internal string Name { get; }

        /// <summary>
        /// The text shown for a symbol type; an invalid one is marked as not available.
        /// </summary>
        internal static string GetDisplayName(string stName, bool bIsValid)
        {
            return bIsValid ? stName : $"{stName} {Strings.IecType_NotAvailable}";
        }

        public override string ToString()
        {
            return GetDisplayName(Name, IsValid);
        }
    }
}
