namespace ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.SymbolSet
{
    /// <summary> Interface for the synchronisation of an item of a symbol set. </summary>
    public interface ISymbolSetItemSynchronization : ISynchronization
    {
    }
}
