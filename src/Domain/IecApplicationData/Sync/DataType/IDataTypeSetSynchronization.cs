namespace ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.DataType
{
    /// <summary> Interface for the synchronisation of an entry of a data type set. </summary>
    public interface IDataTypeSetSynchronization : ISynchronization
    {
    }
}
