/*
 * Identifies an IEC type by a plain name string or by an IecPrecompileSignatureId. Either form is
 * held in the single Data field, which the archive reads and writes under the value name "Data".
 * The factories choose the form, and a given signature wins over the type's text. Name reads
 * whichever form is present. Names compare case-insensitively under the invariant culture,
 * signature ids use their own Equals, and a name never equals a signature id.
 */
using System;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Objects;

namespace ELREVIA.IecSymbolPublishing.Domain.IecApplicationData
{
    [TypeGuid("{636E1F80-E297-4D71-B65D-3BA1B13E7F92}")]
    [StorageVersion("4.1.0.0")]
    public struct IecPrecompileType : IEquatable<IecPrecompileType>, IArchivable3, ICloneable
    {
        #region Data
        /// <summary>
        /// name or SignatureId
        /// </summary>
        private object Data;
        #endregion

        #region Construction
        private IecPrecompileType(String name)
        {
            Data = name;
        }

        private IecPrecompileType(IecPrecompileSignatureId signId)
        {
            Data = signId;
        }

        /// <summary>
        /// Used by Clone to take the stored object as is, so a clone shares the same signature id
        /// instance.
        /// </summary>
        private IecPrecompileType(Object data)
        {
            Data = data;
        }

        #endregion

        #region Public Interface
        /// <summary>
        /// A null sign falls back to type.ToString() as the name, so type must then be non-null.
        /// </summary>
        public static IecPrecompileType FromSignAndType(ISignature sign, IType type)
        {
            return sign != null ? new IecPrecompileType(new IecPrecompileSignatureId(sign)) : 
                new IecPrecompileType(type.ToString());
        }

        internal static IecPrecompileType FromType(IType type)
        {
            return new IecPrecompileType(new IecPrecompileSignatureId(type));
        }

        public String Name
        {
            get { 
                return Data is String 
                    ? (String)Data 
                    : ((IecPrecompileSignatureId)Data).POUName;
            }
        }

        /// <summary>
        /// Only the signature id form is renamed, and a name-only value is left unchanged. Because
        /// Data references a shared id object, the rename is seen by every copy and clone of this
        /// struct.
        /// </summary>
        internal void Rename(String stNewName)
        {
            if (Data is IecPrecompileSignatureId)
                ((IecPrecompileSignatureId)Data).POUName = stNewName;
        }

        public IecPrecompileSignatureId SignatureId
        {
            get
            {
                // Null when the value holds a plain name.
                return Data as IecPrecompileSignatureId;
            }
        }
        #endregion

        #region IArchivable3 Members

        public String[] SerializableValueNames
        {
            get { return s_SerializableValues; }
        }

        public void AfterDeserialize() { }

        public void BeforeSerialize() { }

        public Object Clone()
        {
            return new IecPrecompileType(Data);
        }

        public override Boolean Equals(Object obj)
        {
            if (obj is IecPrecompileType precompType)
                return Equals(precompType);
            return false;
        }

        public Boolean Equals(IecPrecompileType other)
        {
            return EqualsData(Data, other.Data);
        }

        /// <summary>
        /// The same reference, including both null, counts as equal. Null against non-null, or a
        /// string against a signature id, is unequal. For example, "Int" and "INT" are equal names.
        /// </summary>
        private static Boolean EqualsData(Object lhv, Object rhv)
        {
            if (lhv == rhv)
                return true;

            if (lhv == null || rhv == null)
                return false;

            if (lhv.GetType() != rhv.GetType())
                return false;


            if (lhv is IecPrecompileSignatureId && rhv is IecPrecompileSignatureId)
                return ((IecPrecompileSignatureId)lhv).Equals((IecPrecompileSignatureId)rhv);

            if (lhv is String && rhv is String)
                return ((String)lhv).Equals((String)rhv, StringComparison.InvariantCultureIgnoreCase);

            return false;
        }

        public Object GetSerializableValue(String stValueName)
        {
            // Only "Data" is known, and any other name throws ArgumentOutOfRangeException;
            // SetSerializableValue does the same.
            if (stValueName == "Data")
                return Data;
            throw new ArgumentOutOfRangeException(nameof(stValueName));

        }

        public Object GetSerializableValue(String stValueName, IArchiveVersionInfo info, IArchiveReporter reporter)
        {
            return GetSerializableValue(stValueName);

        }

        public String[] GetSerializableValueNames(IArchiveVersionInfo info, IArchiveReporter reporter)
        {
            return SerializableValueNames;

        }

        public void SetSerializableValue(String stValueName, Object value)
        {
            if (stValueName == "Data")
                Data = value;
            else
                throw new ArgumentOutOfRangeException(nameof(stValueName));

        }

        public void SetSerializableValue(String stValueName, Object value, IArchiveReporter reporter)
        {
            SetSerializableValue(stValueName, value);
        }

        public override Int32 GetHashCode()
        {
            // Uses the same case-insensitive comparer as EqualsData so that equal names hash
            // alike. A null Data gives 17*23+1 = 392.
            return (17 * 23) + (Data is String ? StringComparer.InvariantCultureIgnoreCase.GetHashCode((String)Data) : Data != null ? Data.GetHashCode() : 1);
        }

        public override string ToString()
        {
            return Name;
        }
        #endregion

        private readonly static String[] s_SerializableValues = new String[] { "Data" };
    }
}
