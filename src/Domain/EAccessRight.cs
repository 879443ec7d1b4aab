namespace ELREVIA.IecSymbolPublishing.Domain
{
    using _3S.ElreVia.Core;
    using _3S.ElreVia.Core.Components;
    using _3S.ElreVia.Core.Objects;

    /// <summary>
    /// Enumeration containing all available access rights.
    /// </summary>
    [TypeGuidAttribute("{888F0C75-F718-4773-BCAB-AA93730A29F0}")]
    [StorageVersionAttribute("4.1.0.0")]
    public enum EAccessRight
    {
        /// <summary>
        /// No access:  The user has no right to read or write the objects.
        /// </summary>
        None = 0
        ,
        /// <summary>
        /// Read:       The user has the right to read objects.
        /// </summary>
        Read = 1
        ,
        /// <summary>
        /// Write:      The user has the right to write objects.
        /// </summary>
        Write = 2
        ,
        /// <summary>
        /// Read/Write: The user has the right to read and write objects.
        /// </summary>
        ReadWrite = Read | Write
    }
}
