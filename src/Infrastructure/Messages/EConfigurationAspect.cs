namespace ELREVIA.IecSymbolPublishing.Infrastructure.Messages
{
    /// <summary>
    /// The configuration aspects which are read during the datatype integrity check.
    /// </summary>
    public enum EConfigurationAspect : byte
    {
        /// <summary>
        /// Byte-backed with implicit values 0 to 3, so inserting a member shifts the values of all
        /// later ones.
        /// </summary>
        None
        , SymbolSet
        , DataTypeSet
        , AlarmGroup
    }
}
