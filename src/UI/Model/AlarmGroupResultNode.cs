/*
 * Supplies one read-only tree-table row for an alarm group, with three columns: an icon beside the
 * group name, the alarm count as text, and a fixed type label. Child rows are ResultNode objects
 * held in a list that exists only after the first AddChild, and AddChild also points each child's
 * Parent back to this node. The child queries treat the missing list as empty. Editing is switched
 * off, and setting values and swapping children do nothing.
 */
using System.Collections.Generic;
using System.Drawing;
using _3S.ElreVia.Controls.Controls;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
	[System.Diagnostics.DebuggerDisplay("{_publishedSymbol.PathToSymbol}")]
	public class AlarmGroupResultNode : ITreeTableNode
	{
		internal const int COLUMNIDX_SYMBOLNAME = 0;
		internal const int COLUMNIDX_COUNTSYMBOLS = 1;
		internal const int COLUMNIDX_SYMBOLTYPE = 2;
		/// <summary>
		/// Built once from the icon handle and shared by every node of this type.
		/// </summary>
		private static readonly Image IMAGE_ALARM = Bitmap.FromHicon(Icons.AlarmGroupSmall.Handle);

		private readonly string _alarmGroup;
		private readonly ulong _alarms;

		private List<ResultNode> _children;

		internal AlarmGroupResultNode(bool isRoot, string alarmGroup, ulong alarms)
		{
			IsRootNode = isRoot;
			_alarmGroup = alarmGroup;
			_alarms = alarms;
		}

		internal void AddChild(ResultNode child)
		{
			if (null == _children)
			{
				_children = new List<ResultNode>();
			}
			_children.Add(child);
			child.Parent = this;
		}

		internal bool IsRootNode { get; }

		private Image GetImage()
		{
			return IMAGE_ALARM;
		}

		#region ITreeTableNode Members

		public int ChildCount => null == _children ? 0 : _children.Count;

		public ITreeTableNode GetChild(int nIndex)
		{
			// An index at or past the child count yields null instead of an exception.
			if (null == _children || nIndex >= _children.Count)
			{
				return null;
			}
			return _children[nIndex];
		}

		public int GetIndex(ITreeTableNode node)
		{
			if (null == _children || !(node is ResultNode resultNode))
			{
				return -1;
			}
			return _children.IndexOf(resultNode);
		}

		public object GetValue(int nColumnIndex)
		{
			switch (nColumnIndex)
			{
				case COLUMNIDX_SYMBOLNAME:
					return new IconLabelTreeTableViewCellData(GetImage(), _alarmGroup);
				case COLUMNIDX_COUNTSYMBOLS:
					return _alarms.ToString();
				case COLUMNIDX_SYMBOLTYPE:
					return Strings.AlarmGroup;
				default:
					return string.Empty;
			}
		}

		public bool HasChildren => 0 != ChildCount;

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
