using System;
using System.Collections.Generic;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;

namespace ELREVIA.IecSymbolPublishing.Domain.IecApplicationData
{
    /// <summary>
    /// Common base for compiler information on a type or variable, from which a symbol set entry is
    /// created.
    /// </summary>
    public abstract class PrecompileInfoItem : IPrecompileMemberDescription
    {
        public string Name { get; internal set; } = String.Empty;
        public string FullPath { get; internal set; } = String.Empty;
        public string Comment { get; internal set; } = String.Empty;

        protected PrecompileInfoItem(PrecompileInfoVariable[] children, IecTypeInfo typeInfo, IEnumerable<IPrecompileMemberDescription> baseTypeElements)
        {
            // Children must not be null, an empty array is allowed; base type members and the type
            // info are taken as given.
            Children = children ?? throw new ArgumentNullException(nameof(children));
            BaseTypeMembers = baseTypeElements;
            IecType = typeInfo;
        }

        public IEnumerable<PrecompileInfoVariable> Children { get; }
        public IEnumerable<IPrecompileMemberDescription> BaseTypeMembers { get; }
        public IecTypeInfo IecType { get; }

        /// <summary>
        /// Create a symbol node configuration element from this info element.
        /// </summary>
        /// <param name="id">the configuration id of this symbol element.</param>
        /// <returns>a symbol set item</returns>
        internal abstract IecSymbolSetItem CreateItemFrom(int id);


        public string GetDefaultSymbolName()
        {
            // Throws if IecType is null; IsTypeValid reports that case.
            return IecType.GetDefaultSymbolName();
        }

        /// <summary>
        /// A simple method to check if there is a member identified by the given string in the basetype members; if there is the member it self is returned
        /// </summary>
        /// <param name="str">the string to search for this should be a valid identifier in the language</param>
        /// <returns>null if the given string isn't a valid base type member or if the member doesn't exists in the base type</returns>
        public IPrecompileMemberDescription GetBaseTypeMember(string str)
        {
            // Throws if BaseTypeMembers is null, since the constructor does not check it.
            foreach (IPrecompileMemberDescription baseMem in this.BaseTypeMembers)
            {
                //it is ok here to use case insensitive search
                if (baseMem.Name.Equals(str, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    // The first case-insensitive match wins; later members with the same name are
                    // never returned.
                    return baseMem;
                }
            }
            return null;
        }

        /// <summary>
        /// Checks that all needed elements are present in here for the type to be usable, returns false is that isn't the case.
        /// </summary>
        /// <returns>true if the type is ok</returns>

        internal bool IsTypeValid()
        {
            if (this.IecType == null)
            {
                return false;
            }
            // A user-defined type is usable only when the id of its base signature is known.
            if (this.IecType.IsUserdefType)
            {
                if (this.IecType.BaseIecTypeSignatureId == null)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// A simple data structure for keeping track of all data types in an application
    /// </summary>
    public class AvailableDataTypeSet
    {
        public AvailableDataTypeSet() { }

        /// <summary>
        /// Returns the live list, not a copy, so later AddItems calls show up in earlier results.
        /// </summary>
        internal IEnumerable<PrecompileInfoSignature> All()
        {
            return AvailableDataTypes;
        }

        internal void AddItems(IEnumerable<PrecompileInfoSignature> items)
        {
            // Duplicates are kept; nothing checks whether a signature is already present.
            AvailableDataTypes.AddRange(items);
        }

        private List<PrecompileInfoSignature> AvailableDataTypes { get; set; } = new List<PrecompileInfoSignature>();
    }

    /// <summary>
    /// Cache for a signature with all available information
    /// </summary>
    sealed class PrecompileInfoSignature : PrecompileInfoItem, IEquatable<PrecompileInfoSignature>
    {
        public PrecompileInfoSignature(IecPrecompileSignatureId precompileId, PrecompileInfoVariable[] children, IEnumerable<IPrecompileMemberDescription> baseTypeElements, IecTypeInfo iecTypeInfo) : base(children, iecTypeInfo, baseTypeElements)
        {
            PrecompileId = precompileId;
        }

        internal IecPrecompileSignatureId PrecompileId { get; set; }

        /// <summary>
        /// Equality and hash rest only on PrecompileId, so entries for the same signature with
        /// different children or paths count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as PrecompileInfoSignature);
        }

        public bool Equals(PrecompileInfoSignature other)
        {
            return other != null &&
                   EqualityComparer<IecPrecompileSignatureId>.Default.Equals(PrecompileId, other.PrecompileId);
        }

        public override int GetHashCode()
        {
            return 79211562 + EqualityComparer<IecPrecompileSignatureId>.Default.GetHashCode(PrecompileId);
        }

        public override string ToString()
        {
            return "PrecompileInfoSignature: " + FullPath;
        }

        /// <summary>
        /// The id passed in becomes the configuration id of the new user type entry.
        /// </summary>
        internal override IecSymbolSetItem CreateItemFrom(int id)
        {
            return new UserDefTypeSymbolSetItem(this.PrecompileId, id, FullPath, IecType, Comment);
        }
    }

    /// <summary>
    /// A class containing all interesting information about a variable gathered from the compiler
    /// </summary>
    public sealed class PrecompileInfoVariable : PrecompileInfoItem, IEquatable<PrecompileInfoVariable>
    {
        public PrecompileInfoVariable(IecPrecompileVariableId precompileId, PrecompileInfoVariable[] children, IEnumerable<IPrecompileMemberDescription> baseTypeElements, IecTypeInfo iecTypeInfo) : base(children, iecTypeInfo, baseTypeElements)
        {
            this.PrecompileId = precompileId;
        }

        public IecPrecompileVariableId PrecompileId { get; }

        public override bool Equals(object obj)
        {
            return Equals(obj as PrecompileInfoVariable);
        }

        /// <summary>
        /// Two variables count as equal when their variable ids match, whatever their path, comment
        /// or children.
        /// </summary>
        public bool Equals(PrecompileInfoVariable other)
        {
            return other != null &&
                EqualityComparer<IecPrecompileVariableId>.Default.Equals(this.PrecompileId, other.PrecompileId);
        }

        public override int GetHashCode()
        {
            return 79211562 + EqualityComparer<IecPrecompileVariableId>.Default.GetHashCode(this.PrecompileId);
        }

        public override string ToString()
        {
            return "PrecompileInfoVariable: " + this.FullPath;
        }

        /// <summary>
        /// Creates the variable entry with the given configuration id and the current path, type
        /// and comment.
        /// </summary>
        internal override IecSymbolSetItem CreateItemFrom(int id)
        {
            return new VariableSymbolSetItem(this.PrecompileId, id, this.FullPath, IecType, Comment);
        }
    }
}
