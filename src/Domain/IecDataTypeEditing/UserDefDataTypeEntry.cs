/*
 * Stores a top-level user-defined data type in a data type set. It holds the type's IEC type info,
 * a checksum given at construction, and the ids of its member entries. Callers maintain the child
 * id list through AddChildId and RemoveChildId. PrecompileId is derived from the current type
 * info, so UpdateIecTypeInfo also changes which signature the entry refers to. IsValid reports an
 * error when that signature is missing.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;

namespace ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing
{
    /// <summary>
    /// Represents a user defined data type entry in a data type set.
    /// </summary>
    [TypeGuid("{55066AD6-511E-48EB-B8F4-7ABE369973EB}")]
    [StorageVersion("4.1.0.0")]
    [DebuggerDisplay("Id = {Id}, IecType = {IecType}, SymbolType = {SymbolType}, Checksum = {Checksum}")]
    public sealed class UserDefDataTypeEntry : IecDataTypeEntry
    {
        /// <summary>
        /// This is only stored and returned here. No code in this class computes or compares it.
        /// </summary>
        [DefaultDuplication(DuplicationMethod.Deep)]
        [DefaultSerialization("Checksum")]
        [StorageDefaultValue(default(uint))]
        [StorageVersion("4.1.0.0")]
        internal uint Checksum { get; set; }

        /// <summary>
        /// The list does not reject duplicates, so adding the same id twice keeps two copies.
        /// </summary>
        [DefaultDuplication(DuplicationMethod.Clone)]
        [DefaultSerialization("ChildIds")]
        [StorageVersion("4.1.0.0")]
        [StorageDefaultValueEmptyCollection]
        private List<int> _lstChildIds = new List<int>();

        public UserDefDataTypeEntry() { }

        internal UserDefDataTypeEntry(IecTypeInfo iecType, uint checksum)
        {
            IecType = iecType;
            Checksum = checksum;
        }

        internal void UpdateIecTypeInfo(IecTypeInfo iecType)
        {
            IecType = iecType;
        }

        internal void AddChildId(int childId)
        {
            _lstChildIds.Add(childId);
        }

        internal void RemoveChildId(int childId)
        {
            // List.Remove drops only the first occurrence of the id and does nothing if the id is
            // absent.
            _lstChildIds.Remove(childId);
        }

        internal IEnumerable<int> ChildIds => _lstChildIds;

        internal bool HasChildren => ChildIds.Any();

        /// <summary>
        /// Names are compared ignoring case, so "Speed" and "SPEED" on two members collapse into a
        /// single identifier.
        /// </summary>
        internal HashSet<string> AllMemberIdentifiers(IecDataTypeSet dataTypeSet)
        {
            return new HashSet<string>(
                dataTypeSet.GetMemberEntriesFor(this).Select(x => x.NameExported),
                System.StringComparer.OrdinalIgnoreCase
            );
        }

        internal override bool IsValid(out IMessage message)
        {
            message = null;
            bool valid = true;

            if (IecLanguageModelService.Instance.SignatureForId(PrecompileId) == null)
            {
                // When there is no signature id to name, the message falls back to the type's
                // readable name.
                string signName = PrecompileId == null ? IecType.UserReadableName : PrecompileId.POUName;
                valid = false;

                var messagePosition = PositionCalculator.Instance.CalculatePosition(
                    EConfigurationAspect.DataTypeSet, Id,
                    EEditorPosition.DataTypeSet, EEditorSubPosition.IecType);

                message = new IecSymbolPublishingMessage(
                    EMessageId.ErrPOUNotFound, string.Format(Strings.InvalidPOU_Error, signName),
                    messagePosition, Severity.Error);
            }

            return valid;
        }

        /// <summary>
        /// This is null when the type info carries no originating signature id. The validator
        /// treats that case as an unknown IEC type.
        /// </summary>
        public IecPrecompileSignatureId PrecompileId => IecType.OriginalIecTypeSignatureId;
    }
}
