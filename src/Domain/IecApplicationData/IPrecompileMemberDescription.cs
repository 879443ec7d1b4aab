namespace ELREVIA.IecSymbolPublishing.Domain.IecApplicationData
{
    using System.Collections.Generic;

    /// <summary>
    /// Represents the Type description of an non atomic variable, a structure member, or a function block member
    /// in the locale precompile data as provided by <see cref="IecSymbolCollectorService"/>.
    /// </summary>
    public interface IPrecompileMemberDescription
    {
        /// <summary>
        /// Gets the name of the member.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the sub-elements of the member's type declaration, if the member is a structure or a function block; null otherwise.
        /// </summary>
        IEnumerable<IPrecompileMemberDescription> BaseTypeMembers { get; }

        /// <summary>
        /// Gets the type information of the described member.
        /// </summary>
        IecTypeInfo IecType { get; }
    }
}
