/*
 * Describes a published IEC type through two IecPrecompileType values, the original type and its
 * base type, plus array, enum, user-defined and IsDummyOriginalIecType flags, all archived under
 * their DefaultSerialization names. Display and export names come from the original type:
 * UserReadableName decorates it for display, and GetDefaultSymbolName escapes user-defined names.
 * Equality uses IsArray and both types, while Matches compares only the original type, so an array
 * info and its element info match but are not equal. The enum check resolves the original
 * signature through IecLanguageModelService to reject certain base types.
 */
using System;
using System.Collections.Generic;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing;

namespace ELREVIA.IecSymbolPublishing.Domain.IecApplicationData
{
    [TypeGuid("{49024F35-79FD-4141-9400-33CE135A766A}")]
    [StorageVersion("4.1.0.0")]
    public sealed class IecTypeInfo : GenericObject2, IEquatable<IecTypeInfo>
    {
        #region Construction
        public IecTypeInfo() { }

        public IecTypeInfo(Boolean isUserdef, Boolean isArray, Boolean bIsEnum, Boolean bIsDummyOriginalIecType, IecPrecompileType originalType, IecPrecompileType baseType)
        {
            IsUserdefType = isUserdef;
            IsArray = isArray;
            IsEnum = bIsEnum;
            IsDummyOriginalIecType = bIsDummyOriginalIecType;
            OriginalIecType = originalType;
            BaseIecType = baseType;
        }
        #endregion

        #region Public Properties
        [DefaultSerialization("IsArray"), StorageVersion("4.1.0.0"),
        DefaultDuplication, StorageDefaultValue(false)]
        public Boolean IsArray { get; private set; } = false;

        [DefaultSerialization("IsEnum"), StorageVersion("4.1.0.0"),
        DefaultDuplication, StorageDefaultValue(false)]
        public Boolean IsEnum { get; private set; } = false;

        [DefaultSerialization("IsUserdefType"), StorageVersion("4.1.0.0"),
        DefaultDuplication, StorageDefaultValue(false)]
        public Boolean IsUserdefType { get; private set; } = false;

        [DefaultSerialization("OriginalIecType"), StorageVersion("4.1.0.0"),
        DefaultDuplication, StorageDefaultValue(null)]
        public IecPrecompileType OriginalIecType { get; private set; }

        [DefaultSerialization("IsDummyOriginalIecType"), StorageVersion("4.1.0.0"),
        DefaultDuplication, StorageDefaultValue(false)]
        internal Boolean IsDummyOriginalIecType { get; private set; }

        public String OriginalIecTypeName => OriginalIecType.Name;
        public IecPrecompileSignatureId OriginalIecTypeSignatureId => OriginalIecType.SignatureId;

        [DefaultSerialization("BaseIecType"), StorageVersion("4.1.0.0"),
        DefaultDuplication, StorageDefaultValue(null)]
        public IecPrecompileType BaseIecType { get; private set; }

        public String BaseIecTypeName => BaseIecType.Name;
        public IecPrecompileSignatureId BaseIecTypeSignatureId => BaseIecType.SignatureId;

        public String UserReadableName
        {
            get
            {
                // Example: an array of "Counter" whose signature id has an empty ApplicationGuid
                // and LibraryId "Lib" gives "ARRAY[] OF Counter [Lib]". With an empty LibraryId it
                // gives "ARRAY[] OF Counter [POOL]".
                String stUserReadableName = OriginalIecTypeName;
                if (IsArray)
                    stUserReadableName = "ARRAY[] OF " + stUserReadableName;
                // The IsDummyOriginalIecType case returns here, so it never gets a library suffix.
                if (IsDummyOriginalIecType)
                    return stUserReadableName + " (" + Strings.Unknown + ")";
                if (OriginalIecTypeSignatureId != null && OriginalIecTypeSignatureId.ApplicationGuid == Guid.Empty)
                {
                    if (String.IsNullOrEmpty(OriginalIecTypeSignatureId.LibraryId))
                        stUserReadableName += " [POOL]";
                    else
                        stUserReadableName += " [" + OriginalIecTypeSignatureId.LibraryId + "]";
                }
                return stUserReadableName;
            }
        }

