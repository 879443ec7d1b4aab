using System.Collections.Generic;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Objects;

namespace ELREVIA.IecSymbolPublishing.Domain.IecApplicationData
{
    /// <summary>
    /// Unique compiled symbol variable ID and name
    /// </summary>
    [TypeGuid("{3F6F4C0A-5D84-47A8-8C43-BD06500EA50D}")]
    [StorageVersion("4.1.0.0")]
    public class IecPrecompileVariableId : GenericObject2
    {
        /// <summary>
        /// Name together with the declaring signature id identifies the variable; both feed Equals
        /// and GetHashCode.
        /// </summary>
        public IecPrecompileVariableId(string name, IecPrecompileSignatureId declarationLocation)
        {
            Name = name;
            DeclarationLocation = declarationLocation;
        }
        public IecPrecompileVariableId()
        {
        }

        /// <summary>
        /// Unique name for the variable - used for usertype comparison to detect an compatibility break
        /// </summary>
        [DefaultDuplication(DuplicationMethod.Shallow)]
        [DefaultSerialization("Name")]
        [StorageVersion("4.1.0.0")]
        internal string Name { get; set; }

        /// <summary>
        /// Deep duplication gives a copy its own signature id instead of sharing the instance.
        /// </summary>
        [DefaultDuplication(DuplicationMethod.Deep)]
        [DefaultSerialization("DeclarationLocation")]
        [StorageVersion("4.1.0.0")]
        internal IecPrecompileSignatureId DeclarationLocation { get; private set; }


        public override bool Equals(object obj)
        {
	        // Names compare without case; a null Name throws here, and DeclarationLocation may be
	        // null on both sides and still match.
	        return obj is IecPrecompileVariableId other && Name.Equals(other.Name, 
			        System.StringComparison.InvariantCultureIgnoreCase) && 
		        EqualityComparer<IecPrecompileSignatureId>.Default.Equals(this.DeclarationLocation, 
			        other.DeclarationLocation);
        }

        public override int GetHashCode()
        {
	        int hashCode = -1678343750;
	        // The name hashes without case, matching Equals, so names differing only in case
	        // land in the same hash bucket.
	        hashCode = hashCode * -1521134295 + (Name == null ? 0 : System.StringComparer.InvariantCultureIgnoreCase.GetHashCode(Name));
	        hashCode = hashCode * -1521134295 + EqualityComparer<IecPrecompileSignatureId>.Default.GetHashCode(DeclarationLocation);
	        return hashCode;
        }
    }
}
