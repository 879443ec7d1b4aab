using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using _3S.ElreVia.Controls.Controls;
using ELREVIA.IecSymbolPublishing.UI.Renderer;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core;
using _3S.ElreVia.Controls;
using _3S.ElreVia.Core.Options.OptionPage;
using ELREVIA.CommunicationShared;
using ELREVIA.IecSymbolPublishing.Domain.AlarmGroupEditing;

namespace ELREVIA.IecSymbolPublishing.UI.Model.AlarmGroup
{
    /// <summary>
    /// Represents the model for an AlarmGroup list.
    /// </summary>
    public class AlarmGroupSetTreeTableModel : SortableTreeTableModel, ITreeTableModelSupportsFilter, ITableModelSupportsAdjustColumnWidths, ITableModelProvidesHint
    {
        /// <summary>
        /// Predicate for FindNode; it is called once per root node in order until it returns true.
        /// </summary>
        internal delegate Boolean GenericAlarmGroupNodeFindingAction(AlarmGroupSetTreeTableNode node);

        internal const int COLUMNIDX_NAME = 0;
        /// <summary>
        /// There is one column, so the highest column index equals the name column index.
        /// </summary>
        private const int COLUMNIDX_MAX = 0;
        private const int DEFAULT_COLUMN_WITH_PERCENTAGE = 93;

        private IViewListenerSupportsFilter _viewListener;
        
        private readonly TreeTableModelFilterHelper _treeTableModelFilterHelper;
        private ColumnWidthAdjuster _columnWidthAdjuster;