        public Boolean IsAlias
        {
            get {
                // True when base and original differ under IecPrecompileType equality, so names
                // that differ only in letter case do not make an alias.
                return !EqualityComparer<IecPrecompileType>.Default.Equals(BaseIecType, OriginalIecType);
            }
        }
        #endregion

        #region Public
        /// <summary>
        /// User-defined names go through Utilities.EscapedIdentifier, and other names are returned
        /// unchanged.
        /// </summary>
        public String GetDefaultSymbolName()
        {
            return IsUserdefType == false
                ? OriginalIecTypeName
                : Utilities.EscapedIdentifier(OriginalIecTypeName);
        }

        /// <summary>
        /// Ignores IsArray and BaseIecType, unlike Equals; IecDataTypeSet uses it to find existing
        /// entries for a type.
        /// </summary>
        internal Boolean Matches(IecTypeInfo other)
        {
            return this.OriginalIecType.Equals(other.OriginalIecType);
        }

        /// <summary>
        /// The properties return struct copies, but both calls reach the shared signature id
        /// objects, so the rename still takes effect; name-only types are untouched.
        /// </summary>
        internal void Rename(String stNewName)
        {
            BaseIecType.Rename(stNewName);
            OriginalIecType.Rename(stNewName);
        }

        /// <summary>
        /// Array info becomes a new copy with IsArray false and everything else kept. Non-array
        /// info returns this same instance, not a copy.
        /// </summary>
        public IecTypeInfo GetBaseTypeInfo()
        {
            return IsArray
                ? new IecTypeInfo(IsUserdefType, false, IsEnum, IsDummyOriginalIecType, OriginalIecType, BaseIecType)
                : this;
        }
        #endregion

        #region Overrides
        public override String ToString()
        {
            return UserReadableName;
        }

        public override Boolean Equals(Object obj)
        {
            return Equals(obj as IecTypeInfo);
        }

        public Boolean Equals(IecTypeInfo other)
        {
            // IsEnum, IsUserdefType and IsDummyOriginalIecType take no part in equality or in
            // GetHashCode.
            return other != null &&
                   this.IsArray == other.IsArray &&
                   this.OriginalIecType.Equals(other.OriginalIecType) &&
                   this.BaseIecType.Equals(other.BaseIecType);
        }

        public override Int32 GetHashCode()
        {
            return
                ((unchecked(160832056 * -1521134295) +
                IsArray.GetHashCode()) * -1521134295 +
                OriginalIecType.GetHashCode()) * -1521134295 +
                BaseIecType.GetHashCode();
        }
        #endregion

        #region EnumSupport
        private static Boolean IsUnsupportedEnumBaseType(TypeClass tcBaseType)
        {
            return tcBaseType == TypeClass.DWord ||
                   tcBaseType == TypeClass.LWord ||
                   tcBaseType == TypeClass.LInt ||
                   tcBaseType == TypeClass.UDInt ||
                   tcBaseType == TypeClass.ULInt;
        }

        /// <summary>
        /// Returns true, with stEnumBaseType set to the base type's text, only for an enum whose
        /// first signature element is an IEnumType2 with a DWord, LWord, LInt, UDInt or ULInt base.
        /// A non-enum, a missing signature or an empty All yields false.
        /// </summary>
        internal Boolean HasInvalidEnumBaseType(out String stEnumBaseType)
        {
            stEnumBaseType = null;
            if (!this.IsEnum)
                return false;

            var sign = IecLanguageModelService.Instance.SignatureForId(OriginalIecTypeSignatureId);
            if (sign == null)
                return false;

            if (sign.All.Length == 0)
                return false;

            if (sign.All[0].Type is IEnumType2 eT2 && IsUnsupportedEnumBaseType(eT2.BaseType.Class))
            {
                stEnumBaseType = eT2.BaseType.ToString();
                return true;
            }

            return false;
        }
        #endregion
    }
}
