/*
 * Defines the stored form of one published symbol, with its path, IEC type, comment, id and access
 * rights, and checks whether that symbol is still valid. CreateNodeFrom fetches the application's
 * precompile set and passes it to the subclass's IsValid. Subclasses can build their checks from
 * IsValidSymbolType and IsValidPath, which report errors with editor positions computed from Id. A
 * valid item becomes an IecSymbolSetNode. An invalid one becomes an InvalidSymbolSetNode that
 * carries the combined message ids of its errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;

using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Model;
using ELREVIA.IecSymbolPublishing.UI.Presenter;


namespace ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration
{
    /// <summary>
    /// Base class for the entries of a symbol set; subclasses decide validity, checksum matching
    /// and the signature they depend on.
    /// </summary>
    public abstract class IecSymbolSetItem : GenericObject2
    {
        [DefaultDuplication(DuplicationMethod.Skip)]
        [DefaultSerialization("SymbolType")]
        [StorageVersion("4.1.0.0")]
        [StorageDefaultValue(null)]
        public string SymbolType { get; set; } = string.Empty;

        [DefaultDuplication(DuplicationMethod.Skip)]
        [DefaultSerialization("FullPath")]
        [StorageVersion("4.1.0.0")]
        [StorageDefaultValue(null)]
        public string FullPath { get; internal set; } = string.Empty;

        [DefaultDuplication(DuplicationMethod.Skip)]
        [DefaultSerialization("Comment")]
        [StorageVersion("4.1.0.0")]
        [StorageDefaultValue(null)]
        public string Comment { get; internal set; } = string.Empty;

        protected IecSymbolSetItem()
        {
            // Required for deserialization
        }

        /// <summary>
        /// Every item built through this constructor starts with read-write access, while
        /// deserialized items take their stored value, defaulting to None.
        /// </summary>
        protected IecSymbolSetItem(int id, string fullPath, IecTypeInfo iecType, string comment)
        {
            Id = id;
            FullPath = fullPath;
            IecType = iecType;
            Comment = comment;
            AccessRights = EAccessRight.ReadWrite;
        }

        /// <summary>
        /// Id feeds PositionCalculator, so error messages for this item point at its row in the
        /// symbol set editor.
        /// </summary>
        [DefaultDuplication(DuplicationMethod.Skip)]
        [DefaultSerialization("Id")]
        [StorageVersion("4.1.0.0")]
        [StorageDefaultValue(-1)]
        internal int Id { get; set; }

        [DefaultDuplication(DuplicationMethod.Skip)]
        [DefaultSerialization("Name")]
        [StorageVersion("4.1.0.0")]
        [StorageDefaultValue(null)]
        internal string Name
        {
            get;
            set;
        }

        [DefaultDuplication(DuplicationMethod.Skip)]
        [DefaultSerialization("IecType")]
        [StorageVersion("4.1.0.0")]
        [StorageDefaultValue(null)]
        public IecTypeInfo IecType { get; internal set; }

        [DefaultDuplication(DuplicationMethod.Skip)]
        [DefaultSerialization("AccessRights")]
        [StorageVersion("4.1.0.0")]
        [StorageDefaultValue(EAccessRight.None)]
        public EAccessRight AccessRights { get; set; }
        

        /// <summary>
        /// Throws if IecType is null, which can happen for an item deserialized without a stored
        /// type.
        /// </summary>
        public bool IsUserDefType 
        {
            get { return this.IecType.IsUserdefType; }
        }

        public string UserdefTypeClassStringRepresentation
        {
            get
            {
                // With no original signature id there is nothing to look up, so the result is null
                // rather than an empty string.
                if (IecType.OriginalIecTypeSignatureId == null)
                {
                    return null;
                }

                // The signature can be missing from the language model, for example after the type
                // was removed, and this also yields null.
                ISignature sig = IecLanguageModelService.Instance.SignatureForId(IecType.OriginalIecTypeSignatureId);
                if (sig == null)
                {
                    return null;
                }

                return Utilities.GetStringRepresentation(sig);
            }
        }

        /// <summary>
        /// Callers get a node in either case; validity only decides which node class is used and
        /// which message id it carries.
        /// </summary>
        internal IecSymbolSetNode CreateNodeFrom(IecSymbolSet symbolSet, IecDataTypeSet typeSet, IAPEnvironmentFacade apEnvironmentFacade, ISymbolPublishingUndoRedoPerformer symbolPublishingUndoRedoPerformer, IViewListenerSupportsNavigation viewListener)
        {
            // The precompile set may be null, and IsValidPath then treats the path as valid.
            ILMPreCompileSet appPrecom = APEnvironment.LMServiceProvider.PreCompileService.GetPreCompileSet(apEnvironmentFacade.GetApplicationGuid());
            IEnumerable<IMessage> errorMessages;
            if (IsValid(typeSet, appPrecom, out errorMessages))
            {
                return new IecSymbolSetNode(this, symbolSet, typeSet, EMessageId.None, apEnvironmentFacade, symbolPublishingUndoRedoPerformer, viewListener);
            }
            else
            {
                EMessageId messageId = EMessageId.None;
                // Messages that are not IecSymbolPublishingMessage add nothing to the combined id.
                foreach (IMessage message in errorMessages)
                {
                    IecSymbolPublishingMessage error = message as IecSymbolPublishingMessage;
                    if (error != null)
                    {
                        // Ids are merged with bitwise OR, so a missing type plus a missing
                        // variable give a value with both ids' bits set.
                        messageId |= error.MessageId;
                    }
                }
                return new InvalidSymbolSetNode(this, symbolSet, typeSet, messageId, apEnvironmentFacade, symbolPublishingUndoRedoPerformer, viewListener);
            }
        }

        /// <summary>
        /// Leaves message null on success; on failure it holds one error positioned at this item's
        /// SymbolType cell.
        /// </summary>
        protected bool IsValidSymbolType(IecDataTypeSet iecDataTypeSet, out IMessage message)
        {
            message = null;
            if (!IsUserDefType)
            {
                // always true for primitive types
                return true;
            }

            // Enumerations are accepted without consulting the data type set.
            if (IecType.IsEnum)
            {
                return true;
            }

            // Other user-defined types must exist in the data type set under the name in
            // SymbolType.
            var foundType = iecDataTypeSet.ContainsDataType(SymbolType);
            if (!foundType)
            {
                long pos = PositionCalculator.Instance.CalculatePosition(EConfigurationAspect.SymbolSet, this.Id, EEditorPosition.SymbolSet, EEditorSubPosition.SymbolType);
                message = new IecSymbolPublishingMessage(EMessageId.ErrSymbolTypeNotFound, string.Format(Strings.SymbolTypeNotFound_Error, SymbolType), pos, Severity.Error);
            }

            return foundType;
        }

        /// <summary>
        /// Unlike IsValidSymbolType, this appends to a caller-owned list, so several checks can
        /// collect into one list.
        /// </summary>
        internal bool IsValidPath(ILMPreCompileSet appPrecom, List<IMessage> lstErrorMessages)
        {
            if (appPrecom == null)
            {
                // If no precompile is available there are probably graphical errors and the config can't be checked
                return true;
            }

            // Only the first identifier match for FullPath is considered.
            var identifierInfo = APEnvironment.LMServiceProvider.PreCompileSmartCodingService.GetIdentifierInfo(appPrecom, appPrecom.ApplicationGuid, FullPath)
                                                                                                                .FirstOrDefault();
            // If the lookup finds nothing, identifierInfo is null and every null-conditional
            // yields null, so the path counts as invalid; resolving to any of signature, variable,
            // type or scope is enough to be valid.
            bool bValid = identifierInfo?.Signature != null
                       || identifierInfo?.Variable != null
                       || identifierInfo?.Type != null
                       || identifierInfo?.Scope != null;

            if (!bValid)
            {
                long pos = PositionCalculator.Instance.CalculatePosition(EConfigurationAspect.SymbolSet, this.Id, EEditorPosition.SymbolSet, EEditorSubPosition.PublishedSymbol);
                lstErrorMessages.Add(new IecSymbolPublishingMessage(EMessageId.ErrVariableNotFound, String.Format(Strings.InvalidFullPath_Error, this.FullPath), pos, Severity.Error));
            }

            return bValid;
        }

        internal abstract bool IsValid(IecDataTypeSet iecDataTypeSet, ILMPreCompileSet appPrecom, out IEnumerable<IMessage> errorMessages);
        internal abstract bool MatchesChecksum(uint uiChecksum);

        internal abstract ISignature GetRelevantSignature();
    }
}
