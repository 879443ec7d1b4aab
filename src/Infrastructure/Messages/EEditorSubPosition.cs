namespace ELREVIA.IecSymbolPublishing.Infrastructure.Messages
{
    /// <summary>
    /// The sub-columns for navigation in the iecsymbolpublishing editor
    /// </summary>
    public enum EEditorSubPosition : byte
    {
        /// <summary>
        /// Implicit byte values; adding members in the middle renumbers the later ones.
        /// </summary>
        Undefined
        , VariableMapping
        , IecType
        , SymbolType
        , PublishedSymbol
        , MappedAlarmGroup
    }
}
