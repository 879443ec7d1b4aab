namespace ELREVIA.IecSymbolPublishing.Infrastructure.Messages
{
    using System;

    /// <summary>
    /// Bitflag Enumeration with available MessageIds.
    /// </summary>
    [Flags]
    public enum EMessageId : long
    {
        /// <summary> No MessageId. </summary>
        None = 0x00000000L

        /// <summary> A symbol type is not longer available - ERRORMSG - Fatal: compilation is not possible anymore. </summary>
        , ErrSymbolTypeNotFound = 0x00000001L

        /// <summary> An application (POU) is not longer available - ERRORMSG - Fatal: compilation is not possible anymore. </summary>
        , ErrPOUNotFound = 0x00000002L

        /// <summary> A variable is not longer available - ERRORMSG - Fatal: compilation is not possible anymore. </summary>
        , ErrVariableNotFound = 0x00000004L

        /// <summary> A symbol type has no more members - WARNING: still compilable; but symbol famous. </summary>
        , WrnSymbolTypeWithoutMembers = 0x00000008L

        /// <summary> A symbol type has missing members - INFOMSG: usually by external but not synced symbol types. </summary>
        , InfSymbolTypeWithMissingMembers = 0x00000010L

        /// <summary> A symbol type info has unknown members - ERRORMSG: unsynced; e.g. after incomplete import. </summary>
        , ErrSymbolTypeWithUnknownMembers = 0x00000020L

        /// <summary> A symbol type info has members with changed iec type - ERRORMSG: unsynced; e.g. BOOL to INT member. </summary>
        , ErrSymbolTypeMembersWithChangedIecType = 0x00000040L

        /// <summary> A symbol info has changed iec type - ERRORMSG: variable with some iec type that can't be casted to existing type is marked red. </summary>
        , ErrPublishedSymbolWithChangedIecType = 0x00000080L

        /// <summary> A symbol type member has unknown iec type - ERRORMSG: unsynced; e.g. after import from other versions; sar etc. </summary>
        , ErrSymbolTypeMembersWithUnknownIecType = 0x00000100L

        /// <summary> A symbol type member has unknown symbol type - ERRORMSG: unsynced; e.g. after import from other versions; sar etc. </summary>
        , ErrSymbolTypeMembersWithUnknownSymbolType = 0x00000200L

        /// <summary> A symbol info has invalid changed iec type - ERRORMSG: usually external data types with unsynced symbol types. </summary>
        , ErrPublishedSymbolWithInvalidChangedIecType = 0x00000400L

        /// <summary> A symbol type has no member - WARNING: still compilable; but symbol type could be deleted. </summary>
        , ErrSymbolTypeWithoutMembers = 0x00000800L

        /// <summary> An unsupported variable property (e.g. constant) has been set - WARNING: compilable; but value will not be changed. </summary>
        , ErrUnsupportedPropertyType = 0x00001000L

        /// <summary> Symbol will not be published since enough symbols for this PLC are available. </summary>
        , ErrHiddenSymbol = 0x00002000L

        /// <summary> Enum with unsupported base type - WARNING: compilable; but enum value will not be changed. </summary>
        , WrnEnumWithUnsupportedBaseType = 0x00004000L

        /// <summary> A mapped alarm group has been deleted - ERRORMSG - Fatal: comilation is not possible anymore. </summary>
        , ErrAlarmGroupNotFound = 0x000008000L

        /// <summary> An alarm with non OPC UA Standard acknowledge method has been found - WARNING: compilable </summary>
        , WrnAlarmWithNonOPCUAStandardAcknowledgeMethod = 0x00010000L

        /// <summary> Export of condition ids failed at compilation time. </summary>
        , ErrExportConditionIdsFailed = 0x00020000L

        /// <summary> Warning: A variable of type STRING that is published as type string, the value will be published encoded in UTF-8. </summary>
        , WrnVariablesOfTypeStringArePublishedWithoutUTF8Support = 0x00040000L

        /// <summary> All known messages. </summary>
        , All = 0x000007FFL
            | ErrSymbolTypeNotFound
            | ErrPOUNotFound
            | ErrVariableNotFound
            | WrnSymbolTypeWithoutMembers
            | InfSymbolTypeWithMissingMembers
            | ErrSymbolTypeWithUnknownMembers
            | ErrSymbolTypeMembersWithChangedIecType
            | ErrPublishedSymbolWithChangedIecType
            | ErrSymbolTypeMembersWithUnknownIecType
            | ErrSymbolTypeMembersWithUnknownSymbolType
            | ErrPublishedSymbolWithInvalidChangedIecType
            | ErrSymbolTypeWithoutMembers
            | ErrUnsupportedPropertyType
            | ErrHiddenSymbol
            | WrnEnumWithUnsupportedBaseType
            | ErrAlarmGroupNotFound
            | WrnAlarmWithNonOPCUAStandardAcknowledgeMethod
            | ErrExportConditionIdsFailed
            | WrnVariablesOfTypeStringArePublishedWithoutUTF8Support
    }
}
