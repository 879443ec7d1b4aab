/*
 * Defines the six-column sortable table model for symbol set nodes, wiring each column's renderer
 * and editor, text filtering, column widths and the list of rows that carry hints. Columns are
 * added in the order of the index constants. Most renderers are registered with a filter helper
 * that also handles refresh and filter commands. Column widths are applied only once a view is
 * attached.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using _3S.ElreVia.Controls.Controls;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.AccessRights;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using ELREVIA.IecSymbolPublishing.UI.Renderer;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    public class IecSymbolSetTreeTableModel : SortableTreeTableModel, ITreeTableModelSupportsFilter, ITableModelSupportsAdjustColumnWidths, ITableModelProvidesHint
    {
        private IViewListenerSupportsFilter _viewListener;
        private readonly TreeTableModelFilterHelper _treeTableModelFilterHelper;
        private ColumnWidthAdjuster _columnWidthAdjuster;

        /// <summary>
        /// Column indexes must match the order of the AddColumn calls in the constructor, because
        /// nodes, the comparer and the filter mapping all switch on these values.
        /// </summary>
        internal const int COLUMNIDX_NAME = 0;
        internal const int COLUMNIDX_FULLPATH = 1;
        internal const int COLUMNIDX_IECTYPE = 2;
        internal const int COLUMNIDX_SYMBOLTYPE = 3;
        internal const int COLUMNIDX_ACCESSRIGHTS = 4;
        internal const int COLUMNIDX_COMMENT = 5;

        /// <summary>
        /// Highest column index, reported through MaxColumnIndex; it must follow whichever column
        /// is added last.
        /// </summary>
        private const int COLUMNIDX_MAX = COLUMNIDX_COMMENT; 

        internal IecSymbolSetTreeTableModel(IModelListenerSupportsFilter filterSupportingModelListener)
        {
            // The filter helper is created first because every later AddColumn registers its
            // renderer with it.
            _treeTableModelFilterHelper = new TreeTableModelFilterHelper(UnderlyingModel, this, filterSupportingModelListener);

            UnderlyingModel.AddColumn(Strings.ttv_SymbolName_ColumnHeader, HorizontalAlignment.Left, _treeTableModelFilterHelper.RegisterRenderer(new MultiLinkLabelTreeTableViewRenderer()), TextBoxEditorSupportsLinkLabelControlContentProvider.Instance, true);
            UnderlyingModel.AddColumn(Strings.ttv_FullPath_ColumnHeader, HorizontalAlignment.Left, _treeTableModelFilterHelper.RegisterRenderer(new MultiLinkLabelTreeTableViewRenderer()), MultiLinkLabelTreeTableViewRendererEditor.Editor, false);
            UnderlyingModel.AddColumn(Strings.ttv_IecType_ColumnHeader, HorizontalAlignment.Left, _treeTableModelFilterHelper.RegisterRenderer(new MultiLinkLabelTreeTableViewRenderer()), MultiLinkLabelTreeTableViewRendererEditor.Editor, false);
            // The symbol type and comment renderers draw an extra symbol that nodes switch on
            // through IsToDrawAdditionalSymbol: a dropdown marker and a multi-line marker.
            UnderlyingModel.AddColumn(Strings.ttv_SymbolType_ColumnHeader, HorizontalAlignment.Left, _treeTableModelFilterHelper.RegisterRenderer(new MultiLinkLabelTreeTableViewRendererWithAdditionalSymbol(Bitmap.FromHicon(Icons.OpenDropdown.Handle))), LinkLabelAndButtonTreeTableViewRendererEditor.Editor, true);
            // The access rights renderer is not registered with the filter helper, which matches
            // nodes giving this column no filter bit.
            UnderlyingModel.AddColumn(Strings.ttv_AccessRights_ColumnHeader, HorizontalAlignment.Left, new AccessRightsTreeTableViewRenderer(false), new AccessRightsTreeTableViewEditor(), true);
            UnderlyingModel.AddColumn(Strings.ttv_Comment_ColumnHeader, HorizontalAlignment.Left, _treeTableModelFilterHelper.RegisterRenderer(new MultiLinkLabelTreeTableViewRendererWithAdditionalSymbol(Bitmap.FromHicon(Icons.MultiLineHint.Handle))), TextBoxTreeTableViewEditor.TextBox, false);

            // Runs after all columns exist, so that each registered renderer learns which columns
            // take part in filtering.
            _treeTableModelFilterHelper.PassRelevantFilterColumnsToRenderers();
        }

        /// <summary>
        /// Nodes are passed to the filter helper before ReSort restores the current sort order.
        /// </summary>
        internal void Refresh(IEnumerable<IecSymbolSetNode> nodes)
        {
            _treeTableModelFilterHelper.Refresh(nodes);
            this.ReSort();
        } 

        /// <summary>
        /// Lazily yields the top-level children that are symbol set nodes and skips any other kind.
        /// </summary>
        internal IEnumerable<IecSymbolSetNode> RootNodes
        {
            get
            {
                int iCountRootNodes = UnderlyingModel.Sentinel.ChildCount;
                for (int i = 0; i < iCountRootNodes; i++)
                {
                    if (UnderlyingModel.Sentinel.GetChild(i) is IecSymbolSetNode node)
                        yield return node;
                }
            }
        }

        protected override System.Collections.IComparer CreateComparer(int nColumn, bool bAscending)
        {
            return new IecSymbolSetNodeComparer(nColumn, bAscending);
        }

        public void SetViewListener(IViewListenerSupportsFilter viewListenerSupportsFilter)
        {
            _viewListener = viewListenerSupportsFilter;
        }

        /// <summary>
        /// Returns the stored filter choice, with all columns as the fallback.
        /// </summary>
        public uint GetDefaultFilterColumns()
        {
            return (uint)OptionsHelper.GetFilterColumns(ESymbolSetFilter.All);
        }

        public void StoreFilterColumns(uint uiFilter)
        {
            OptionsHelper.SetFilterColumns((ESymbolSetFilter)uiFilter);
        }

        public uint NoneValue { get { return (uint)ESymbolSetFilter.None; } }

        public uint AllValue { get { return (uint)ESymbolSetFilter.All; } }

        public int MaxColumnIndex { get { return COLUMNIDX_MAX; } }

        public IEnumerable<uint> FilterValues
        {
            // Cast unboxes each enum value to uint, so this works only while the enum's underlying
            // type is uint.
            get { return System.Enum.GetValues(typeof(ESymbolSetFilter)).Cast<uint>(); }
        }

        public string GetFilterColumnName(uint uiFilter)
        {
            switch ((ESymbolSetFilter)uiFilter)
            {
                case ESymbolSetFilter.Symbol: return Strings.ttv_SymbolName_ColumnHeader;
                case ESymbolSetFilter.FullPath: return Strings.ttv_FullPath_ColumnHeader;
                case ESymbolSetFilter.IecType: return Strings.ttv_IecType_ColumnHeader;
                case ESymbolSetFilter.SymbolType: return Strings.ttv_SymbolType_ColumnHeader;
                case ESymbolSetFilter.Comment: return Strings.ttv_Comment_ColumnHeader;
                case ESymbolSetFilter.All: return Strings.MenuCommandAll;
                case ESymbolSetFilter.None: return Strings.MenuCommandNone;
                default: return string.Empty;
            }
        }

        public IEnumerable<FilterMenuCommand> CreateFilterCommands(IEnumerable<uint> filter)
        {
            return _treeTableModelFilterHelper.CreateFilterCommands(filter);
        }

        /// <summary>
        /// The uint is cast back to the filter enum, and the view listener set through
        /// SetViewListener is passed on; the listener is null until that call.
        /// </summary>
        public FilterMenuCommand CreateFilterCommand(uint uiFilter, string stFilterName)
        {
            return new  SymbolSetFilterMenuCommand(stFilterName, (ESymbolSetFilter)uiFilter, _viewListener, this);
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

            // One width value per column, in column index order; widths are applied right away
            // once the view is known.
            _columnWidthAdjuster = new ColumnWidthAdjuster(ttv, new[] { 8, 16, 17, 20, 14, 22 });
            _columnWidthAdjuster.SetColumnsWidths();
        }

        public void SetColumnsWidths()
        {
            // Does nothing until SetTreeTableView has created the adjuster.
            _columnWidthAdjuster?.SetColumnsWidths();
        }


        public IEnumerable<ITreeTableNodeSupportsSynchronize> GetNodesWithHint()
        {
             // Returns only top-level symbol set nodes whose hint severity the helper counts as
             // present.
             return RootNodes.Where(node=> HintSeverityHelper.IsSeverityAvailable(node.HintSeverity));
        }
    }
}
