using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using _3S.ElreVia.Controls.Controls;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.UI.Renderer;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    /// <summary>
    /// Table model for the published data type set; columns are symbol type, members (details
    /// button) and data type, with text filtering, hints and proportional column widths.
    /// </summary>
    public class IecDataTypeSetTreeTableModel : SortableTreeTableModel, ITreeTableModelSupportsFilter, ITableModelSupportsAdjustColumnWidths, ITableModelProvidesHint
    {
        /// <summary>
        /// Predicate for FindNode; it gets each root node with its position among the root nodes.
        /// </summary>
        internal delegate bool GenericDataTypeNodeFindingAction(IecDataTypeNode node, int iIndex);

        /// <summary>
        /// Highest column index searched by the filter: the data type column (index 2).
        /// </summary>
        private const int COLUMNIDX_MAX = 2;

        private IViewListenerSupportsFilter _viewListener;
        private readonly TreeTableModelFilterHelper _treeTableModelFilterHelper;
        private ColumnWidthAdjuster _columnWidthAdjuster;

        internal IecDataTypeSetTreeTableModel(IModelListenerSupportsFilter filterSupportingModelListener)
        {
            // The filter helper must exist before the columns are added, because the renderers
            // are registered with it while the columns are created.
            _treeTableModelFilterHelper = new TreeTableModelFilterHelper(UnderlyingModel, this, filterSupportingModelListener);

            // The column order must match the column indices used by IecDataTypeSetNode and
            // IecDataTypeSetNodeComparer (0 symbol type, 1 members, 2 data type).
            UnderlyingModel.AddColumn(Strings.ttv_SymbolType_ColumnHeader, HorizontalAlignment.Left, _treeTableModelFilterHelper.RegisterRenderer(new HighlightningLabelTreeTableViewRenderer(false)), TextBoxTreeTableViewEditor.TextBox, true);
            UnderlyingModel.AddColumn(Strings.ttv_DataTypeMembers_ColumnHeader, HorizontalAlignment.Left, new DetailsButtonRenderer(), TextBoxTreeTableViewEditor.TextBox, false);
            // Editable only so that the link of the data type can be clicked in the editor.
            UnderlyingModel.AddColumn(Strings.ttv_DataType_ColumnHeader, HorizontalAlignment.Left, _treeTableModelFilterHelper.RegisterRenderer(new MultiLinkLabelTreeTableViewRenderer()), MultiLinkLabelTreeTableViewRendererEditor.Editor, true);

            _treeTableModelFilterHelper.PassRelevantFilterColumnsToRenderers();
        }

        /// <summary>
        /// Rebuilds the rows through the filter helper and then sorts again, because the new nodes
        /// arrive unsorted.
        /// </summary>
        internal void Refresh(IEnumerable<IecDataTypeNode> nodes)
        {
            _treeTableModelFilterHelper.Refresh(nodes);
            ReSort();
        }

        /// <summary>
        /// Enumerates the data type nodes among the shown root nodes; rows hidden by the filter are
        /// not included.
        /// </summary>
        internal IEnumerable<IecDataTypeNode> RootNodes
        {
            get
            {
                int iCountRootNodes = UnderlyingModel.Sentinel.ChildCount;
                for (int i = 0; i < iCountRootNodes; i++)
                {
                    if (UnderlyingModel.Sentinel.GetChild(i) is IecDataTypeNode node)
                        yield return node;
                }
            }
        }

        /// <summary>
        /// Returns the first root node for which the action returns true, or null.
        /// </summary>
        internal IecDataTypeNode FindNode(GenericDataTypeNodeFindingAction action)
        {
            int iCurrentIndex = -1;
            return RootNodes.FirstOrDefault(node => action(node, ++iCurrentIndex));
        }

        /// <summary>
        /// Finds the node by the id of its data type entry.
        /// </summary>
        internal IecDataTypeNode FindNode(int iId)
        {
            return FindNode((node, iIndex) => iId == node.Id);
        }

        /// <summary>
        /// Finds the node by the symbol type of its data type entry.
        /// </summary>
        internal IecDataTypeNode FindNode(string stSymbolType)
        {
            return FindNode((node, iIndex) => stSymbolType == node.DataTypeEntry.SymbolType);
        }

        protected override System.Collections.IComparer CreateComparer(int nColumn, bool bAscending)
        {
            return new IecDataTypeSetNodeComparer(nColumn, bAscending);
        }

        public void SetViewListener(IViewListenerSupportsFilter viewListenerSupportsFilter)
        {
            _viewListener = viewListenerSupportsFilter;
        }

        /// <summary>
        /// Default filter columns come from the stored options, falling back to all columns.
        /// </summary>
        public uint GetDefaultFilterColumns()
        {
            return (uint)OptionsHelper.GetFilterColumns(EDataTypeSetFilter.All);
        }

        public void StoreFilterColumns(uint uiFilter)
        {
            OptionsHelper.SetFilterColumns((EDataTypeSetFilter)uiFilter);
        }

        public uint NoneValue { get { return (uint)EDataTypeSetFilter.None; } }

        public uint AllValue { get { return (uint)EDataTypeSetFilter.All; } }

        public int MaxColumnIndex { get { return COLUMNIDX_MAX; } }

        public IEnumerable<uint> FilterValues
        {
            get { return System.Enum.GetValues(typeof(EDataTypeSetFilter)).Cast<uint>(); }
        }

        public string GetFilterColumnName(uint uiFilter)
        {
            switch ((EDataTypeSetFilter)uiFilter)
            {
                case EDataTypeSetFilter.SymbolType: return Strings.ttv_SymbolType_ColumnHeader;
                case EDataTypeSetFilter.IecType: return Strings.ttv_DataType_ColumnHeader;
                case EDataTypeSetFilter.All: return Strings.MenuCommandAll;
                case EDataTypeSetFilter.None: return Strings.MenuCommandNone;
                default: return string.Empty;
            }
        }

        public IEnumerable<FilterMenuCommand> CreateFilterCommands(IEnumerable<uint> filter)
        {
            return _treeTableModelFilterHelper.CreateFilterCommands(filter);
        }

        public FilterMenuCommand CreateFilterCommand(uint uiFilter, string stFilterName)
        {
            return new DataTypeSetFilterMenuCommand(stFilterName, (EDataTypeSetFilter)uiFilter, _viewListener, this);
        }

        public uint FilterColumns
        {
            get { return _treeTableModelFilterHelper.FilterColumns; }
            set { _treeTableModelFilterHelper.FilterColumns = value; }
        }

        public IEnumerable<uint> GetFilterColumns(uint uiFilterColumns)
        {
            return _treeTableModelFilterHelper.GetFilterColumns(uiFilterColumns);
        }

        public string GetFilterColumnsDescription(uint uiFilterColumns)
        {
            return _treeTableModelFilterHelper.GetFilterColumnsDescription(uiFilterColumns);
        }

        public void SetFilter(string stFilter)
        {
            _treeTableModelFilterHelper.SetFilter(stFilter);
        }

        public override void SetTreeTableView(TreeTableView ttv)
        {
            base.SetTreeTableView(ttv);

            // One relative width per column in column order; the members column only holds the
            // details button.
            _columnWidthAdjuster = new ColumnWidthAdjuster(ttv, new[] { 45, 8, 44 });
            _columnWidthAdjuster.SetColumnsWidths();
        }

        public void SetColumnsWidths()
        {
            // The adjuster exists only after a view is attached, so calls before that do nothing.
            _columnWidthAdjuster?.SetColumnsWidths();
        }

        public IEnumerable<ITreeTableNodeSupportsSynchronize> GetNodesWithHint()
        {
            return RootNodes.Where(node => HintSeverityHelper.IsSeverityAvailable(node.HintSeverity));
        }

        /// <summary>
        /// Draws the details button into the image area of the members column, where a click opens the members
        /// (DataTypeControlEventListener); only types with members that can be opened get it.
        /// </summary>
        private sealed class DetailsButtonRenderer : LabelTreeTableViewRenderer
        {
            internal DetailsButtonRenderer() : base(false)
            {
            }

            public override void DrawCell(TreeTableViewNode node, int nModelColumnIndex, Graphics g)
            {
                base.DrawCell(node, nModelColumnIndex, g);
                IecDataTypeSetNode setNode = node.View.GetModelNode(node) as IecDataTypeSetNode;
                if (setNode != null && !(setNode is InvalidDataTypeSetNode) && (setNode.DataTypeEntry as UserDefDataTypeEntry)?.HasChildren == true)
                {
                    Rectangle button = node.GetBounds(nModelColumnIndex, CellBoundsPortion.Image);
                    ControlPaint.DrawButton(g, button, ButtonState.Normal);
                    TextRenderer.DrawText(g, "...", node.View.Font, button, SystemColors.ControlText, TextFormatFlags.HorizontalCenter | TextFormatFlags.Bottom);
                }
            }
        }
    }
}