        /// <summary>
        /// Root nodes of other types are skipped. The enumeration is lazy and reads the sentinel
        /// each time, so it should not run while nodes are being added or removed.
        /// </summary>
        internal IEnumerable<AlarmGroupSetTreeTableNode> RootNodes
        {
            get
            {
                for (int iCountRootNodes = UnderlyingModel.Sentinel.ChildCount, i = 0; i < iCountRootNodes; i++)
                {
                    AlarmGroupSetTreeTableNode rootNode = UnderlyingModel.Sentinel.GetChild(i) as AlarmGroupSetTreeTableNode;
                    
                    if (rootNode != null)
                    {
                        yield return rootNode;
                    }
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmGroupSetTreeTableModel"/> class, 
        /// which is used in the <see cref="AlarmGroupSetEditor"/> for a <see cref="UI.Controls.AlarmGroup.AlarmGroupSetControl"/>
        /// </summary>
        private AlarmGroupSetTreeTableModel()
            :
            this((IModelListenerSupportsFilter)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmGroupSetTreeTableModel"/> class without a model listener.
        /// </summary>
        /// <param name="alarmGroupSetTreeTableModel">An instance of <see cref="AlarmGroupSetTreeTableModel"/>.</param>
        private AlarmGroupSetTreeTableModel(AlarmGroupSetTreeTableModel alarmGroupSetTreeTableModel)
            :
            this((IModelListenerSupportsFilter)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmGroupSetTreeTableModel"/> class.
        /// </summary>
        /// <param name="filterSupportingModelListener"> 
        /// An onject supporting the interface <see cref="IModelListenerSupportsFilter"/>.
        /// Normally it is the <see cref="TreeTableModelListenerController"/>.
        /// </param>
        private AlarmGroupSetTreeTableModel (IModelListenerSupportsFilter filterSupportingModelListener)
        {
            // The filter helper has to exist before the column is added, because the renderer is
            // registered with it and the relevant filter columns are then passed to the registered
            // renderers.
            _treeTableModelFilterHelper = new TreeTableModelFilterHelper(UnderlyingModel, this, filterSupportingModelListener);
            
            UnderlyingModel.AddColumn(Strings.ttv_AlarmGroups_ColumnHeader, HorizontalAlignment.Left, 
                _treeTableModelFilterHelper.RegisterRenderer(new HighlightningIconLabelTreeTableViewRenderer (false)), 
                TextBoxTreeTableViewEditor.TextBox, false);
            
            _treeTableModelFilterHelper.PassRelevantFilterColumnsToRenderers();
        }
        
        /// <summary>
        /// Sorting always goes by name, whichever column was clicked last.
        /// </summary>
        internal override Int32 LastSortedColumn
        {
            get
            {
                return COLUMNIDX_NAME;
            }
        }

        /// <summary>
        /// Creates a comparer for sorting.
        /// </summary>
        /// <param name="nColumn">The number of the column to compare.</param>
        /// <param name="bAscending">true if the sorting order should be ascending.</param>
        /// <returns>The comparer.</returns>
        protected override IComparer CreateComparer(Int32 nColumn, Boolean bAscending)
        {
            // A new comparer is created for each sort request; it holds only the column and
            // direction.
            return new AlarmGroupSetTreeTableNodeComparer(nColumn, bAscending);
        }

        #region TreeTableModel
        /// <summary>
        /// Specifies the <see cref="TreeTableView"/> instance used for displaying this <see cref="TreeTableModel"/>.
        /// </summary>
        /// <param name="ttv">The current <see cref="TreeTableView"/> instance used for displaying this <see cref="TreeTableModel"/>.</param>
        public override void SetTreeTableView(TreeTableView ttv)
        {
            base.SetTreeTableView(ttv);

            // Unlike the browse model, a new adjuster is made on every call, so it binds to the
            // latest view.
            _columnWidthAdjuster = new ColumnWidthAdjuster(ttv, DEFAULT_COLUMN_WITH_PERCENTAGE);
            
            _columnWidthAdjuster.SetColumnsWidths();
        }
        #endregion

        #region ITreeTableModelSupportsFilter Members

        /// <summary>
        /// Specifies the value for a filter set to none.
        /// </summary>
        /// <value>The none value.</value>
        public UInt32 NoneValue
        {
            get { return (UInt32)EAlarmGroupSetFilter.None; }
        }

        /// <summary>
        /// Gets the all value.
        /// </summary>
        /// <value>The all value.</value>
        public UInt32 AllValue
        {
            get { return (UInt32)EAlarmGroupSetFilter.All; }
        }

        /// <summary>
        /// Gets the max column index.
        /// </summary>
        /// <value>The last index of the column.</value>
        public int MaxColumnIndex
        {
            get { return COLUMNIDX_MAX; }
        }

        /// <summary>
        /// Returns all possible filters.
        /// </summary>
        public IEnumerable<UInt32> FilterValues
        {
            get
            {
                // Enum.GetValues returns EAlarmGroupSetFilter values in order of their numeric
                // value; the cast to UInt32 requires that enum's underlying type to be uint.
                return Enum.GetValues(typeof(EAlarmGroupSetFilter)).Cast<UInt32>();
            }
        }

        /// <summary>
        /// Gets the current filter columns.
        /// </summary>
        public UInt32 FilterColumns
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

        /// <summary>
        /// Generates a new <see cref="FilterMenuCommand"/>, used in the context menu of the <see cref="AlarmGroupSetControl"/>.
        /// </summary>
        /// <param name="uiFilter">Must be a <see cref="EAlarmGroupSetFilter"/>.</param>
        /// <param name="stFilterName">The name/label of the menu command shown.</param>
        public FilterMenuCommand CreateFilterCommand(UInt32 uiFilter, String stFilterName)
        {
            // Uses whatever view listener was set last; before SetViewListener it passes null.
            return new AlarmGroupSetFilterMenuCommand(stFilterName, (EAlarmGroupSetFilter)uiFilter, _viewListener, this);
        }

        /// <summary>
        /// Returns a list of <see cref="FilterMenuCommand"/>s by the specified filter.
        /// </summary>
        /// <param name="filter">The possible filters.</param>
        /// <returns><see cref="IEnumerable{FilterMenuCommand}"/> of filter menu commands.</returns>
        public IEnumerable<FilterMenuCommand> CreateFilterCommands(IEnumerable<UInt32> filter)
        {
            return _treeTableModelFilterHelper.CreateFilterCommands(filter);
        }
        /// <summary>
        /// Gets the default filter columns.
        /// </summary>
        /// <returns></returns>
        public UInt32 GetDefaultFilterColumns()
        {
            // The stored option is read back, and All is used when none has been stored.
            return (UInt32)OptionsHelper.GetFilterColumns(EAlarmGroupSetFilter.All);
        }

        /// <summary>
        /// Returns the filter column name.
        /// </summary>
        /// <param name="uiFilter">Must be a <see cref="EAlarmGroupSetFilter"/>.</param>
        /// <returns>The name of the specified filter.</returns>
        public String GetFilterColumnName(UInt32 uiFilter)
        {
            switch ((EAlarmGroupSetFilter)uiFilter)
            {
                case EAlarmGroupSetFilter.Name:
                // FullPath uses the same label as Name because both filter against the one name
                // column.
                case EAlarmGroupSetFilter.FullPath:
                    return Strings.ttv_AlarmGroups_ColumnHeader;
                case EAlarmGroupSetFilter.All:
                    return Strings.MenuCommandAll;
                case EAlarmGroupSetFilter.None:
                    return Strings.MenuCommandNone;
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Gets the filter columns.
        /// </summary>
        /// <param name="uiFilterColumns">The filter columns.</param>
        /// <returns>A list with the <see cref="UInt32"/>s of the defined filter columns.</returns>
        public IEnumerable<UInt32> GetFilterColumns(UInt32 uiFilterColumns)
        {
            return _treeTableModelFilterHelper.GetFilterColumns(uiFilterColumns);
        }

        /// <summary>
        /// Returns the filter columns description.
        /// </summary>
        /// <param name="uiFilterColumns">The filter columns.</param>
        /// <returns>A string with the filter columns.</returns>
        public String GetFilterColumnsDescription(UInt32 uiFilterColumns)
        {
            return _treeTableModelFilterHelper.GetFilterColumnsDescription(uiFilterColumns);
        }

        /// <summary>
        /// Sets the filter string for the filter to the specified value
        /// </summary>
        /// <param name="stFilter">The filter string.</param>
        public void SetFilter(String stFilter)
        {
            _treeTableModelFilterHelper.SetFilter(stFilter);
        }

        /// <summary>
        /// Sets the view listener used for filtering.
        /// </summary>
        /// <param name="viewListenerSupportsFilter">An object implementing the interface <see cref="IViewListenerSupportsFilter"/>
        /// Normaly the view is itself the view listener. 
        /// In this case the control hosting the view has to forward interface methods to the view.
        /// </param>
        public void SetViewListener(IViewListenerSupportsFilter viewListenerSupportsFilter)
        {
            _viewListener = viewListenerSupportsFilter;
        }

        /// <summary>
        /// Stores the persistent options of the filter.
        /// </summary>
        /// <param name="uiFilter">The filter.</param>
        public void StoreFilterColumns(UInt32 uiFilter)
        {
            OptionsHelper.SetFilterColumns((EAlarmGroupSetFilter)uiFilter);
        }
        #endregion ITreeTableModelSupportsFilter
        
        #region ITableModelSupportsAdjustColumnWidths
        /// <summary>
        /// Sets column widths (adjusting each column whenever there is more or less space).
        /// </summary>
        public void SetColumnsWidths()
        {
            if (_columnWidthAdjuster != null)
                _columnWidthAdjuster.SetColumnsWidths();
        }
        #endregion ITableModelSupportsAdjustColumnWidths

        #region ITableModelProvidesHint
        /// <summary>
        /// Gets nodes with hint.
        /// </summary>
        /// <returns>An list with nodes with hint.</returns>
        public IEnumerable<ITreeTableNodeSupportsSynchronize> GetNodesWithHint()
        {
            foreach (AlarmGroupSetTreeTableNode node in RootNodes)
            {
                // The null check covers RootNodes only in theory, since RootNodes never yields
                // null.
                if (node != null && HintSeverityHelper.IsSeverityAvailable(node.HintSeverity))
                {
                    yield return node;
                }
            }
        }
        #endregion ITableModelProvidesHint

        #region Find node
        /// <summary>
        /// Finds a node in this model, depending on the specified action.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <returns>The node or null if the node cannot be found.</returns>
        internal AlarmGroupSetTreeTableNode FindNode(GenericAlarmGroupNodeFindingAction action)
        {
            // Returns the first match in display order, after filtering and sorting.
            foreach(AlarmGroupSetTreeTableNode node in RootNodes)
            {
                if (action(node))
                {
                    return node;
                }
            }

            return null;
        }
        #endregion Find node

        #region Refresh
        internal void Refresh(IEnumerable<AlarmGroupSetTreeTableNode> nodes)
        {
            // Filtering runs before the sort so that ReSort works on the updated set of nodes.
            _treeTableModelFilterHelper.Refresh(nodes);

            ReSort();
        }
        #endregion Refresh

        #region Create
        /// <summary>
        /// Creates a new instance of the <see cref="AlarmGroupSetTreeTableModel"/> class.
        /// </summary>
        /// <param name="filterSupportingModelListener">The <see cref="IModelListenerSupportsFilter"/>.</param>
        /// <returns>A new instance of the <see cref="AlarmGroupSetTreeTableModel"/> class.</returns>
        internal static AlarmGroupSetTreeTableModel CreateAlarmGroupSetTreeTableModel(IModelListenerSupportsFilter filterSupportingModelListener)
        {
            return new AlarmGroupSetTreeTableModel(filterSupportingModelListener);
        }
        #endregion Create
    }
}
