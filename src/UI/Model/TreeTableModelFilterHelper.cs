/*
 * Keeps the full list of filterable root nodes, a search text and a column mask, and rebuilds the
 * root nodes shown by a DefaultTreeTableModel whenever one of them changes. Refiltering is handed
 * to the model listener as a delegate that clears the table and re-adds each matching node.
 * Registered renderers receive the search text and the mask; a renderer registered later gets them
 * only at the next change or PassRelevantFilterColumnsToRenderers call. The helper also builds
 * menu commands and a description text for a mask.
 */
using System.Collections.Generic;
using System.Text;
using _3S.ElreVia.Controls.Controls;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
	internal class TreeTableModelFilterHelper
	{
		private uint _uiFilterColumns;
		private readonly List<ITreeTableNodeSupportsFilter> _lstRootNodes;
		private string _stFilter;
		private readonly List<ITreeTableViewRendererSupportsFilter> _lstFilterSupportingRenderers;

		private readonly DefaultTreeTableModel _tableModel;
		private readonly ITreeTableModelSupportsFilter _filterSupportingTreeTableModel;
		private readonly IModelListenerSupportsFilter _filterSupportingModelListener;

		internal TreeTableModelFilterHelper(
			DefaultTreeTableModel tableModel,
			ITreeTableModelSupportsFilter filterSupportingTreeTableModel,
			IModelListenerSupportsFilter filterSupportingModelListener)
		{
			_tableModel = tableModel;
			_filterSupportingTreeTableModel = filterSupportingTreeTableModel;
			_filterSupportingModelListener = filterSupportingModelListener;

			// Starts from the model's default mask, not a stored one, and does not store it.
			_uiFilterColumns = filterSupportingTreeTableModel.GetDefaultFilterColumns();

			_lstFilterSupportingRenderers = new List<ITreeTableViewRendererSupportsFilter>();
			_lstRootNodes = new List<ITreeTableNodeSupportsFilter>();
			_stFilter = string.Empty;
			PassTextualFilterToRenderers();
		}

		internal ITreeTableViewRenderer RegisterRenderer(ITreeTableViewRendererSupportsFilter renderer)
		{
			_lstFilterSupportingRenderers.Add(renderer);
			// Returns null when the renderer is not also an ITreeTableViewRenderer.
			return renderer as ITreeTableViewRenderer;
		}

		internal void PassRelevantFilterColumnsToRenderers()
		{
			foreach (var filterSupportingRenderer in _lstFilterSupportingRenderers)
			{
				filterSupportingRenderer.RelevantColumns = _uiFilterColumns;
			}
		}

		private void PassTextualFilterToRenderers()
		{
			foreach (var filterSupportingRenderer in _lstFilterSupportingRenderers)
			{
				filterSupportingRenderer.Filter = _stFilter;
			}
		}

		internal uint FilterColumns
		{
			get
			{
				return _uiFilterColumns;
			}
			set
			{
				// The field is updated first so the renderers and ApplyFilter use the new mask;
				// storing comes last.
				_uiFilterColumns = value;
				PassRelevantFilterColumnsToRenderers();
				ApplyFilter();
				_filterSupportingTreeTableModel.StoreFilterColumns(value);
			}
		}

		internal IEnumerable<uint> GetFilterColumns(uint uiFilterColumns)
		{
			// A mask with no All bit set yields None first. Each value other than None and All
			// that shares a bit with the mask follows, so mask 0 yields only None.
			if ((_filterSupportingTreeTableModel.AllValue & uiFilterColumns) == 0)
			{
				yield return _filterSupportingTreeTableModel.NoneValue;
			}
			foreach (var filter in _filterSupportingTreeTableModel.FilterValues)
			{
				if (_filterSupportingTreeTableModel.NoneValue != filter && _filterSupportingTreeTableModel.AllValue != filter && (uiFilterColumns & filter) != 0)
				{
					yield return filter;
				}
			}
		}

		internal string GetFilterColumnsDescription(uint uiFilterColumns)
		{
			if ((_filterSupportingTreeTableModel.AllValue & uiFilterColumns) == 0)
			{
				// With no column bit set, the text says filtering is off; otherwise non-empty
				// column names follow the hint, separated by commas.
				return Strings.FilterDisabled;
			}
			var columns = GetFilterColumns(uiFilterColumns);
			var result = new StringBuilder();
			result.Append(Strings.FilterTextBoxHint);
			var mustSeparate = false;
			foreach (var filter in columns)
			{
				var stColumn = _filterSupportingTreeTableModel.GetFilterColumnName(filter);
				if (!string.IsNullOrEmpty(stColumn))
				{
					if (mustSeparate)
					{
						result.Append(", ");
					}
					result.Append(stColumn);
					mustSeparate = true;
				}
			}
			return result.ToString();
		}

		internal IEnumerable<FilterMenuCommand> CreateFilterCommands(IEnumerable<uint> filter)
		{
			foreach (var columnToFilter in filter)
			{
				var stText = _filterSupportingTreeTableModel.GetFilterColumnName(columnToFilter);
				yield return _filterSupportingTreeTableModel.CreateFilterCommand(columnToFilter, stText);
			}
		}

		internal void SetFilter(string stFilter)
		{
			_stFilter = stFilter;
			PassTextualFilterToRenderers();
			ApplyFilter();
		}

		internal void Refresh(IEnumerable<ITreeTableNodeSupportsFilter> nodes)
		{
			// Replaces the node list, while AddNodes appends; both refilter at once.
			_lstRootNodes.Clear();
			AddNodes(nodes);
		}

		internal void AddNodes(IEnumerable<ITreeTableNodeSupportsFilter> nodes)
		{
			_lstRootNodes.AddRange(nodes);
			ApplyFilter();
		}

		internal IEnumerable<ITreeTableNodeSupportsFilter> AllNodes => _lstRootNodes;

		private void ApplyFilter()
		{
			_filterSupportingModelListener.ApplyFilter(delegate
			{
				_tableModel.ClearRootNodes();
				foreach (var node in _lstRootNodes)
				{
					var matchesFilter = MatchesFilter(node, _filterSupportingTreeTableModel, _stFilter, _uiFilterColumns);
					if (matchesFilter)
					{
						// Only nodes that pass get their Model set before being added.
						node.Model = _filterSupportingTreeTableModel as ITreeTableModel;
						_tableModel.AddRootNode(node as ITreeTableNode);
					}
				}
			});
		}

		internal bool MatchesFilter(ITreeTableNodeSupportsFilter node, ITreeTableModelSupportsFilter tableModel, string stTextualFilter, uint uiFilterToApply)
		{
			// An empty or null search text lets every node through.
			if (string.IsNullOrEmpty(stTextualFilter))
			{
				return true;
			}
			var matched = false;
			// Stops at the first matching column, and MaxColumnIndex is inclusive. A column is
			// searched only when its flags share a bit with the mask: flags 2 and mask 3 give 2,
			// so that column is searched.
			for (var columnIndex = 0; !matched && columnIndex <= tableModel.MaxColumnIndex; ++columnIndex)
			{
				var flags = node.GetTextualFilter(columnIndex);
				if ((flags & uiFilterToApply) != 0)
				{
					var value = ((ITreeTableNode)node).GetValue(columnIndex);
					if (value != null)
					{
						if (value is IconLabelTreeTableViewCellData iconLabelTreeTableViewCellData)
						{
							// Icon-and-label cells are searched by their label text.
							value = iconLabelTreeTableViewCellData.Label;
						}
						// Case-insensitive substring test under the invariant culture.
						matched = 0 <= value.ToString().IndexOf(stTextualFilter, System.StringComparison.InvariantCultureIgnoreCase);
					}
				}
			}
			return matched;
		}
	}
}
