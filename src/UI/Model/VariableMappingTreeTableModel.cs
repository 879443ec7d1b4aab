/*
 * Builds a six-column tree table that maps variables to exported symbols. Node storage, filtering
 * and renderer highlighting are handed to a TreeTableModelFilterHelper that wraps the underlying
 * model. The constructor adds the columns in the order of the COLUMNIDX constants, then passes the
 * filter columns to the renderers registered with the helper. Each change to the node set
 * (Refresh, AddNodes, RemoveNodes, RefreshDataTypesAfterSync) ends with ReSort, so the current
 * sort order still holds afterwards. Filter menu commands carry the listener stored by
 * SetViewListener, which stays null until that method is called.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using _3S.ElreVia.Controls.Controls;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.UI.AccessRights;
using ELREVIA.IecSymbolPublishing.UI.Renderer;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    /// <summary>
    /// A TreeTable model with 6 columns.
    /// On top of that, this model supports filtering.
    /// </summary>
    public class VariableMappingTreeTableModel : SortableTreeTableModel, ITreeTableModelSupportsFilter
    {
        /// <summary>
        /// Column positions follow the order in which the constructor adds the columns, so
        /// reordering those AddColumn calls shifts what each constant refers to.
        /// </summary>
        internal const int COLUMNIDX_CHECKED = 0;
        internal const int COLUMNIDX_EXPORTEDNAME = 1;
        internal const int COLUMNIDX_IECNAME = 2;
        internal const int COLUMNIDX_IECTYPE = 3;
        internal const int COLUMNIDX_EXPORTEDTYPE = 4;
        internal const int COLUMNIDX_ACCESSRIGHTS = 5;

        /// <summary>
        /// Equals the access-rights index, the last column, and is reported through MaxColumnIndex.
        /// </summary>
        private const int COLUMNIDX_MAX = 5;

        private IViewListenerSupportsFilter _viewListener;
        private readonly TreeTableModelFilterHelper _treeTableModelFilterHelper;

        internal VariableMappingTreeTableModel(IModelListenerSupportsFilter filterSupportingModelListener, bool bIsStruct)
        {
            // The helper is created before any column because the AddColumn calls below use it to
            // register their highlighting renderers.
            _treeTableModelFilterHelper = new TreeTableModelFilterHelper(UnderlyingModel, this, filterSupportingModelListener);

            UnderlyingModel.AddColumn(Strings.ttv_CheckForExport_ColumnHeader, HorizontalAlignment.Left, CheckBoxTreeTableViewRenderer.CheckBox, CheckBoxTreeTableViewEditor.CheckBox, true);
            UnderlyingModel.AddColumn(Strings.ttv_ExportedName_ColumnHeader, HorizontalAlignment.Left, _treeTableModelFilterHelper.RegisterRenderer(new HighlightningLabelTreeTableViewRenderer(false)),
                                      TextBoxTreeTableViewEditor.TextBox,
                                      true);
            UnderlyingModel.AddColumn(Strings.ttv_IecName_ColumnHeader, HorizontalAlignment.Left, _treeTableModelFilterHelper.RegisterRenderer(new HighlightningIconLabelTreeTableViewRenderer(false)),
                                      TextBoxTreeTableViewEditor.TextBox,
                                      false);
            UnderlyingModel.AddColumn(Strings.ttv_IecType_ColumnHeader, HorizontalAlignment.Left, _treeTableModelFilterHelper.RegisterRenderer(new HighlightningIconLabelTreeTableViewRenderer(false)),
                                      IconTextBoxTreeTableViewEditor.TextBox,
                                      false);
            UnderlyingModel.AddColumn(Strings.ttv_SymbolType_ColumnHeader, HorizontalAlignment.Left, _treeTableModelFilterHelper.RegisterRenderer(new MultiLinkLabelTreeTableViewRendererWithAdditionalSymbol(System.Drawing.Bitmap.FromHicon(Icons.OpenDropdown.Handle))),
                                      new ComboBoxTreeTableViewEditor(), true);
            // The renderer is told whether the mapped type is a struct, and for a struct the final
            // flag is passed as false, matching the IEC name and type columns.
            UnderlyingModel.AddColumn(Strings.ttv_AccessRights_ColumnHeader, HorizontalAlignment.Left,
                                      new AccessRightsTreeTableViewRenderer(bIsStruct), new AccessRightsTreeTableViewEditor(), !bIsStruct);

            // Runs after all columns are added so that every renderer registered above receives
            // the filter columns.
            _treeTableModelFilterHelper.PassRelevantFilterColumnsToRenderers();
        }

        #region ITreeTableModelSupportsFilter

        public void SetViewListener(IViewListenerSupportsFilter viewListenerSupportsFilter)
        {
            _viewListener = viewListenerSupportsFilter;
        }

        public uint GetDefaultFilterColumns()
        {
            // Asks OptionsHelper for the stored filter columns, passing All as the value to use by
            // default.
            return (uint)OptionsHelper.GetFilterColumns(EVariableMappingFilter.All);
        }

        public void StoreFilterColumns(uint uiFilter)
        {
            // The raw uint is cast back to the enum and stored as it is, without checking that it
            // is a defined value.
            OptionsHelper.SetFilterColumns((EVariableMappingFilter)uiFilter);
        }

        public uint NoneValue
        {
            get { return (uint)(EVariableMappingFilter.None); }
        }

        public uint AllValue
        {
            get { return (uint)(EVariableMappingFilter.All); }
        }

        public int MaxColumnIndex
        {
            get { return COLUMNIDX_MAX; }
        }

        public IEnumerable<uint> FilterValues
        {
            get
            {
                // Depends on EVariableMappingFilter having uint as its underlying type, because
                // Cast unboxes each enum value directly to uint.
                return System.Enum.GetValues(typeof(EVariableMappingFilter)).Cast<uint>();
            }
        }

        public string GetFilterColumnName(uint uiFilter)
        {
            // Any value that is not exactly one of the listed members gets an empty name, and All
            // and None get the menu labels rather than a column header.
            switch ((EVariableMappingFilter)uiFilter)
            {
                case EVariableMappingFilter.ExportedName:
                    return Strings.ttv_ExportedName_ColumnHeader;
                case EVariableMappingFilter.IecName:
                    return Strings.ttv_IecName_ColumnHeader;
                case EVariableMappingFilter.DataType:
                    return Strings.ttv_IecType_ColumnHeader;
                case EVariableMappingFilter.ExportedType:
                    return Strings.ttv_SymbolType_ColumnHeader;
                case EVariableMappingFilter.All:
                    return Strings.MenuCommandAll;
                case EVariableMappingFilter.None:
                    return Strings.MenuCommandNone;
                default:
                    return string.Empty;
            }
        }

        public IEnumerable<FilterMenuCommand> CreateFilterCommands(IEnumerable<uint> filter)
        {
            return _treeTableModelFilterHelper.CreateFilterCommands(filter);
        }

        public FilterMenuCommand CreateFilterCommand(uint uiFilter, string stFilterName)
        {
            // The command receives _viewListener as it is now, which is null if SetViewListener
            // has not run yet.
            return new VariableMappingFilterMenuCommand(stFilterName, (EVariableMappingFilter)uiFilter, _viewListener, this);
        }

        public uint FilterColumns
        {
            get
            {
                return _treeTableModelFilterHelper.FilterColumns;
            }

            set
            {
                _treeTableModelFilterHelper.FilterColumns = value;
            }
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

        #endregion // ITreeTableModelSupportsFilter

        internal void Refresh(IEnumerable<VariableMappingNode> nodes)
        {
            // The helper replaces the whole node set, and ReSort then restores the active column
            // order.
            _treeTableModelFilterHelper.Refresh(nodes);

            ReSort();
        }

        internal void AddNodes(IEnumerable<VariableMappingNode> nodes)
        {
            _treeTableModelFilterHelper.AddNodes(nodes);

            ReSort();
        }

        internal void RefreshDataTypesAfterSync()
        {
            // Visits only the direct children of Sentinel and assumes each one is a
            // VariableMappingNode, since the as-cast result is used without a null check.
            for (int nNodeIndex = 0, nNodeCount = Sentinel.ChildCount; nNodeIndex < nNodeCount; ++nNodeIndex)
            {
                (Sentinel.GetChild(nNodeIndex) as VariableMappingNode).RefreshDataTypeAfterSync();
            }

            ReSort();
        }

        internal void RemoveNodes(IEnumerable<MemberDataTypeEntry> memberDataTypeEntriesToRemove)
        {
            // An empty sequence returns at once, skipping both the rebuild and the resort.
            if (memberDataTypeEntriesToRemove.Any())
            {
                // Gathering the ids into a HashSet gives one lookup per node, and duplicate
                // entries collapse into one id.
                HashSet<int> removedIds = new HashSet<int>();

                foreach (MemberDataTypeEntry memberDataTypeEntry in memberDataTypeEntriesToRemove)
                {
                    removedIds.Add(memberDataTypeEntry.Id);
                }

                // Reads the helper's full node list, not only the nodes the filter shows, so
                // hidden nodes are removed too; for example, removing ids 3 and 7 from nodes 1 to
                // 8 keeps six nodes.
                var nodesToKeep = from node in _treeTableModelFilterHelper.AllNodes.Cast<VariableMappingNode>()
                                  where !removedIds.Contains(node.Id)
                                  select node;

                // ToList runs the query before Refresh, so the lazy query is not read while
                // Refresh replaces the nodes it draws from.
                _treeTableModelFilterHelper.Refresh(nodesToKeep.ToList());

                ReSort();
            }
        }

        internal void RaiseChanged(IndexedVariableMappingNode node)
        {
            // The event names Sentinel as the parent, together with the node's stored index and
            // its mapping node.
            RaiseChanged(new TreeTableModelEventArgs(Sentinel, node.Index, node.MappingNode));
        }

        protected override IComparer CreateComparer(int nColumn, bool bAscending)
        {
            // A fresh comparer is built for each sort request from the chosen column and
            // direction.
            return new VariableMappingNodeComparer(nColumn, bAscending);
        }
    }
}
