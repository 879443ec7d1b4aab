/*
 * Provides a single shared searcher over the root level of a symbol set model. It returns the
 * first root node that a predicate accepts, or null. The Id overload builds that predicate from
 * SymbolSetItem.Id.
 */
namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    internal class IecSymbolSetTreeTableModelNodeTraverser
    {
        #region Service

        internal static IecSymbolSetTreeTableModelNodeTraverser Instance { get; } = new IecSymbolSetTreeTableModelNodeTraverser();
    	
    	private IecSymbolSetTreeTableModelNodeTraverser()
    	{
    	}

        #endregion

        #region Types

        /// <summary>
        /// The predicate receives the node and its zero-based position among the root nodes.
        /// </summary>
        internal delegate bool GenericSymbolSetNodeFindingAction(IecSymbolSetNode node, int iIndex);

	    #endregion

        #region Methods
    
        internal IecSymbolSetNode FindNode(IecSymbolSetTreeTableModel tableModel, int iId)
        {
            return FindNode(tableModel, (IecSymbolSetNode iecSymbolSetNode, int iIndex) => iId == iecSymbolSetNode.SymbolSetItem.Id);
	    }

	    internal IecSymbolSetNode FindNode(IecSymbolSetTreeTableModel tableModel, GenericSymbolSetNodeFindingAction action)
	    {
	        var iCurrentIndex = -1;
		    // Only root nodes are visited, and each is cast to IecSymbolSetNode, which throws for
		    // any other node type.
		    foreach (IecSymbolSetNode aNode in tableModel.RootNodes)
		    {
		        ++iCurrentIndex;
		        if (action(aNode, iCurrentIndex))
		        {
		            return aNode;
		        }
		    }
		    return null;
	    }

	    #endregion
    }
}
