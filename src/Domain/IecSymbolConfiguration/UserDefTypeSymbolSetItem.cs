/*
 * Describes a published symbol that stands for a user-defined POU type, found through a precompile
 * signature id rather than through a variable. Validation collects messages from three checks:
 * that the signature still exists in the language model, that the path is valid, and that the
 * symbol type is valid. It reports failure if any of them fails. The relevant signature and the
 * static-POU test both look up the signature again on every call.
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
    [DebuggerDisplay("UserDefTypeSymbolSetItem: {FullPath}")]
    [TypeGuid("{7CB44551-9B76-40A7-80F5-2C0E58062DA3}")]
    [StorageVersion("4.1.0.0")]
    public class UserDefTypeSymbolSetItem : IecSymbolSetItem
    {
		/// <summary>
		/// Identifies the POU signature in the language model. It is null in an item made with the
		/// parameterless constructor until storage fills it in.
		/// </summary>
		[DefaultDuplication(DuplicationMethod.Deep)]
		[DefaultSerialization("SignatureId")]
		[StorageVersion("4.1.0.0")]
		[StorageDefaultValue(null)]
		public IecPrecompileSignatureId SignatureId { get; private set; }

		public UserDefTypeSymbolSetItem()
        {
        }

        public UserDefTypeSymbolSetItem(IecPrecompileSignatureId signId, Int32 id, String fullPath, IecTypeInfo iecType, String comment) : base(id, fullPath, iecType, comment)
        {
            SignatureId = signId;
        }

        /// <summary>
        /// Every check always runs, so the user sees all problems at once. The running result sits
        /// to the right of &amp;&amp; so that IsValidPath and IsValidSymbolType are still called
        /// after an earlier failure.
        /// </summary>
        internal override bool IsValid(IecDataTypeSet iecDataTypeSet, ILMPreCompileSet appPrecom, out IEnumerable<IMessage> errorMessages)
        {
            bool isValid = true;

            List<IMessage> foundErrorsOrWarnings = new List<IMessage>();

            if (IecLanguageModelService.Instance.SignatureForId(SignatureId) == null)
            {
                Int64 cPosNumber = PositionCalculator.Instance.CalculatePosition(EConfigurationAspect.SymbolSet, Id, EEditorPosition.SymbolSet, EEditorSubPosition.IecType);
                // The null-conditional keeps the error message buildable even when the item has no
                // signature id.
                foundErrorsOrWarnings.Add(new IecSymbolPublishingMessage(EMessageId.ErrPOUNotFound, String.Format(Strings.InvalidPOU_Error, SignatureId?.POUName), cPosNumber, Severity.Error));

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

        internal Boolean IsStaticPOUType()
        {
            ISignature ipSgn = IecLanguageModelService.Instance.SignatureForId(SignatureId);
            // A signature that cannot be found counts as not static, so no exception is thrown.
            return ipSgn != null && Utilities.IsStaticPOUType(ipSgn);
        }

        /// <summary>
        /// Reports a match for every checksum value, so no checksum can make this item kind fail.
        /// </summary>
        internal override bool MatchesChecksum(uint uiChecksum)
        {
            return true;
        }
        internal override ISignature GetRelevantSignature()
        {
            return IecLanguageModelService.Instance.SignatureForId(SignatureId);
        }
    }
}
