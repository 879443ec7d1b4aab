/*
 * Abstract archived base for one entry of a data type set. It pairs an internal Id with the IEC
 * type it describes and the symbol type name it is published under, and subclasses decide
 * validity, with a message, through IsValid.
 */
using System;
using System.Diagnostics;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;

namespace ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing
{
    [DebuggerDisplay("Id = {Id}, IecType = {IecType}, SymbolType = {SymbolType}")]
    [TypeGuid("{9E11D86A-8F58-45B0-8B9D-AF146E46415A}")]
    [StorageVersion("4.1.0.0")]
    public abstract class IecDataTypeEntry : GenericObject2
    {
        #region Properties
        /// <summary>
        /// IecDataTypeSet assigns this from its shared counter, which starts at 1, so the stored
        /// default 0 is not one of its ids.
        /// </summary>
        [DefaultSerialization("Id"), StorageVersion("4.1.0.0"),
        DefaultDuplication, StorageDefaultValue(0)]
        internal Int32 Id { get; set; }

        [DefaultSerialization("IecType"), StorageVersion("4.1.0.0"),
        DefaultDuplication, StorageDefaultValue(null)]
        public IecTypeInfo IecType { get; set; } = null;

        [DefaultSerialization("SymbolType"), StorageVersion("4.1.0.0"),
        DefaultDuplication, StorageDefaultValue("")]
        public String SymbolType { get; set; } = String.Empty;
        #endregion

        internal abstract bool IsValid(out IMessage message);

    }
}
