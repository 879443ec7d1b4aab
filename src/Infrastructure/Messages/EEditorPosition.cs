/*
 * Lists the places in the symbol publishing editor that navigation can target.
 */
namespace ELREVIA.IecSymbolPublishing.Infrastructure.Messages
{
    /// <summary>
    /// The positions for navigation in the iecsymbolpublishing editor
    /// </summary>
    public enum EEditorPosition
    {
        /// <summary>
        /// Because this member is first, it has the value 0, which is the default of an unset
        /// field.
        /// </summary>
        Undefined,
        PrecompileSet,
        SymbolSet,
        DataTypeBrowser,
        DataTypeSet,
        NavigateBack,
        NavigateForward,
        Refresh,
        Sync,
        UseUsermanagmentForAccessRights,
        Result,
        FlatList,
        NotUpdateToDateGenerateCode,
        AlarmGroupBrowser,
        AlarmGroupSet,
        NodeIdAsString
    }
}
