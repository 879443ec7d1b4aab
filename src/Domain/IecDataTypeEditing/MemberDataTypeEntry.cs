/*
 * Stores one member of a user-defined data type in a data type set. It holds the signature id of
 * the declaring POU, the parent entry id, a Checked flag, the exported and original names, and the
 * access rights. The attributes control how the framework stores and duplicates each value.
 * Duplicate builds a copy by hand instead. IsValid reports an error when the declaring signature
 * can no longer be found in the language model.
 */
using System.Diagnostics;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;

namespace ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing
{
    /// <summary>
    /// Represents a member of a user defined data type.
    /// </summary>
    [TypeGuid("{DDF889A7-4541-421B-90C3-0E717ECA243D}")]
    [StorageVersion("4.1.0.0")]
    [DebuggerDisplay("Id = {Id}, IecType = {IecType}, SymbolType = {SymbolType}, ParentId = {ParentId}, Checked = {Checked}, NameExported = {NameExported}")]
    public sealed class MemberDataTypeEntry : IecDataTypeEntry
    {
        /// <summary>
        /// This is null for entries created through the parameterless constructor until storage
        /// fills it in.
        /// </summary>
        [DefaultDuplication(DuplicationMethod.Clone)]
        [DefaultSerialization("DeclaringPrecompileId")]
        [StorageDefaultValue(null)]
        [StorageVersion("4.1.0.0")]
        public IecPrecompileSignatureId DeclaringPrecompileId { get; private set; }

        [DefaultDuplication(DuplicationMethod.Deep)]
        [DefaultSerialization("ParentId")]
        [StorageDefaultValue(default(int))]
        [StorageVersion("4.1.0.0")]
        public int ParentId { get; internal set; }

        /// <summary>
        /// IecDataTypeSetValidatorService warns about a type when none of its member entries has
        /// this flag set.
        /// </summary>
        [DefaultDuplication(DuplicationMethod.Deep)]
        [DefaultSerialization("Checked")]
        [StorageDefaultValue(default(bool))]
        [StorageVersion("4.1.0.0")]
        public bool Checked { get; internal set; }

        /// <summary>
        /// This reads through IecType, so it depends on type info having been assigned.
        /// </summary>
        internal bool IsUserDefType => IecType.IsUserdefType;

        /// <summary>
        /// The validator looks up member data types by the member's SymbolType, while
        /// UserDefDataTypeEntry.AllMemberIdentifiers collects this exported name.
        /// </summary>
        [DefaultDuplication(DuplicationMethod.Deep)]
        [DefaultSerialization("NameExported")]
        [StorageDefaultValue("")]
        [StorageVersion("4.1.0.0")]
        public string NameExported { get; internal set; } = string.Empty;

        [DefaultDuplication(DuplicationMethod.Deep)]
        [DefaultSerialization("Name")]
        [StorageDefaultValue("")]
        [StorageVersion("4.1.0.0")]
        public string Name { get; internal set; } = string.Empty;

        [DefaultDuplication(DuplicationMethod.Deep)]
        [DefaultSerialization("AccessRights")]
        [StorageDefaultValue(EAccessRight.Read)]
        [StorageVersion("4.1.0.0")]
        public EAccessRight AccessRights { get; set; } = EAccessRight.Read;

        public MemberDataTypeEntry() { }

        /// <summary>
        /// Members created with a declaring signature start as ReadWrite. The parameterless
        /// constructor and the storage default both give Read.
        /// </summary>
        internal MemberDataTypeEntry(IecPrecompileSignatureId precompileId)
        {
            DeclaringPrecompileId = precompileId;
            AccessRights = EAccessRight.ReadWrite;
        }

        /// <summary>
        /// When the lookup fails, the error sits in the IecType column of this entry's row. If
        /// DeclaringPrecompileId is null, the POU name is formatted as empty. When the entry is
        /// valid, message stays null.
        /// </summary>
        internal override bool IsValid(out IMessage message)
        {
            message = null;
            bool valid = true;

            if (IecLanguageModelService.Instance.SignatureForId(DeclaringPrecompileId) == null)
            {
                valid = false;

                var messagePosition = PositionCalculator.Instance.CalculatePosition(
                    EConfigurationAspect.DataTypeSet, Id,
                    EEditorPosition.DataTypeSet, EEditorSubPosition.IecType);

                message = new IecSymbolPublishingMessage(
                    EMessageId.ErrPOUNotFound, string.Format(Strings.InvalidPOU_Error, DeclaringPrecompileId?.POUName),
                    messagePosition, Severity.Error);
            }

            return valid;
        }

        /// <summary>
        /// The copy keeps the same Id and assigns the same DeclaringPrecompileId and IecType values
        /// rather than cloning them. The constructor sets AccessRights to ReadWrite, but the
        /// initializer overwrites it with the source's value. A Read member therefore stays Read in
        /// the copy.
        /// </summary>
        internal MemberDataTypeEntry Duplicate()
        {
            return new MemberDataTypeEntry(DeclaringPrecompileId)
            {
                ParentId = ParentId,
                Checked = Checked,
                NameExported = NameExported,
                Name = Name,
                Id = Id,
                IecType = IecType,
                SymbolType = SymbolType,
                AccessRights = AccessRights
            };
        }
    }
}
