/*
 * Forms the base for leaf rows in the data-type set table. Each row wraps one IecDataTypeEntry and
 * the set it belongs to. It reports no children and no editable cells, and returns empty values
 * unless a subclass overrides GetValue. CreateTypeNodesFrom turns every user-defined entry of a
 * set into a node. For each entry it picks the regular or the invalid node type, depending on
 * whether the synchronization helper finds a removal for the entry's signature. Equality and
 * hashing use only the entry Id, so a newly created node equals an older one for the same entry.
 */
using System.Collections.Generic;
using System.Drawing;

using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Core.LanguageModel;

using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    public abstract class IecDataTypeNode : AbstractTreeTableNodeSupportsSynchronize, ITreeTableNode, ITreeTableNodeSupportsFilter,
                                                                                       ITreeTableNodeProvidesIcon
    {
        #region Types

        internal List<IecDataTypeSetNode> Children = new List<IecDataTypeSetNode>();

	    #endregion

        #region Construction and Destruction

        protected IecDataTypeNode(IecDataTypeEntry dtEntry, IecDataTypeSet dataTypeSet)
        {
            DataTypeEntry = dtEntry;
            // SymbolType is read from the entry once here; later changes on the entry do not reach
            // this property unless it is set again.
            SymbolType = dtEntry.SymbolType;
            DataTypeSet = dataTypeSet;
        }
        #endregion

        #region Methods

        internal static IEnumerable<IecDataTypeNode> CreateTypeNodesFrom(IecDataTypeSet typeSet,
                                                                         IAPEnvironmentFacade apEnvironmentFacade,
                                                                         IDataTypeUndoRedoPerformer undoRedoPerformer,
                                                                         IViewListenerSupportsNavigation viewListener)
	    {
		    var nodes = new List<IecDataTypeNode>();
		    // The typed foreach casts each element to UserDefDataTypeEntry and throws
		    // InvalidCastException for any other entry kind.
		    foreach (UserDefDataTypeEntry dtEntry in typeSet.AllDataTypes())
		    {
			    var node = CreateNodeFrom(typeSet, dtEntry, apEnvironmentFacade, undoRedoPerformer, viewListener);
			    nodes.Add(node);
            }
		    return nodes;
	    }

	    private static IecDataTypeNode CreateNodeFrom(IecDataTypeSet dataTypeSet, UserDefDataTypeEntry entry, IAPEnvironmentFacade apEnvironmentFacade, IDataTypeUndoRedoPerformer undoRedoPerformer, IViewListenerSupportsNavigation viewListener)
	    {
		    var signature = IecLanguageModelService.Instance.SignatureForId(entry.PrecompileId);
		    // A signature of null is passed to the helper and to the node as it is. A non-null
		    // removal synchronization selects InvalidDataTypeSetNode, which shows a problem icon
		    // instead of a working row.
		    if (IecDataTypeSetNodeSynchronizationHelper.Instance.GetRemoveSynchronization(entry, signature) == null)
		    {
			    return new IecDataTypeSetNode(entry, dataTypeSet, apEnvironmentFacade, undoRedoPerformer, viewListener) { IecSign = signature };
		    }

		    return new InvalidDataTypeSetNode(entry, dataTypeSet, apEnvironmentFacade, undoRedoPerformer, viewListener) { IecSign = signature };
	    }

	    /// <summary>
	    /// The bitmap is created once from the icon handle and shared by every node as the default
	    /// Image.
	    /// </summary>
	    private static readonly Image IMAGE_USERDEF = Bitmap.FromHicon(Icons.Userdefined.Handle); 
        #endregion

        public abstract Image GetImage(int nColumnIndex);

        #region Properties

        public IecDataTypeEntry DataTypeEntry { get; }

	    public IecDataTypeSet DataTypeSet { get; }

        public Image Image { get; set; } = IMAGE_USERDEF;

        public ISignature IecSign { get; set; }

        /// <summary>
        /// The Id comes from the entry and is the sole key for Equals and GetHashCode.
        /// </summary>
        public int Id => DataTypeEntry.Id;

	    internal string SymbolType { get; set; }

        #endregion

        #region ITreeTableNode Members

        public ITreeTableNode Parent { get; internal set; }

        public ITreeTableModel Model { get; set; }

        /// <summary>
        /// Rows are leaves: GetChild returns null, GetIndex returns -1 and SwapChildren does
        /// nothing.
        /// </summary>
        public int ChildCount => 0;

        public bool HasChildren => false;

        public ITreeTableNode GetChild(int nIndex)
        {
            return null;
        }

        public int GetIndex(ITreeTableNode node)
        {
            return -1;
        }

        public virtual object GetValue(int nColumnIndex)
        {
            return string.Empty;
        }

        public virtual void SetValue(int nColumnIndex, object value)
        {
        }

        public virtual bool IsEditable(int nColumnIndex)
        {
            return false;
        }

        public void SwapChildren(int nIndex1, int nIndex2)
        {
        }

        public override bool Equals(object obj)
        {
            // Two nodes with the same entry Id are equal even when they wrap different entry
            // objects or belong to different sets.
            return obj is IecDataTypeNode aNode && DataTypeEntry.Id == aNode.DataTypeEntry.Id;
        }

        public override int GetHashCode()
        {
            // Equal Ids give equal hashes, which keeps hashing consistent with Equals.
            return -2119957805 * DataTypeEntry.Id.GetHashCode();
        }

        #endregion
    
        #region ITreeTableNodeSupportsFilter Members

        /// <summary>
        /// Column 0 gets the symbol type flag, column 2 the IEC type flag, and other columns are not filtered.
        /// </summary>
        public virtual uint GetTextualFilter(int iColumnIndex)
        {
            // Columns 0 and 2 are the same columns that IecDataTypeSetNodeComparer sorts by.
            switch ( iColumnIndex )
            {
                case 0:  return (uint)EDataTypeSetFilter.SymbolType;
                case 2:  return (uint)EDataTypeSetFilter.IecType;
                default: return (uint)EDataTypeSetFilter.None;
            }
        }

        #endregion
    }
}
