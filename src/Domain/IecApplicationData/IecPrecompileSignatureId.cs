/*
 * Identifies a compiled signature by its POU name, library path and application GUID, and also
 * records the signature's ChecksumNoInit when one is available. An id can be built from a
 * signature alone (its precompile set is looked up), from a signature plus a precompile context,
 * or from a type's string form. Equality and hashing use the name without case, plus the library
 * path and the GUID. ChecksumNoInit is left out of both, so ids that differ only in checksum
 * compare equal.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Objects;

namespace ELREVIA.IecSymbolPublishing.Domain.IecApplicationData
{
    /// <summary>
    /// Unique compiled symbol signature ID and name
    /// </summary>
    [TypeGuid("{052EF3D8-7E1A-41A7-9F17-00E2A3B02D56}")]
    [StorageVersion("4.1.0.0")]
    [DebuggerDisplay("IecPrecompileSignatureId: {POUName}")]
    public sealed class IecPrecompileSignatureId : GenericObject2, IEquatable<IecPrecompileSignatureId>
    {
        public static IecPrecompileSignatureId FromSignatureAndContext(ISignature sign, IPreCompileContext preComCon)
        {
            // The context supplies the GUID and library path directly, so no precompile set lookup
            // is needed.
            return new IecPrecompileSignatureId(sign, preComCon.ApplicationGuid, preComCon.LibraryPath);
        }

        /// <summary>
        /// Unique name for a signature - used for usertype comparison to detect an compatibility break
        /// </summary>
        [DefaultDuplication(DuplicationMethod.Shallow)]
        [DefaultSerialization("POUName")]
        [StorageVersion("4.1.0.0")]
        internal string POUName { get; set; } = String.Empty;

        [DefaultDuplication(DuplicationMethod.Shallow)]
        [DefaultSerialization("LibraryId")]
        [StorageVersion("4.1.0.0")]
        internal string LibraryId { get; private set; } = String.Empty;
        private IecPrecompileSignatureId(ISignature sign, Guid application, string libraryId)
        {
            ApplicationGuid = application;
            // The path is converted by VersionFreeLibraryPath before it is stored, so equality
            // compares the converted form, not the raw path.
            LibraryId = APEnvironment.LanguageModelManagerConsolidated.VersionFreeLibraryPath(libraryId);
            Initialize(sign);
        }

        public IecPrecompileSignatureId()
        {
        }

        public IecPrecompileSignatureId(ISignature sign)
        {
            if (sign != null)
            {
                ILMPreCompileSet precompileSet = APEnvironment.LMServiceProvider.PreCompileService.GetPrecompileSetOfSignature(sign);

                // The precompile set may be missing, so it is read with ?. and both fields tolerate
                // a missing set.
                ApplicationGuid = precompileSet?.ApplicationGuid ?? Guid.Empty;
                // With no set, this assigns null over the empty default before the conversion
                // below.
                LibraryId = precompileSet?.LibraryPath;
                LibraryId = APEnvironment.LanguageModelManagerConsolidated.VersionFreeLibraryPath(LibraryId);
            }
            // Initialize also runs when sign is null; POUName then stays empty and ChecksumNoInit
            // stays 0.
            Initialize(sign);
        }

        internal IecPrecompileSignatureId(IType type)
        {
            LibraryId = String.Empty;
            ApplicationGuid = Guid.Empty;
            // Type-based ids carry no library or application, so they equal only ids whose library
            // path and GUID hold these same values.
            ChecksumNoInit = 0;

            if (type != null)
            {
                POUName = type.ToString();
            }
        }

        private void Initialize(ISignature sign)
        {
            if (sign != null)
            {
                POUName = sign.OrgName;
            }

            // Only an ISignature3 supplies a checksum; for other signatures ChecksumNoInit keeps
            // its previous value.
            ISignature3 signature3 = sign as ISignature3;

            if (signature3 != null)
            {
                ChecksumNoInit = signature3.ChecksumNoInit;
            }
        }
        /// <summary>
        /// Unique identifier of the application of the signature
        /// </summary>
        [DefaultDuplication(DuplicationMethod.Shallow)]
        [DefaultSerialization("ApplicationGuid")]
        [StorageVersion("4.1.0.0")]
        internal Guid ApplicationGuid { get; private set; }

        [DefaultDuplication(DuplicationMethod.Shallow)]
        [DefaultSerialization("ChecksumNoInit")]
        [StorageVersion("4.1.0.0")]
        internal uint ChecksumNoInit { get; private set; }

        public override bool Equals(object obj)
        {
            return Equals(obj as IecPrecompileSignatureId);
        }

        public bool Equals(IecPrecompileSignatureId other)
        {
            // POUName is compared ignoring case, but LibraryId is compared with ordinal,
            // case-sensitive string equality.
            return other != null &&
                   POUName.Equals(other.POUName, StringComparison.InvariantCultureIgnoreCase) &&
                   LibraryId == other.LibraryId &&
                   ApplicationGuid.Equals(other.ApplicationGuid);
        }

        public override int GetHashCode()
        {
            // Each field's hash is folded in by multiplying the running value and adding, so field
            // order changes the result.
            int hashCode = -498670766;
            // POUName is hashed without case, matching Equals, so ids differing only in case hash
            // alike.
            hashCode = hashCode * -1521134295 + StringComparer.InvariantCultureIgnoreCase.GetHashCode(POUName);
            // EqualityComparer tolerates a null LibraryId, which can come from a signature whose
            // precompile set was missing.
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(LibraryId);
            hashCode = hashCode * -1521134295 + ApplicationGuid.GetHashCode();
            return hashCode;
        }
    }
}
