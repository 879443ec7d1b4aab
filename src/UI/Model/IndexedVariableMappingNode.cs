namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    /// <summary>
    /// Represents unique identifiable <see cref="VariableMappingNode"/>, where index represents the row in the view.
    /// </summary>
    public struct IndexedVariableMappingNode
    {
        public IndexedVariableMappingNode(int index, VariableMappingNode node)
        {
            Index = index;
            MappingNode = node;
        }

        public int Index { get; }

        public VariableMappingNode MappingNode { get; }
    }
}
