/*
 * Builds and searches a tree-table of precompile items grouped under three category roots: the
 * owning application, the libraries and the pool. Fill creates each root and converts its items
 * into nodes through CreateNodesFromItems, which descends into children via CreateChildNode. It
 * then registers the roots on the underlying model. The lookups by signature id or variable id
 * walk these roots under the sentinel depth first and stop at the first match. Column width
 * handling starts only once SetTreeTableView has run; before that, SetColumnsWidths does nothing.
 */
using _3S.ElreVia.Controls.Controls;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.UI.Renderer;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    internal class IecPrecompileSetTreeTableModel : AbstractTreeTableModel, ITableModelSupportsAdjustColumnWidths
    {
        /// <summary>
        /// The only column index for which TreeNodeWithName.GetValue returns the node name.
        /// </summary>
        internal const int COLUMNIDX_NAME = 0;

        internal IecPrecompileSetTreeTableModel() : this(true)
        {
        }

        /// <summary>
        /// Derived models pass false so they can add their own column instead of this one.
        /// </summary>
        protected IecPrecompileSetTreeTableModel(bool bAddColumn)
        {
            if (bAddColumn)
            {
                UnderlyingModel.AddColumn(Strings.ttv_PrecompileSets_ColumnHeader, HorizontalAlignment.Left, new ViewNodeDisplayTextRenderer(false), TextBoxTreeTableViewEditor.TextBox, true);
            }
        }


        /// <summary>
        /// Roots are added in the order application, libraries, pool, and the Find methods search
        /// them in that same order.
        /// </summary>
        internal void Fill(IEnumerable<PrecompileInfoItem> appItems, IEnumerable<PrecompileInfoItem> poolItems,
            List<KeyValuePair<string, List<PrecompileInfoItem>>> libItems, System.Guid owningAppGuid)
        {
            var appName = APEnvironment.LMServiceProvider.LanguageModelProviderService.GetApplicationNameByGuid(owningAppGuid);
            var appRootNode = new TreeNodeWithName { Name = appName, IsCategoryNode = true };
            appRootNode.AddChildren(CreateNodesFromItems(appItems, appRootNode).ToList());
            UnderlyingModel.AddRootNode(appRootNode);

            var libsRootNode = new TreeNodeWithName { Name = Strings.Node_Libraries, IsCategoryNode = true };
            // The library overload is chosen here, giving one library-id node per key with that
            // key's items beneath it.
            libsRootNode.AddChildren(CreateNodesFromItems(libItems, libsRootNode).ToList());
            UnderlyingModel.AddRootNode(libsRootNode);

            var poolRootNode = new TreeNodeWithName { Name = Strings.Node_Pool, IsCategoryNode = true };
            poolRootNode.AddChildren(CreateNodesFromItems(poolItems, poolRootNode).ToList());
            UnderlyingModel.AddRootNode(poolRootNode);
        }

        /// <summary>
        /// The returned top-level nodes are not yet attached to rootNode; the caller attaches them
        /// with AddChildren, which also sets their Parent again. Their subtrees, however, are
        /// already fully built.
        /// </summary>
        internal virtual IEnumerable<IecPrecompileSetNode> CreateNodesFromItems(IEnumerable<PrecompileInfoItem> items, TreeNodeWithName rootNode)
        {
            List<IecPrecompileSetNode> result = new List<IecPrecompileSetNode>();

            foreach (var item in items)
            {
                var newNode = CreateNodeFromPrecompileInfo(rootNode, item);
                foreach (PrecompileInfoItem child in item.Children)
                {
                    CreateChildNode(newNode, child);
                }

                result.Add(newNode);
            }

            return result;
        }


        /// <summary>
        /// Each library node carries a null item, so its FullPath and IecType are empty. The
        /// entry's list binds to the virtual IEnumerable overload, so a derived override also
        /// shapes library contents.
        /// </summary>
        internal IEnumerable<IecPrecompileSetNode> CreateNodesFromItems(List<KeyValuePair<string, List<PrecompileInfoItem>>> libItems, TreeNodeWithName libsRootNode)
        {
            List<IecPrecompileSetNode> result = new List<IecPrecompileSetNode>();
            foreach (var libItemEntry in libItems)
            {
                IecPrecompileSetNode newNode = new IecPrecompileSetNode(null) { Name = libItemEntry.Key, IsLibraryIdNode = true, Parent = libsRootNode };
                newNode.AddChildren(CreateNodesFromItems(libItemEntry.Value, newNode).ToList());

                result.Add(newNode);
            }

            return result;
        }


        /// <summary>
        /// The node is attached to its parent only after its whole subtree is built. Below the
        /// first level, every child is cast to PrecompileInfoVariable by the foreach, so any other
        /// type throws InvalidCastException.
        /// </summary>
        internal virtual void CreateChildNode(IecPrecompileSetNode parent, PrecompileInfoItem child)
        {
            IecPrecompileSetNode node = CreateNodeFromPrecompileInfo(parent, child);
            foreach (PrecompileInfoVariable grandChild in child.Children)
            {
                CreateChildNode(node, grandChild);
            }

            parent.AddChild(node);
        }


        internal IecPrecompileSetNode CreateNodeFromPrecompileInfo(TreeNodeWithName parent, PrecompileInfoItem precompileItem)
        {
            // Parent is set here and set again by AddChild when the node is attached.
            IecPrecompileSetNode node = new IecPrecompileSetNode(precompileItem) { Name = precompileItem.Name, Parent = parent };
            return node;
        }


        internal void Clear()
        {
            UnderlyingModel.ClearRootNodes();
        }


        /// <summary>
        /// Pre-order depth-first search. A node matches when its item is a PrecompileInfoSignature
        /// whose id equals signId, and a match returns at once without searching below it.
        /// Otherwise the children are searched in index order, and the first hit ends the loop. A
        /// null rootNode yields null.
        /// </summary>
        private IecPrecompileSetNode FindTopLevelNode(TreeNodeWithName rootNode, IecPrecompileSignatureId signId)
        {
            IecPrecompileSetNode wantedNode = null;
            IecPrecompileSetNode isTypeNode = rootNode as IecPrecompileSetNode;
            PrecompileInfoSignature typeItem = isTypeNode?.PrecompileItem as PrecompileInfoSignature;


            if (null != typeItem && signId.Equals(typeItem.PrecompileId))   // both tell iec program with same name
            {
                return isTypeNode;                                
            }

            // inner node (non-type)
            if (null != rootNode)
            {
                // walk through all children
                int nChildren = rootNode.ChildCount;
                bool bFound = false;
                int k = 0;
                while (!bFound && k < nChildren)
                {
                    // `as` gives null for a child of another type; the recursive call then returns
                    // null and the loop moves on.
                    TreeNodeWithName child = rootNode.GetChild(k) as TreeNodeWithName;
                    wantedNode = FindTopLevelNode(child, signId);
                    bFound = null != wantedNode;
                    if (!bFound)
                    {
                        k++;
                    }
                }
            }

            return wantedNode;
        }

        /// <summary>
        /// Because roots are searched in order, an id present in both application and pool resolves
        /// to the application node. Returns null when nothing matches.
        /// </summary>
        internal IecPrecompileSetNode FindTopLevelNode(IecPrecompileSignatureId signId)
        {
            IecPrecompileSetNode wantedNode = null;

            int nCategories = Sentinel.ChildCount;
            bool bFound = false;
            int i = 0;
            while (!bFound && i < nCategories)
            {
                TreeNodeWithName rootNode = Sentinel.GetChild(i) as TreeNodeWithName;
                wantedNode = FindTopLevelNode(rootNode, signId);

                bFound = null != wantedNode;
                if (!bFound)
                {
                    i++;
                }
            }

            return wantedNode;
        }


        /// <summary>
        /// Same pre-order search as the signature lookup, but it matches nodes whose item is a
        /// PrecompileInfoVariable with an equal id.
        /// </summary>
        private IecPrecompileSetNode FindNode(TreeNodeWithName rootNode, IecPrecompileVariableId varId)
        {
            IecPrecompileSetNode wantedNode = null;
            IecPrecompileSetNode isSignatureNode = rootNode as IecPrecompileSetNode;
            PrecompileInfoVariable typeItem = isSignatureNode?.PrecompileItem as PrecompileInfoVariable;


            if (null != typeItem && varId.Equals(typeItem.PrecompileId))   // both tell iec program with same name
            {
                return isSignatureNode;                            
            }

            // inner node (non-type)
            if (null != rootNode)
            {
                // walk through all children
                int nChildren = rootNode.ChildCount;
                bool bFound = false;
                int k = 0;
                while (!bFound && k < nChildren)
                {
                    TreeNodeWithName child = rootNode.GetChild(k) as TreeNodeWithName;
                    wantedNode = FindNode(child, varId);
                    bFound = null != wantedNode;
                    if (!bFound)
                    {
                        k++;
                    }
                }
            }

            return wantedNode;
        }

        /// <summary>
        /// Returns the first matching variable node across the roots in order, or null.
        /// </summary>
        internal IecPrecompileSetNode FindNode(IecPrecompileVariableId varId)
        {
            IecPrecompileSetNode wantedNode = null;

            int nCategories = Sentinel.ChildCount;
            bool bFound = false;
            int i = 0;
            while (!bFound && i < nCategories)
            {
                TreeNodeWithName rootNode = Sentinel.GetChild(i) as TreeNodeWithName;
                wantedNode = FindNode(rootNode, varId);

                bFound = null != wantedNode;
                if (!bFound)
                {
                    i++;
                }
            }

            return wantedNode;
        }

        public void SetTreeTableView(TreeTableView ttv)
        {
            // The width array has one entry, matching the single column. Widths are applied
            // immediately and again on each later SetColumnsWidths call.
            _columnWidthAdjuster = new ColumnWidthAdjuster(ttv, new int[] { 93 });
            _columnWidthAdjuster.SetColumnsWidths();
        }

        public void SetColumnsWidths()
        {
            // Does nothing until SetTreeTableView has created the adjuster.
            _columnWidthAdjuster?.SetColumnsWidths();
        }

        private ColumnWidthAdjuster _columnWidthAdjuster;
    }
}
