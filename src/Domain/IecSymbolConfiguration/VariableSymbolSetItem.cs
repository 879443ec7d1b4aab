/*
 * Describes a published symbol that stands for a single variable, identified by a precompile
 * variable id. The id holds the declaring POU location and the variable name. Validation follows
 * the same three steps as the other item kinds: the variable must still exist, the path must be
 * valid and the symbol type must be valid. Messages are collected and not returned early. The
 * checksum comparison and the relevant signature both go through the variable's declaration
 * location.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.LanguageModel;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using _3S.ElreVia.Core.Messages;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;

namespace ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration
{
    [DebuggerDisplay("VariableSymbolSetItem: {FullPath}")]
    [TypeGuid("{31DC8496-9150-41A8-B293-46A850261AD4}")]
    [StorageVersion("4.1.0.0")]
    public class VariableSymbolSetItem : IecSymbolSetItem
    {
		/// <summary>
		/// Carries the declaring POU location, which the checksum and signature lookups use, as
		/// well as the name used in messages.
		/// </summary>
		[DefaultDuplication(DuplicationMethod.Deep)]
		[DefaultSerialization("VariableId")]
		[StorageVersion("4.1.0.0")]
		[StorageDefaultValue(null)]
		public IecPrecompileVariableId VariableId { get; private set; }

		public VariableSymbolSetItem()
        {
        }

        public VariableSymbolSetItem(IecPrecompileVariableId varId, Int32 id, String fullPath, IecTypeInfo iecType, String comment) : base(id, fullPath, iecType, comment)
        {
            VariableId = varId;
        }

        /// <summary>
        /// As with the type item, all checks run. Each later check is evaluated before the running
        /// result is combined with &amp;&amp;, so none of them is skipped.
        /// </summary>
        internal override bool IsValid(IecDataTypeSet iecDataTypeSet, ILMPreCompileSet appPrecom, out IEnumerable<IMessage> errorMessages)
        {
            bool isValid = true;

            List<IMessage> foundErrorsOrWarnings = new List<IMessage>();

            if (IecLanguageModelService.Instance.VariableForId(VariableId) == null)
            {
                // The position points at the PublishedSymbol column, so the editor can jump to the
                // cell that holds the missing variable.
                Int64 cPosNumber = PositionCalculator.Instance.CalculatePosition(EConfigurationAspect.SymbolSet, Id, EEditorPosition.SymbolSet, EEditorSubPosition.PublishedSymbol);
                IMessage message = new IecSymbolPublishingMessage(EMessageId.ErrVariableNotFound, String.Format(Strings.InvalidVariable_Error, VariableId.DeclarationLocation.POUName, VariableId.Name), cPosNumber, Severity.Error);
                foundErrorsOrWarnings.Add(message);

                isValid = false;
            }

            isValid = IsValidPath(appPrecom, foundErrorsOrWarnings) && isValid;

            IMessage messageTwo;
            isValid = IsValidSymbolType(iecDataTypeSet, out messageTwo) && isValid;
            if (messageTwo != null)
            {
                foundErrorsOrWarnings.Add(messageTwo);
            }

            errorMessages = foundErrorsOrWarnings;
            return isValid;
        }

        /// <summary>
        /// A missing type is not treated as invalid: the method returns false and the message stays
        /// null. It returns true only when the type's enum base type is unsupported.
        /// </summary>
        internal Boolean HasInvalidEnumBaseType(out IecSymbolPublishingMessage message)
        {
            message = null;
            if (IecType == null)
            {
                return false;
            }

            String stEnumBaseTypeName;
            if (IecType.HasInvalidEnumBaseType(out stEnumBaseTypeName))
            {
                Int64 cPosNumber = PositionCalculator.Instance.CalculatePosition(EConfigurationAspect.SymbolSet, Id, EEditorPosition.SymbolSet, EEditorSubPosition.SymbolType);
                // This is a warning and not an error, so it does not feed into IsValid's result.
                // The message names the POU, the variable and the base type that was found.
                message = new IecSymbolPublishingMessage(EMessageId.WrnEnumWithUnsupportedBaseType, String.Format(Strings.VarWithUnsupportedEnumBaseType_Warning, VariableId.DeclarationLocation.POUName, VariableId.Name, stEnumBaseTypeName), cPosNumber, Severity.Warning);
                return true;
            }
            return false;
        }
        internal override bool MatchesChecksum(uint uiChecksum) 
        {
            // Compares the caller's checksum with the declaration's checksum that excludes initial
            // values. So a change to an initial value alone still matches.
            return VariableId.DeclarationLocation.ChecksumNoInit == uiChecksum;
        }
        internal override ISignature GetRelevantSignature()
        {
            // Looks up the POU that declares the variable, not the signature of the variable's
            // type.
            return IecLanguageModelService.Instance.SignatureForId(VariableId.DeclarationLocation);
        }
    }
}
