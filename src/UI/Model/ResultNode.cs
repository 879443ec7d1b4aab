/*
 * Represents one row of the publishing result tree, wrapping a PublishedSymbol. Its cells show the
 * symbol path with a kind icon, the total symbol count and the symbol type. AddChild builds the
 * tree and sets each child's Parent. The type cell becomes a navigating link to the data-type set
 * editor when the data-type set holds a user-defined type of that name; otherwise it is plain
 * text. The link provider is created on first request and reused afterwards. No cell can be
 * edited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Drawing;

using _3S.ElreVia.Controls.Controls;

using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Domain.SymbolCounting;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    /// <summary>
    /// The debugger shows each node by its symbol path.
    /// </summary>
    [DebuggerDisplay("{_publishedSymbol.PathToSymbol}")]
    public class ResultNode : ITreeTableNode
    {
        private static readonly Image IMAGE_VAR = Bitmap.FromHicon(Icons.VarSmall.Handle);
        private static readonly Image IMAGE_ARR = Bitmap.FromHicon(Icons.ArraySmall.Handle);
        private static readonly Image IMAGE_DUT = Bitmap.FromHicon(Icons.DUT.Handle);

        internal const int COLUMNIDX_SYMBOLNAME     = 0;
        internal const int COLUMNIDX_COUNTSYMBOLS   = 1;
        internal const int COLUMNIDX_SYMBOLTYPE     = 2;

        private readonly PublishedSymbol _publishedSymbol;

        /// <summary>
        /// Stays null until the first AddChild; ChildCount, GetChild and GetIndex treat null as no
        /// children.
        /// </summary>
        private List<ResultNode> _children;

        private readonly IViewListenerSupportsNavigation _viewListener;

        /// <summary>
        /// Caches the link provider so repeated GetValue calls return the same object.
        /// </summary>
        private LinkLabelNavigationContentProvider _llnContentProviderSymbolType;

	    private readonly UserDefDataTypeEntry _userDefDataTypeEntry;

	    internal ResultNode(bool isRoot, PublishedSymbol publishedSymbol, IViewListenerSupportsNavigation viewListener, IecDataTypeSet iecDataTypeSet)
        {
            IsRootNode = isRoot;
            _publishedSymbol = publishedSymbol;

            _viewListener = viewListener;
	        // The type is looked up once by symbol-type name; a null result makes the type column
	        // plain text for the node's lifetime.
	        _userDefDataTypeEntry = iecDataTypeSet.TryGetDataTypeByName(publishedSymbol.SymbolType);
        }

        internal void AddChild(ResultNode child)
        {
            if (_children == null)
            {
                _children = new List<ResultNode>();
            }

            _children.Add(child);

            // The child's parent is set here, so nodes added through AddChild always know their
            // parent.
            child.Parent = this;
        }

        internal bool IsRootNode { get; }

	    private Image GetImage()
	    {
	        switch (_publishedSymbol.KindOfSymbol)
	        {
	            case EKindOfSymbol.Variable:     return IMAGE_VAR;
	            case EKindOfSymbol.Array:        return IMAGE_ARR;
	            case EKindOfSymbol.DataType:     return IMAGE_DUT;
                // Symbol kinds other than the three listed get no icon.
                default:                         return null;
	        }
	    }

        #region ITreeTableNode Members

        public int ChildCount => _children?.Count ?? 0;

        public ITreeTableNode GetChild(int nIndex)
        {
            // A null list or an index past the end returns null instead of throwing.
            if (_children == null || nIndex >= _children.Count)
            {
                return null;
            }

            return _children[nIndex];
        }

        public int GetIndex(ITreeTableNode node)
        {
            // Nodes that are not ResultNode instances, or a node without children, give -1.
            if (_children == null || !(node is ResultNode child))
            {
                return -1;
            }

            return _children.IndexOf(child);
        }

        public object GetValue(int nColumnIndex)
        {
            switch (nColumnIndex)
            {
                case COLUMNIDX_SYMBOLNAME:  return new IconLabelTreeTableViewCellData(GetImage(), _publishedSymbol.PathToSymbol);
                // "N0" adds group separators and no decimals; under an English culture, 12345
                // becomes "12,345".
                case COLUMNIDX_COUNTSYMBOLS: return _publishedSymbol.TotalSymbols.ToString("N0");
			    // For a symbol type "MyType" not found in the set, the cell is the string
			    // "MyType". If the type is found, the first call builds the link provider and
			    // later calls return the cached one.
			    case COLUMNIDX_SYMBOLTYPE:   return _userDefDataTypeEntry == null
                                 ? _publishedSymbol.SymbolType
                                 : _llnContentProviderSymbolType
                                   ?? (_llnContentProviderSymbolType = new LinkLabelNavigationContentProvider(_viewListener,
                                                                                                              EEditorPosition.Result,
                                                                                                              nColumnIndex,
		                                                                                                      EEditorPosition.DataTypeSet,
                                                                                                              _userDefDataTypeEntry,
		                                                                                                      true));
            }

            // Column indexes beyond the three known ones show empty text.
            return string.Empty;
        }

        public bool HasChildren => ChildCount != 0;

        public bool IsEditable(int nColumnIndex)
        {
            return false;
        }

        public ITreeTableNode Parent { get; set; }

        public void SetValue(int nColumnIndex, object value)
        {
        }

        public void SwapChildren(int nIndex1, int nIndex2)
        {
        }

        #endregion
    }
}
