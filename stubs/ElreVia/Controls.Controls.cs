// Stand-in for the host API namespace `_3S.ElreVia.Controls.Controls`, declared from the plug-in's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using _3S.ElreVia.Controls.Collections;

namespace _3S.ElreVia.Controls.Controls
{
    public enum CellBoundsPortion
    {
        Value,
        RealContent,
        Label,
        Content,
        Default,
        Cell,
        Borders,
        Image,
    }

    public interface ITreeTableNode
    {
        bool HasChildren { get; }

        int ChildCount { get; }

        ITreeTableNode Parent { get; }

        ITreeTableNode GetChild(int nIndex);

        int GetIndex(ITreeTableNode node);

        object GetValue(int nColumnIndex);

        void SetValue(int nColumnIndex, object value);

        bool IsEditable(int nColumnIndex);

        void SwapChildren(int nIndex1, int nIndex2);
    }

    public interface ITreeTableNode2 : ITreeTableNode
    {
        string GetToolTipText(int nColumnIndex);
    }

    public interface ITreeTableModel
    {
        void RaiseChanged(TreeTableModelEventArgs e);
    }

    public interface ITreeTableViewRenderer
    {
        void DrawCell(TreeTableViewNode node, int nModelColumnIndex, Graphics g);

        int GetPreferredWidth(TreeTableViewNode node, int nColumnIndex, Graphics g);

        string GetStringRepresentation(TreeTableViewNode node, int nModelColumnIndex);

        Rectangle GetEditableArea(TreeTableViewNode node, int nColumnIndex, Graphics g);
    }

    public interface ITreeTableViewEditor
    {
        Control BeginEdit(TreeTableViewNode node, int nColumnIndex, char cImmediate, ref bool bEditComplete);

        object AcceptEdit(TreeTableViewNode node, Control control);

        bool OneClickEdit(TreeTableViewNode node, int nColumnIndex);
    }

    public interface ILinkLabelControlContentProvider
    {
        IEnumerable<AttributedString> GetStringTokens();

        void LinkLabelClicked(AttributedString attributedString);
    }

    public interface ILinkLabelControlBackgroundProvider
    {
        Color BackgroundColor { get; }
    }

    // The engine's base interface (the plug-in casts APEnvironment.Engine to it).
    public interface IEngine
    {
        void InvokeInPrimaryThread(Delegate method, object[] args, bool bAsync);
    }

    public interface ILMCompileOptions
    {
        bool UnicodeIdentifiers { get; }
    }

    public interface IToken
    {
        int Right { get; }
    }

    public class Token : IToken
    {
        public int Right { get; internal set; }
    }

    public enum TokenType
    {
        pou_Identifier,
        Keyword,
        Number,
        Other,
        EndOfText,
    }

    public interface IScanner3
    {
        bool SupportUnicodeIdentifiers { get; set; }

        void Initialize(string text);

        TokenType GetNext(ref IToken token);
    }

    public class TreeTableModelEventArgs : EventArgs
    {
        public TreeTableModelEventArgs(ITreeTableNode parent, int nIndex, ITreeTableNode child)
        {
            Parent = parent;
            Index = nIndex;
            Child = child;
        }

        public ITreeTableNode Parent { get; }

        public int Index { get; }

        public ITreeTableNode Child { get; }
    }

    public class TreeTableViewDragEventArgs : EventArgs
    {
    }

    public delegate void TreeTableViewDragEventHandler(object sender, TreeTableViewDragEventArgs e);

    // A column as the model declares it; the view builds its ColumnHeaders from these.
    internal sealed class TreeTableColumn
    {
        internal string Text;
        internal HorizontalAlignment Alignment;
        internal ITreeTableViewRenderer Renderer;
        internal ITreeTableViewEditor Editor;
        internal bool Editable;
    }

    public class DefaultTreeTableModel
    {
        private readonly SentinelNode _sentinel = new SentinelNode();

        internal readonly List<TreeTableColumn> Columns = new List<TreeTableColumn>();

        internal event EventHandler StructureChanged;

        internal event EventHandler ColumnsChanged;

        public ITreeTableNode Sentinel => _sentinel;

        public void AddColumn(string stText, HorizontalAlignment alignment, ITreeTableViewRenderer renderer, ITreeTableViewEditor editor, bool bEditable)
        {
            Columns.Add(new TreeTableColumn { Text = stText, Alignment = alignment, Renderer = renderer, Editor = editor, Editable = bEditable });
            RaiseColumnsChanged();
        }

        public void AddRootNode(ITreeTableNode node)
        {
            _sentinel.Roots.Add(node);
            RaiseStructureChanged();
        }

        public void ClearRootNodes()
        {
            _sentinel.Roots.Clear();
            RaiseStructureChanged();
        }

        internal void RaiseStructureChanged()
        {
            StructureChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseColumnsChanged()
        {
            ColumnsChanged?.Invoke(this, EventArgs.Empty);
        }

        // Invisible parent of the root nodes.
        private sealed class SentinelNode : ITreeTableNode
        {
            internal readonly List<ITreeTableNode> Roots = new List<ITreeTableNode>();

            public bool HasChildren => Roots.Count > 0;

            public int ChildCount => Roots.Count;

            public ITreeTableNode Parent => null;

            public ITreeTableNode GetChild(int nIndex) => Roots[nIndex];

            public int GetIndex(ITreeTableNode node) => Roots.IndexOf(node);

            public object GetValue(int nColumnIndex) => null;

            public void SetValue(int nColumnIndex, object value)
            {
            }

            public bool IsEditable(int nColumnIndex) => false;

            public void SwapChildren(int nIndex1, int nIndex2)
            {
                ITreeTableNode temp = Roots[nIndex1];
                Roots[nIndex1] = Roots[nIndex2];
                Roots[nIndex2] = temp;
            }
        }
    }

    public abstract class AbstractTreeTableModel : ITreeTableModel
    {
        protected AbstractTreeTableModel()
        {
            UnderlyingModel = new DefaultTreeTableModel();
        }

        public event EventHandler<TreeTableModelEventArgs> Changed;

        public DefaultTreeTableModel UnderlyingModel { get; }

        public ITreeTableNode Sentinel => UnderlyingModel.Sentinel;

        public void RaiseChanged(TreeTableModelEventArgs e)
        {
            Changed?.Invoke(this, e);
        }

        public void RaiseColumnsChanged()
        {
            UnderlyingModel.RaiseColumnsChanged();
        }

        // Nodes own their child order, so sorting goes through SwapChildren (stable insertion sort).
        public void Sort(ITreeTableNode node, bool bRecursive, IComparer comparer)
        {
            SortChildren(node, bRecursive, comparer);
            UnderlyingModel.RaiseStructureChanged();
        }

        private static void SortChildren(ITreeTableNode node, bool bRecursive, IComparer comparer)
        {
            int nCount = node.ChildCount;
            for (int i = 1; i < nCount; i++)
            {
                for (int j = i; j > 0 && comparer.Compare(node.GetChild(j - 1), node.GetChild(j)) > 0; j--)
                {
                    node.SwapChildren(j - 1, j);
                }
            }
            if (bRecursive)
            {
                for (int i = 0; i < nCount; i++)
                {
                    SortChildren(node.GetChild(i), true, comparer);
                }
            }
        }
    }

    public class AttributedString
    {
        public AttributedString(string stString, bool bDrawAsLinkLabel, bool bEnabled)
        {
            Text = stString;
            DrawAsLinkLabel = bDrawAsLinkLabel;
            Enabled = bEnabled;
        }

        public string Text { get; }

        public bool DrawAsLinkLabel { get; }

        public bool Enabled { get; }

        public static AttributedString CreateNormalString(string stString)
        {
            return new AttributedString(stString, false, true);
        }
    }

    public class IconLabelTreeTableViewCellData
    {
        public IconLabelTreeTableViewCellData(Image image, string stLabel)
        {
            Image = image;
            Label = stLabel;
        }

        public Image Image { get; }

        public string Label { get; }

        public override string ToString()
        {
            return Label;
        }
    }

    public class LabelTreeTableViewRenderer : ITreeTableViewRenderer
    {
        private readonly bool _bPathEllipses;

        public LabelTreeTableViewRenderer(bool bPathEllipses)
        {
            _bPathEllipses = bPathEllipses;
        }

        public static LabelTreeTableViewRenderer NormalString { get; } = new LabelTreeTableViewRenderer(false);

        public virtual void DrawCell(TreeTableViewNode node, int nModelColumnIndex, Graphics g)
        {
            Rectangle bounds = node.GetBounds(nModelColumnIndex, CellBoundsPortion.Content);
            DrawText(node, nModelColumnIndex, g, bounds, GetStringRepresentation(node, nModelColumnIndex));
        }

        public virtual int GetPreferredWidth(TreeTableViewNode node, int nColumnIndex, Graphics g)
        {
            using (Font font = new Font(node.View.Font, GetFontStyle(node, nColumnIndex)))
            {
                return TextRenderer.MeasureText(g, GetStringRepresentation(node, nColumnIndex), font).Width + 6;
            }
        }

        public virtual string GetStringRepresentation(TreeTableViewNode node, int nModelColumnIndex)
        {
            return ConvertToString(node.CellValues[nModelColumnIndex]);
        }

        public virtual Rectangle GetEditableArea(TreeTableViewNode node, int nColumnIndex, Graphics g)
        {
            return node.GetBounds(nColumnIndex, CellBoundsPortion.Content);
        }

        protected virtual string ConvertToString(object value)
        {
            return value?.ToString() ?? string.Empty;
        }

        // Callers dispose the brushes they get.
        protected virtual Brush GetBackColorBrush(TreeTableViewNode node, int nColumnIndex)
        {
            return new SolidBrush(node.View.GetCellBackColor(node));
        }

        protected virtual Brush GetForeColorBrush(TreeTableViewNode node, int nColumnIndex)
        {
            return new SolidBrush(node.View.ForeColor);
        }

        protected virtual FontStyle GetFontStyle(TreeTableViewNode node, int nColumnIndex)
        {
            return node.View.Font.Style;
        }

        protected StringFormat GetStringFormat(TreeTableView view, int nColumnIndex)
        {
            var format = new StringFormat(StringFormatFlags.NoWrap);
            format.LineAlignment = StringAlignment.Center;
            format.Trimming = _bPathEllipses ? StringTrimming.EllipsisPath : StringTrimming.EllipsisCharacter;
            switch (view.GetColumnAlignment(nColumnIndex))
            {
                case HorizontalAlignment.Center:
                    format.Alignment = StringAlignment.Center;
                    break;
                case HorizontalAlignment.Right:
                    format.Alignment = StringAlignment.Far;
                    break;
                default:
                    format.Alignment = StringAlignment.Near;
                    break;
            }
            return format;
        }

        internal void DrawText(TreeTableViewNode node, int nColumnIndex, Graphics g, Rectangle bounds, string stText)
        {
            using (Brush back = GetBackColorBrush(node, nColumnIndex))
            {
                g.FillRectangle(back, bounds);
            }
            bounds.X += 2;
            bounds.Width -= 2;
            using (Brush fore = GetForeColorBrush(node, nColumnIndex))
            using (Font font = new Font(node.View.Font, GetFontStyle(node, nColumnIndex)))
            using (StringFormat format = GetStringFormat(node.View, nColumnIndex))
            {
                g.DrawString(stText, font, fore, bounds, format);
            }
        }
    }

    public class IconLabelTreeTableViewRenderer : LabelTreeTableViewRenderer
    {
        public IconLabelTreeTableViewRenderer(bool bPathEllipses)
            : base(bPathEllipses)
        {
        }

        public static new IconLabelTreeTableViewRenderer NormalString { get; } = new IconLabelTreeTableViewRenderer(false);

        public override void DrawCell(TreeTableViewNode node, int nModelColumnIndex, Graphics g)
        {
            Rectangle content = node.GetBounds(nModelColumnIndex, CellBoundsPortion.Content);
            Rectangle label = node.GetBounds(nModelColumnIndex, CellBoundsPortion.Label);
            DrawText(node, nModelColumnIndex, g, content, string.Empty);
            if (node.CellValues[nModelColumnIndex] is IconLabelTreeTableViewCellData data && data.Image != null)
            {
                Rectangle image = node.GetBounds(nModelColumnIndex, CellBoundsPortion.Image);
                g.DrawImage(data.Image, image);
            }
            DrawText(node, nModelColumnIndex, g, label, GetStringRepresentation(node, nModelColumnIndex));
        }

        public override int GetPreferredWidth(TreeTableViewNode node, int nColumnIndex, Graphics g)
        {
            return base.GetPreferredWidth(node, nColumnIndex, g) + SystemInformation.SmallIconSize.Width + 4;
        }

        public override Rectangle GetEditableArea(TreeTableViewNode node, int nColumnIndex, Graphics g)
        {
            return node.GetBounds(nColumnIndex, CellBoundsPortion.Label);
        }
    }

    public class CheckBoxTreeTableViewRenderer : ITreeTableViewRenderer
    {
        public static CheckBoxTreeTableViewRenderer CheckBox { get; } = new CheckBoxTreeTableViewRenderer();

        public void DrawCell(TreeTableViewNode node, int nModelColumnIndex, Graphics g)
        {
            Rectangle content = node.GetBounds(nModelColumnIndex, CellBoundsPortion.Content);
            int nSize = Math.Min(13, content.Height - 2);
            var box = new Rectangle(content.X + 3, content.Y + (content.Height - nSize) / 2, nSize, nSize);
            bool bChecked = node.CellValues[nModelColumnIndex] is bool b && b;
            ControlPaint.DrawCheckBox(g, box, bChecked ? ButtonState.Checked | ButtonState.Flat : ButtonState.Flat);
        }

        public int GetPreferredWidth(TreeTableViewNode node, int nColumnIndex, Graphics g)
        {
            return 19;
        }

        public string GetStringRepresentation(TreeTableViewNode node, int nModelColumnIndex)
        {
            return Convert.ToString(node.CellValues[nModelColumnIndex]);
        }

        public Rectangle GetEditableArea(TreeTableViewNode node, int nColumnIndex, Graphics g)
        {
            return node.GetBounds(nColumnIndex, CellBoundsPortion.Content);
        }
    }

    public class TextBoxTreeTableViewEditor : ITreeTableViewEditor
    {
        public static TextBoxTreeTableViewEditor TextBox { get; } = new TextBoxTreeTableViewEditor();

        public virtual Control BeginEdit(TreeTableViewNode node, int nColumnIndex, char cImmediate, ref bool bEditComplete)
        {
            TreeTableView view = node.View;
            var textBox = new TextBox
            {
                BorderStyle = BorderStyle.FixedSingle,
                Bounds = GetEditorBounds(node, nColumnIndex),
                Font = view.Font,
                Text = cImmediate != '\0' ? cImmediate.ToString() : ConvertToString(node.CellValues[nColumnIndex]),
            };
            textBox.SelectionStart = textBox.Text.Length;
            return textBox;
        }

        public virtual object AcceptEdit(TreeTableViewNode node, Control control)
        {
            return control.Text;
        }

        public virtual bool OneClickEdit(TreeTableViewNode node, int nColumnIndex)
        {
            return false;
        }

        protected virtual string ConvertToString(object value)
        {
            return value?.ToString() ?? string.Empty;
        }

        internal virtual Rectangle GetEditorBounds(TreeTableViewNode node, int nColumnIndex)
        {
            return node.GetBounds(nColumnIndex, CellBoundsPortion.Value);
        }
    }

    public class IconTextBoxTreeTableViewEditor : TextBoxTreeTableViewEditor
    {
        public static new IconTextBoxTreeTableViewEditor TextBox { get; } = new IconTextBoxTreeTableViewEditor();

        internal override Rectangle GetEditorBounds(TreeTableViewNode node, int nColumnIndex)
        {
            return node.GetBounds(nColumnIndex, CellBoundsPortion.Label);
        }
    }

    // Toggles the value on the click that starts the edit and finishes at once.
    public class CheckBoxTreeTableViewEditor : ITreeTableViewEditor
    {
        public static CheckBoxTreeTableViewEditor CheckBox { get; } = new CheckBoxTreeTableViewEditor();

        public Control BeginEdit(TreeTableViewNode node, int nColumnIndex, char cImmediate, ref bool bEditComplete)
        {
            bool bChecked = node.CellValues[nColumnIndex] is bool b && b;
            bEditComplete = true;
            return new CheckBox { Checked = !bChecked, Bounds = node.GetBounds(nColumnIndex, CellBoundsPortion.Value) };
        }

        public object AcceptEdit(TreeTableViewNode node, Control control)
        {
            return ((CheckBox)control).Checked;
        }

        public bool OneClickEdit(TreeTableViewNode node, int nColumnIndex)
        {
            return true;
        }
    }

    public class TreeTableViewNode
    {
        private List<TreeTableViewNode> _children;
        private int _nChildrenGeneration = -1;

        internal TreeTableViewNode(TreeTableView view, TreeTableViewNode parent, ITreeTableNode modelNode)
        {
            View = view;
            ParentNode = parent;
            ModelNode = modelNode;
        }

        public TreeTableView View { get; }

        public IList<object> CellValues
        {
            get
            {
                var values = new object[View.Columns.Count];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = ModelNode.GetValue(i);
                }
                return Array.AsReadOnly(values);
            }
        }

        public bool Selected
        {
            get { return SelectedState; }
            set { View.SetSelected(this, value); }
        }

        internal bool SelectedState { get; set; }

        internal TreeTableViewNode ParentNode { get; }

        internal ITreeTableNode ModelNode { get; }

        internal bool Expanded { get; set; }

        internal int Level => ParentNode == null ? 0 : ParentNode.Level + 1;

        internal List<TreeTableViewNode> CachedChildren => _children;

        // Child view nodes, rebuilt from the model after each structure change; existing ones are kept.
        internal List<TreeTableViewNode> Children
        {
            get
            {
                if (_children == null || _nChildrenGeneration != View.Generation)
                {
                    _children = View.SyncChildren(this, ModelNode, _children);
                    _nChildrenGeneration = View.Generation;
                }
                return _children;
            }
        }

        public Rectangle GetBounds(int nColumnIndex, CellBoundsPortion portion)
        {
            return View.GetCellBounds(this, nColumnIndex, portion);
        }

        public void Focus(int nColumnIndex, bool bSelect)
        {
            View.SetFocusedNode(this, nColumnIndex);
            if (bSelect)
            {
                Selected = true;
            }
        }

        public void EnsureVisible(int nColumnIndex)
        {
            View.EnsureNodeVisible(this, nColumnIndex);
        }

        public bool IsFocused(out int nColumnIndex)
        {
            return View.IsFocusedNode(this, out nColumnIndex);
        }

        public bool IsEditing(int nColumnIndex)
        {
            return View.IsEditingCell(this, nColumnIndex);
        }

        // Starts editing the cell with its column's editor, as a double click or F2 does.
        public void BeginEdit(int nColumnIndex)
        {
            View.BeginCellEdit(this, nColumnIndex, '\0');
        }

        public void EndEdit(int nColumnIndex, bool bAccept)
        {
            if (IsEditing(nColumnIndex))
            {
                View.EndCellEdit(bAccept);
            }
        }
    }

    public class TreeTableView : UserControl
    {
        private AbstractTreeTableModel _model;
        private readonly List<ColumnHeader> _columns = new List<ColumnHeader>();
        private List<TreeTableViewNode> _rootNodes = new List<TreeTableViewNode>();
        private List<TreeTableViewNode> _visibleRows;
        private Dictionary<TreeTableViewNode, int> _rowIndex;
        private int _nRootGeneration = -1;
        private readonly List<ITreeTableNode> _storedExpandedNodes = new List<ITreeTableNode>();
        private int _nUpdateCount;
        private TreeTableViewNode _focusedNode;
        private int _nFocusedColumn;
        private TreeTableViewNode _anchorNode;
        private TreeTableViewNode _editNode;
        private int _nEditColumn;
        private Control _editControl;
        private Point _dragStart;
        private bool _bDragRaised;
        private TreeTableView _dropTarget;
        private TreeTableViewNode _deferredSelection;
        private readonly ToolTip _toolTip = new ToolTip();
        private string _stToolTipCell;

        public TreeTableView()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = SystemColors.Window;
            AutoScroll = true;
            // The plug-in handles DragEnter/DragOver/DragDrop without enabling drops itself.
            AllowDrop = true;
        }

        public event ColumnClickEventHandler ColumnClick;

        public event TreeTableViewDragEventHandler NodeDrag;

        public event EventHandler SelectionChanged;

        public bool AllowColumnReorder { get; set; }

        public bool AutoRestoreSelection { get; set; }

        public bool DoNotShrinkColumnsAutomatically { get; set; }

        public bool ForceFocusOnClick { get; set; }

        public bool GridLines { get; set; }

        public ColumnHeaderStyle HeaderStyle { get; set; } = ColumnHeaderStyle.Clickable;

        public bool HideSelection { get; set; } = true;

        public bool ImmediateEdit { get; set; }

        public int Indent { get; set; } = 16;

        public bool KeepColumnWidthsAdjusted { get; set; }

        public bool MultiSelect { get; set; }

        public bool NoSearchStrings { get; set; }

        public bool OnlyWhenFocused { get; set; }

        public bool OpenEditOnDblClk { get; set; }

        public bool ReadOnly { get; set; }

        public bool Scrollable
        {
            get { return AutoScroll; }
            set { AutoScroll = value; }
        }

        public bool ShowLines { get; set; } = true;

        public bool ShowPlusMinus { get; set; } = true;

        public bool ShowRootLines { get; set; } = true;

        public ImageList SmallImageList { get; set; }

        public bool ToggleOnDblClk { get; set; }

        public AbstractTreeTableModel Model
        {
            get { return _model; }
            set
            {
                if (_model == value)
                {
                    return;
                }
                if (_model != null)
                {
                    _model.Changed -= OnStructureChanged;
                    _model.UnderlyingModel.StructureChanged -= OnStructureChanged;
                    _model.UnderlyingModel.ColumnsChanged -= OnColumnsChanged;
                }
                _model = value;
                if (_model != null)
                {
                    _model.Changed += OnStructureChanged;
                    _model.UnderlyingModel.StructureChanged += OnStructureChanged;
                    _model.UnderlyingModel.ColumnsChanged += OnColumnsChanged;
                }
                _rootNodes = new List<TreeTableViewNode>();
                _focusedNode = null;
                _anchorNode = null;
                OnColumnsChanged(this, EventArgs.Empty);
                OnStructureChanged(this, EventArgs.Empty);
            }
        }

        public IList<ColumnHeader> Columns => _columns.AsReadOnly();

        public TreeTableViewNodeCollection Nodes => new TreeTableViewNodeCollection(SyncedRootNodes);

        public TreeTableViewNodeCollection SelectedNodes => new TreeTableViewNodeCollection(AllNodes().Where(n => n.SelectedState).ToList());

        // Bumped on every structure change, so view nodes resync their children lazily.
        internal int Generation { get; private set; }

        private List<TreeTableViewNode> SyncedRootNodes
        {
            get
            {
                if (_model != null && _nRootGeneration != Generation)
                {
                    _rootNodes = SyncChildren(null, _model.Sentinel, _rootNodes);
                    _nRootGeneration = Generation;
                }
                return _rootNodes;
            }
        }

        private int HeaderHeight => HeaderStyle == ColumnHeaderStyle.None ? 0 : Font.Height + 8;

        private int RowHeight => Math.Max(Font.Height + 4, SystemInformation.SmallIconSize.Height + 2);

        private int GlyphWidth => ShowPlusMinus ? 12 : 0;

        public void BeginUpdate()
        {
            _nUpdateCount++;
        }

        public void EndUpdate()
        {
            if (_nUpdateCount > 0 && --_nUpdateCount == 0)
            {
                UpdateScrollSize();
                Invalidate();
            }
        }

        public void ExpandAll()
        {
            foreach (TreeTableViewNode node in AllNodes(true))
            {
                node.Expanded = node.ModelNode.HasChildren;
            }
            OnLayoutChanged();
        }

        public void StoreExpandedNodes()
        {
            _storedExpandedNodes.Clear();
            _storedExpandedNodes.AddRange(AllNodes().Where(n => n.Expanded).Select(n => n.ModelNode));
        }

        // Model nodes are often rebuilt in between, so they are matched with Equals.
        public void RestoreExpandedNodes()
        {
            var pending = new Queue<TreeTableViewNode>(SyncedRootNodes);
            while (pending.Count > 0)
            {
                TreeTableViewNode node = pending.Dequeue();
                if (_storedExpandedNodes.Any(m => Equals(m, node.ModelNode)))
                {
                    node.Expanded = true;
                    node.Children.ForEach(pending.Enqueue);
                }
            }
            OnLayoutChanged();
        }

        // The plug-in starts its drags with this: a drag begun by DragSelectedNodesTo drops straight into its target,
        // any other is a WinForms drag with the mouse.
        public new DragDropEffects DoDragDrop(object data, DragDropEffects allowedEffects)
        {
            TreeTableView target = _dropTarget;
            _dropTarget = null;
            return target == null ? base.DoDragDrop(data, allowedEffects) : target.Drop(new DataObject(data), allowedEffects);
        }

        // Stand-in only, for automation: drags the selected nodes onto the target view and drops them there, raising the
        // same events (NodeDrag here; DragEnter, DragOver, DragDrop there) as a drag with the mouse.
        public void DragSelectedNodesTo(TreeTableView target)
        {
            _dropTarget = target;
            try
            {
                NodeDrag?.Invoke(this, new TreeTableViewDragEventArgs());
            }
            finally
            {
                _dropTarget = null;
            }
        }

        // Stand-in only, for automation: a click of the mouse at the point (client coordinates) and a key press, raising
        // the same events as the real ones.
        public void PerformClick(Point location, MouseButtons button)
        {
            var e = new MouseEventArgs(button, 1, location.X, location.Y, 0);
            OnMouseDown(e);
            OnMouseUp(e);
            OnMouseClick(e);
        }

        public void PerformKey(Keys keyData)
        {
            var e = new KeyEventArgs(keyData);
            OnKeyDown(e);
            OnKeyUp(e);
        }

        private DragDropEffects Drop(IDataObject data, DragDropEffects allowedEffects)
        {
            Point center = PointToScreen(new Point(ClientSize.Width / 2, ClientSize.Height / 2));
            var e = new DragEventArgs(data, 0, center.X, center.Y, allowedEffects, DragDropEffects.None);
            OnDragEnter(e);
            OnDragOver(e);
            if ((e.Effect & allowedEffects) == DragDropEffects.None)
            {
                OnDragLeave(EventArgs.Empty);
                return DragDropEffects.None;
            }
            OnDragDrop(e);
            return e.Effect;
        }

        public TreeTableViewNode GetFocusedNode(out int nColumnIndex)
        {
            nColumnIndex = _nFocusedColumn;
            return _focusedNode;
        }

        public ITreeTableNode GetModelNode(TreeTableViewNode node)
        {
            return node?.ModelNode;
        }

        public TreeTableViewNode GetNodeAt(int x, int y)
        {
            int nRow = (y - HeaderHeight - AutoScrollPosition.Y) / RowHeight;
            List<TreeTableViewNode> rows = VisibleRows;
            return y >= HeaderHeight && nRow >= 0 && nRow < rows.Count ? rows[nRow] : null;
        }

        public int GetNodeCount(bool bIncludeSubNodes)
        {
            return bIncludeSubNodes ? AllNodes(true).Count() : SyncedRootNodes.Count;
        }

        public TreeTableViewNode GetViewNode(ITreeTableNode node)
        {
            if (node == null)
            {
                return null;
            }
            // Walks down the model node's parent chain; nodes whose Parent does not lead to a root are searched for.
            var path = new Stack<ITreeTableNode>();
            for (ITreeTableNode current = node; current != null; current = current.Parent)
            {
                path.Push(current);
            }
            List<TreeTableViewNode> level = SyncedRootNodes;
            TreeTableViewNode found = null;
            while (path.Count > 0 && level != null)
            {
                ITreeTableNode step = path.Pop();
                found = level.FirstOrDefault(n => ReferenceEquals(n.ModelNode, step)) ?? level.FirstOrDefault(n => Equals(n.ModelNode, step));
                if (found == null)
                {
                    break;
                }
                level = path.Count > 0 ? found.Children : null;
            }
            if (found != null && path.Count == 0)
            {
                return found;
            }
            List<TreeTableViewNode> all = AllNodes(true).ToList();
            return all.FirstOrDefault(n => ReferenceEquals(n.ModelNode, node)) ?? all.FirstOrDefault(n => Equals(n.ModelNode, node));
        }

        internal List<TreeTableViewNode> SyncChildren(TreeTableViewNode parent, ITreeTableNode modelParent, List<TreeTableViewNode> existing)
        {
            var byModel = new Dictionary<ITreeTableNode, TreeTableViewNode>(ReferenceComparer.Instance);
            foreach (TreeTableViewNode node in existing ?? Enumerable.Empty<TreeTableViewNode>())
            {
                byModel[node.ModelNode] = node;
            }
            int nCount = modelParent.ChildCount;
            var result = new List<TreeTableViewNode>(nCount);
            for (int i = 0; i < nCount; i++)
            {
                ITreeTableNode child = modelParent.GetChild(i);
                result.Add(byModel.TryGetValue(child, out TreeTableViewNode node) ? node : new TreeTableViewNode(this, parent, child));
            }
            return result;
        }

        internal HorizontalAlignment GetColumnAlignment(int nColumnIndex)
        {
            return nColumnIndex >= 0 && nColumnIndex < _columns.Count ? _columns[nColumnIndex].TextAlign : HorizontalAlignment.Left;
        }

        internal bool IsShownSelected(TreeTableViewNode node)
        {
            return node.SelectedState && (Focused || ContainsFocus || !HideSelection);
        }

        // Selected rows get a light blue (the plug-in's renderers draw blue link text on it); the view fills each cell with
        // it before the cell's renderer draws, since not every renderer paints a background.
        internal Color GetCellBackColor(TreeTableViewNode node)
        {
            return !Enabled ? SystemColors.Control : IsShownSelected(node) ? Color.FromArgb(185, 217, 244) : BackColor;
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            Invalidate();
        }

        internal void SetSelected(TreeTableViewNode node, bool bSelected)
        {
            if (bSelected && !MultiSelect)
            {
                foreach (TreeTableViewNode other in AllNodes().Where(n => n.SelectedState && n != node))
                {
                    other.SelectedState = false;
                }
            }
            if (node.SelectedState != bSelected)
            {
                node.SelectedState = bSelected;
                OnSelectionChanged();
            }
        }

        internal void SetFocusedNode(TreeTableViewNode node, int nColumnIndex)
        {
            _focusedNode = node;
            _nFocusedColumn = nColumnIndex;
            Invalidate();
        }

        internal bool IsFocusedNode(TreeTableViewNode node, out int nColumnIndex)
        {
            nColumnIndex = _nFocusedColumn;
            return node == _focusedNode;
        }

        internal void EnsureNodeVisible(TreeTableViewNode node, int nColumnIndex)
        {
            for (TreeTableViewNode parent = node.ParentNode; parent != null; parent = parent.ParentNode)
            {
                parent.Expanded = true;
            }
            OnLayoutChanged();
            int nRow = RowOf(node);
            if (nRow >= 0)
            {
                int nTop = HeaderHeight + nRow * RowHeight;
                int nScroll = -AutoScrollPosition.Y;
                if (nTop - HeaderHeight < nScroll)
                {
                    nScroll = nTop - HeaderHeight;
                }
                else if (nTop + RowHeight > nScroll + ClientSize.Height)
                {
                    nScroll = nTop + RowHeight - ClientSize.Height;
                }
                AutoScrollPosition = new Point(-AutoScrollPosition.X, nScroll);
            }
        }

        internal Rectangle GetCellBounds(TreeTableViewNode node, int nColumnIndex, CellBoundsPortion portion)
        {
            int nRow = RowOf(node);
            int x = AutoScrollPosition.X;
            for (int i = 0; i < nColumnIndex && i < _columns.Count; i++)
            {
                x += _columns[i].Width;
            }
            int nWidth = nColumnIndex < _columns.Count ? _columns[nColumnIndex].Width : 0;
            var cell = new Rectangle(x, HeaderHeight + AutoScrollPosition.Y + Math.Max(nRow, 0) * RowHeight, nWidth, RowHeight);
            if (portion == CellBoundsPortion.Cell || portion == CellBoundsPortion.Borders)
            {
                return cell;
            }
            var content = Rectangle.FromLTRB(cell.Left + 1, cell.Top + 1, cell.Right - 1, cell.Bottom - 1);
            if (nColumnIndex == 0)
            {
                int nIndent = node.Level * Indent + GlyphWidth;
                content = Rectangle.FromLTRB(Math.Min(content.Left + nIndent, content.Right), content.Top, content.Right, content.Bottom);
            }
            int nIcon = SystemInformation.SmallIconSize.Width;
            switch (portion)
            {
                case CellBoundsPortion.Image:
                    return new Rectangle(content.Left + 2, content.Top + (content.Height - nIcon) / 2, nIcon, nIcon);
                case CellBoundsPortion.Label:
                    bool bHasImage = node.ModelNode.GetValue(nColumnIndex) is IconLabelTreeTableViewCellData data && data.Image != null;
                    return bHasImage ? Rectangle.FromLTRB(Math.Min(content.Left + nIcon + 4, content.Right), content.Top, content.Right, content.Bottom) : content;
                default:
                    return content;
            }
        }

        internal bool IsEditingCell(TreeTableViewNode node, int nColumnIndex)
        {
            return _editControl != null && _editNode == node && _nEditColumn == nColumnIndex;
        }

        internal void BeginCellEdit(TreeTableViewNode node, int nColumnIndex, char cImmediate)
        {
            EndCellEdit(true);
            if (ReadOnly || _model == null || nColumnIndex < 0 || nColumnIndex >= _model.UnderlyingModel.Columns.Count)
            {
                return;
            }
            TreeTableColumn column = _model.UnderlyingModel.Columns[nColumnIndex];
            if (column.Editor == null || !column.Editable || !node.ModelNode.IsEditable(nColumnIndex))
            {
                return;
            }
            bool bComplete = false;
            Control control = column.Editor.BeginEdit(node, nColumnIndex, cImmediate, ref bComplete);
            if (control == null)
            {
                return;
            }
            _editNode = node;
            _nEditColumn = nColumnIndex;
            _editControl = control;
            if (bComplete)
            {
                EndCellEdit(true);
                return;
            }
            HandleEditKeys(control, true);
            control.Leave += OnEditControlLeave;
            Controls.Add(control);
            if (control.CanSelect)
            {
                control.Focus();
            }
            else
            {
                control.SelectNextControl(null, true, true, true, false);
            }
        }

        internal void EndCellEdit(bool bAccept)
        {
            Control control = _editControl;
            if (control == null)
            {
                return;
            }
            _editControl = null;
            HandleEditKeys(control, false);
            control.Leave -= OnEditControlLeave;
            if (bAccept)
            {
                object value = _model.UnderlyingModel.Columns[_nEditColumn].Editor.AcceptEdit(_editNode, control);
                _editNode.ModelNode.SetValue(_nEditColumn, value);
            }
            Controls.Remove(control);
            control.Dispose();
            Invalidate();
        }

        protected virtual void OnSelectionChanged()
        {
            Invalidate();
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_model == null)
            {
                return;
            }
            Graphics g = e.Graphics;
            List<TreeTableViewNode> rows = VisibleRows;
            int nFirst = Math.Max(0, (e.ClipRectangle.Top - HeaderHeight - AutoScrollPosition.Y) / RowHeight);
            for (int nRow = nFirst; nRow < rows.Count; nRow++)
            {
                TreeTableViewNode node = rows[nRow];
                if (node.GetBounds(0, CellBoundsPortion.Cell).Top > e.ClipRectangle.Bottom)
                {
                    break;
                }
                for (int nColumn = 0; nColumn < _columns.Count; nColumn++)
                {
                    Rectangle cell = node.GetBounds(nColumn, CellBoundsPortion.Cell);
                    if (cell.Width <= 0 || !cell.IntersectsWith(e.ClipRectangle))
                    {
                        continue;
                    }
                    g.SetClip(cell);
                    using (Brush back = new SolidBrush(GetCellBackColor(node)))
                    {
                        g.FillRectangle(back, node.GetBounds(nColumn, CellBoundsPortion.Content));
                    }
                    _model.UnderlyingModel.Columns[nColumn].Renderer?.DrawCell(node, nColumn, g);
                    if (nColumn == 0 && ShowPlusMinus && node.ModelNode.HasChildren)
                    {
                        Rectangle content = node.GetBounds(0, CellBoundsPortion.Content);
                        var glyph = new Rectangle(content.Left - GlyphWidth + 1, cell.Top + (cell.Height - 9) / 2, 9, 9);
                        g.FillRectangle(SystemBrushes.Window, glyph);
                        g.DrawRectangle(SystemPens.GrayText, glyph);
                        g.DrawLine(SystemPens.WindowText, glyph.Left + 2, glyph.Top + 4, glyph.Right - 2, glyph.Top + 4);
                        if (!node.Expanded)
                        {
                            g.DrawLine(SystemPens.WindowText, glyph.Left + 4, glyph.Top + 2, glyph.Left + 4, glyph.Bottom - 2);
                        }
                    }
                    if (GridLines)
                    {
                        g.DrawRectangle(SystemPens.ControlLight, cell.Left, cell.Top, cell.Width - 1, cell.Height - 1);
                    }
                    if (node == _focusedNode && nColumn == _nFocusedColumn && Focused)
                    {
                        ControlPaint.DrawFocusRectangle(g, cell);
                    }
                    g.ResetClip();
                }
            }
            PaintHeader(g);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (ForceFocusOnClick || !ContainsFocus)
            {
                Focus();
            }
            _bDragRaised = true;
            int nColumn = GetColumnAt(e.X);
            if (e.Y < HeaderHeight)
            {
                if (HeaderStyle == ColumnHeaderStyle.Clickable && nColumn >= 0 && e.Button == MouseButtons.Left)
                {
                    ColumnClick?.Invoke(this, new ColumnClickEventArgs(nColumn));
                }
                base.OnMouseDown(e);
                return;
            }
            TreeTableViewNode node = GetNodeAt(e.X, e.Y);
            if (node != null && nColumn == 0 && node.ModelNode.HasChildren && ShowPlusMinus && e.X < node.GetBounds(0, CellBoundsPortion.Content).Left)
            {
                ToggleExpanded(node);
            }
            else if (node != null)
            {
                bool bWasSelected = node.SelectedState;
                // A plain click into a selection of several nodes keeps them for a drag; it selects the one on release.
                _deferredSelection = bWasSelected && e.Button == MouseButtons.Left && ModifierKeys == Keys.None && AllNodes().Count(n => n.SelectedState) > 1 ? node : null;
                if (_deferredSelection == null)
                {
                    ClickSelect(node, e.Button);
                }
                SetFocusedNode(node, Math.Max(nColumn, 0));
                _dragStart = e.Location;
                _bDragRaised = false;
                ITreeTableViewEditor editor = nColumn >= 0 ? _model.UnderlyingModel.Columns[nColumn].Editor : null;
                if (e.Button == MouseButtons.Left && editor != null && (bWasSelected || ImmediateEdit) && editor.OneClickEdit(node, nColumn))
                {
                    BeginCellEdit(node, nColumn, '\0');
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && !_bDragRaised && _focusedNode != null
                && (Math.Abs(e.X - _dragStart.X) > SystemInformation.DragSize.Width || Math.Abs(e.Y - _dragStart.Y) > SystemInformation.DragSize.Height))
            {
                _bDragRaised = true;
                NodeDrag?.Invoke(this, new TreeTableViewDragEventArgs());
            }
            ShowToolTip(e.Location);
            base.OnMouseMove(e);
        }

        // The node's tool tip for the cell under the mouse (ITreeTableNode2), shown when the mouse enters the cell.
        private void ShowToolTip(Point location)
        {
            TreeTableViewNode node = GetNodeAt(location.X, location.Y);
            int nColumn = GetColumnAt(location.X);
            string stText = node != null && nColumn >= 0 && node.ModelNode is ITreeTableNode2 node2 ? node2.GetToolTipText(nColumn) : null;
            string stCell = node == null ? null : RowOf(node) + "/" + nColumn + "/" + stText;
            if (stCell != _stToolTipCell)
            {
                _stToolTipCell = stCell;
                _toolTip.Hide(this);
                if (!string.IsNullOrEmpty(stText))
                {
                    _toolTip.Show(stText, this, location.X, location.Y + 20, 5000);
                }
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            _stToolTipCell = null;
            _toolTip.Hide(this);
            base.OnMouseLeave(e);
        }

        // The mouse is released before the plug-in's MouseUp handlers run: they may open a context menu, which needs it.
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (_deferredSelection != null && !_bDragRaised)
            {
                ClickSelect(_deferredSelection, MouseButtons.Left);
            }
            _deferredSelection = null;
            Capture = false;
            base.OnMouseUp(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            TreeTableViewNode node = GetNodeAt(e.X, e.Y);
            if (node != null && e.Button == MouseButtons.Left)
            {
                if (OpenEditOnDblClk)
                {
                    BeginCellEdit(node, GetColumnAt(e.X), '\0');
                }
                if (ToggleOnDblClk && node.ModelNode.HasChildren)
                {
                    ToggleExpanded(node);
                }
            }
            base.OnMouseDoubleClick(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            List<TreeTableViewNode> rows = VisibleRows;
            int nRow = _focusedNode == null ? -1 : RowOf(_focusedNode);
            switch (e.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                    int nNext = Math.Max(0, Math.Min(rows.Count - 1, nRow + (e.KeyCode == Keys.Up ? -1 : 1)));
                    if (nNext < rows.Count)
                    {
                        ClickSelect(rows[nNext], MouseButtons.Left);
                        SetFocusedNode(rows[nNext], _nFocusedColumn);
                        EnsureNodeVisible(rows[nNext], _nFocusedColumn);
                    }
                    e.Handled = true;
                    break;
                case Keys.Left:
                case Keys.Right:
                    if (_focusedNode != null && _focusedNode.ModelNode.HasChildren && _focusedNode.Expanded == (e.KeyCode == Keys.Left))
                    {
                        ToggleExpanded(_focusedNode);
                    }
                    e.Handled = true;
                    break;
                case Keys.F2:
                    if (_focusedNode != null)
                    {
                        BeginCellEdit(_focusedNode, _nFocusedColumn, '\0');
                    }
                    e.Handled = true;
                    break;
            }
            base.OnKeyDown(e);
        }

        // The header stays at the top, so scrolling repaints everything.
        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
            Invalidate();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            Invalidate();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateScrollSize();
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        private List<TreeTableViewNode> VisibleRows
        {
            get
            {
                if (_visibleRows == null)
                {
                    _visibleRows = new List<TreeTableViewNode>();
                    AddVisible(SyncedRootNodes, _visibleRows);
                    _rowIndex = new Dictionary<TreeTableViewNode, int>();
                    for (int i = 0; i < _visibleRows.Count; i++)
                    {
                        _rowIndex[_visibleRows[i]] = i;
                    }
                }
                return _visibleRows;
            }
        }

        private int RowOf(TreeTableViewNode node)
        {
            List<TreeTableViewNode> rows = VisibleRows;
            return _rowIndex.TryGetValue(node, out int nRow) ? nRow : -1;
        }

        private static void AddVisible(IEnumerable<TreeTableViewNode> nodes, List<TreeTableViewNode> rows)
        {
            foreach (TreeTableViewNode node in nodes)
            {
                rows.Add(node);
                if (node.Expanded)
                {
                    AddVisible(node.Children, rows);
                }
            }
        }

        // All view nodes; with bIncludeCollapsed the children of collapsed nodes are created as well.
        private IEnumerable<TreeTableViewNode> AllNodes(bool bIncludeCollapsed = false)
        {
            var pending = new Stack<TreeTableViewNode>(Enumerable.Reverse(SyncedRootNodes));
            while (pending.Count > 0)
            {
                TreeTableViewNode node = pending.Pop();
                yield return node;
                if (node.Expanded || bIncludeCollapsed)
                {
                    for (int i = node.Children.Count - 1; i >= 0; i--)
                    {
                        pending.Push(node.Children[i]);
                    }
                }
            }
        }

        private int GetColumnAt(int x)
        {
            int nRight = AutoScrollPosition.X;
            for (int i = 0; i < _columns.Count; i++)
            {
                nRight += _columns[i].Width;
                if (x < nRight)
                {
                    return i;
                }
            }
            return -1;
        }

        private void ClickSelect(TreeTableViewNode node, MouseButtons button)
        {
            bool bChanged = false;
            if (MultiSelect && (ModifierKeys & Keys.Control) != 0)
            {
                node.SelectedState = !node.SelectedState;
                bChanged = true;
            }
            else if (MultiSelect && (ModifierKeys & Keys.Shift) != 0 && _anchorNode != null)
            {
                int nFrom = Math.Min(RowOf(_anchorNode), RowOf(node));
                int nTo = Math.Max(RowOf(_anchorNode), RowOf(node));
                foreach (TreeTableViewNode row in AllNodes())
                {
                    int nIndex = RowOf(row);
                    bool bSelect = nIndex >= nFrom && nIndex <= nTo;
                    bChanged |= row.SelectedState != bSelect;
                    row.SelectedState = bSelect;
                }
            }
            else if (!(node.SelectedState && button != MouseButtons.Left))
            {
                foreach (TreeTableViewNode row in AllNodes())
                {
                    bool bSelect = row == node;
                    bChanged |= row.SelectedState != bSelect;
                    row.SelectedState = bSelect;
                }
            }
            if ((ModifierKeys & Keys.Shift) == 0)
            {
                _anchorNode = node;
            }
            if (bChanged)
            {
                OnSelectionChanged();
            }
        }

        private void ToggleExpanded(TreeTableViewNode node)
        {
            node.Expanded = !node.Expanded;
            OnLayoutChanged();
        }

        private void PaintHeader(Graphics g)
        {
            if (HeaderHeight == 0)
            {
                return;
            }
            g.FillRectangle(SystemBrushes.Control, 0, 0, ClientSize.Width, HeaderHeight);
            int x = AutoScrollPosition.X;
            for (int i = 0; i < _columns.Count; i++)
            {
                ColumnHeader column = _columns[i];
                var bounds = new Rectangle(x, 0, column.Width, HeaderHeight);
                ControlPaint.DrawBorder3D(g, bounds, Border3DStyle.Etched, Border3DSide.Right | Border3DSide.Bottom);
                Rectangle text = Rectangle.FromLTRB(bounds.Left + 4, bounds.Top, bounds.Right - 4, bounds.Bottom);
                if (SmallImageList != null && column.ImageIndex >= 0 && column.ImageIndex < SmallImageList.Images.Count)
                {
                    Image image = SmallImageList.Images[column.ImageIndex];
                    g.DrawImage(image, text.Right - image.Width, bounds.Top + (bounds.Height - image.Height) / 2, image.Width, image.Height);
                    text.Width -= image.Width + 2;
                }
                TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine
                    | (column.TextAlign == HorizontalAlignment.Right ? TextFormatFlags.Right : column.TextAlign == HorizontalAlignment.Center ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left);
                TextRenderer.DrawText(g, column.Text, Font, text, SystemColors.ControlText, flags);
                x += column.Width;
            }
        }

        // Enter and Escape end the edit in the editor control and in the controls inside it (e.g. a combo box next to a
        // link label); choosing an item of a combo box ends it too.
        private void HandleEditKeys(Control control, bool bAttach)
        {
            if (bAttach)
            {
                control.KeyDown += OnEditControlKeyDown;
            }
            else
            {
                control.KeyDown -= OnEditControlKeyDown;
            }
            if (control is ComboBox comboBox)
            {
                if (bAttach)
                {
                    comboBox.SelectionChangeCommitted += OnEditComboBoxCommitted;
                }
                else
                {
                    comboBox.SelectionChangeCommitted -= OnEditComboBoxCommitted;
                }
            }
            foreach (Control child in control.Controls)
            {
                HandleEditKeys(child, bAttach);
            }
        }

        private void OnEditComboBoxCommitted(object sender, EventArgs e)
        {
            // After the combo box has finished its own handling of the choice.
            BeginInvoke(new Action(() =>
            {
                EndCellEdit(true);
                Focus();
            }));
        }

        private void OnEditControlKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
            {
                EndCellEdit(e.KeyCode == Keys.Enter);
                Focus();
                e.Handled = true;
            }
        }

        private void OnEditControlLeave(object sender, EventArgs e)
        {
            EndCellEdit(true);
        }

        private void OnStructureChanged(object sender, EventArgs e)
        {
            int nSelectedBefore = CountSelected(_rootNodes);
            Generation++;
            if (_focusedNode != null && GetViewNode(_focusedNode.ModelNode) != _focusedNode)
            {
                _focusedNode = null;
            }
            OnLayoutChanged();
            if (CountSelected(SyncedRootNodes) != nSelectedBefore)
            {
                OnSelectionChanged();
            }
        }

        // Counts without resyncing, so the count from before a model change can be taken.
        private static int CountSelected(IEnumerable<TreeTableViewNode> nodes)
        {
            int nCount = 0;
            foreach (TreeTableViewNode node in nodes)
            {
                nCount += (node.SelectedState ? 1 : 0) + (node.Expanded && node.CachedChildren != null ? CountSelected(node.CachedChildren) : 0);
            }
            return nCount;
        }

        private void OnColumnsChanged(object sender, EventArgs e)
        {
            // Existing headers are kept so that widths and sort images survive.
            List<TreeTableColumn> modelColumns = _model?.UnderlyingModel.Columns ?? new List<TreeTableColumn>();
            while (_columns.Count > modelColumns.Count)
            {
                _columns.RemoveAt(_columns.Count - 1);
            }
            for (int i = 0; i < modelColumns.Count; i++)
            {
                if (i == _columns.Count)
                {
                    _columns.Add(new ColumnHeader { Width = 120 });
                }
                _columns[i].Text = modelColumns[i].Text;
                _columns[i].TextAlign = modelColumns[i].Alignment;
            }
            OnLayoutChanged();
        }

        private void OnLayoutChanged()
        {
            _visibleRows = null;
            if (_nUpdateCount == 0)
            {
                UpdateScrollSize();
                Invalidate();
            }
        }

        private void UpdateScrollSize()
        {
            AutoScrollMinSize = new Size(_columns.Sum(c => c.Width), HeaderHeight + VisibleRows.Count * RowHeight);
        }
    }

    public class ColumnWidthAdjuster
    {
        private readonly TreeTableView _view;
        private readonly int[] _percentages;

        // The single percentage is the share of the view width that all columns take together.
        public ColumnWidthAdjuster(TreeTableView view, int nPercentage)
            : this(view, null, nPercentage)
        {
        }

        public ColumnWidthAdjuster(TreeTableView view, int[] percentages)
            : this(view, percentages, 0)
        {
        }

        private ColumnWidthAdjuster(TreeTableView view, int[] percentages, int nTotalPercentage)
        {
            _view = view ?? throw new ArgumentNullException(nameof(view));
            _percentages = percentages;
            TotalPercentage = nTotalPercentage;
            _view.ClientSizeChanged += (sender, e) => SetColumnsWidths();
        }

        private int TotalPercentage { get; }

        public void SetColumnsWidths()
        {
            IList<ColumnHeader> columns = _view.Columns;
            int nWidth = _view.ClientSize.Width;
            for (int i = 0; i < columns.Count; i++)
            {
                int nPercentage = _percentages == null ? TotalPercentage / columns.Count : i < _percentages.Length ? _percentages[i] : -1;
                if (nPercentage >= 0)
                {
                    columns[i].Width = Math.Max(20, nWidth * nPercentage / 100);
                }
            }
            _view.Invalidate();
        }
    }

    public class LinkLabelControl : Control
    {
        private const TextFormatFlags TokenFlags = TextFormatFlags.NoPadding | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix;

        private ILinkLabelControlContentProvider _contentProvider;

        public LinkLabelControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
        }

        public ContentAlignment TextAlign { get; set; } = ContentAlignment.MiddleLeft;

        public int VerticalOffset { get; set; }

        public void SetContent(ILinkLabelControlContentProvider contentProvider)
        {
            _contentProvider = contentProvider;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (KeyValuePair<Rectangle, AttributedString> area in LayOutTokens(e.Graphics))
            {
                AttributedString token = area.Value;
                Color color = !token.DrawAsLinkLabel ? ForeColor : token.Enabled ? Color.Blue : Color.Red;
                using (Font font = FontOf(token))
                {
                    TextRenderer.DrawText(e.Graphics, token.Text, font, area.Key, color, TokenFlags);
                }
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            PerformClick(e.Location);
        }

        // What a click at the point (client coordinates) does: a link there tells the content provider; also for automation.
        public void PerformClick(Point location)
        {
            using (Graphics g = CreateGraphics())
            {
                AttributedString link = LayOutTokens(g).Where(area => area.Value.DrawAsLinkLabel && area.Key.Contains(location)).Select(area => area.Value).FirstOrDefault();
                if (link != null)
                {
                    _contentProvider.LinkLabelClicked(link);
                }
            }
        }

        // Where each token of the content goes, one after the other.
        private List<KeyValuePair<Rectangle, AttributedString>> LayOutTokens(Graphics g)
        {
            var areas = new List<KeyValuePair<Rectangle, AttributedString>>();
            bool bTop = TextAlign == ContentAlignment.TopLeft || TextAlign == ContentAlignment.TopCenter || TextAlign == ContentAlignment.TopRight;
            int x = 0;
            foreach (AttributedString token in _contentProvider?.GetStringTokens() ?? Enumerable.Empty<AttributedString>())
            {
                using (Font font = FontOf(token))
                {
                    Size size = TextRenderer.MeasureText(g, token.Text, font, Size.Empty, TokenFlags);
                    int y = VerticalOffset + (bTop ? 0 : (ClientSize.Height - size.Height) / 2);
                    areas.Add(new KeyValuePair<Rectangle, AttributedString>(new Rectangle(x, y, size.Width, size.Height), token));
                    x += size.Width;
                }
            }
            return areas;
        }

        private Font FontOf(AttributedString token)
        {
            return new Font(Font, token.DrawAsLinkLabel ? Font.Style | FontStyle.Underline : Font.Style);
        }
    }

    public class TextBoxCue : TextBox
    {
        private const int WM_PAINT = 0x000F;
        private string _cueText = string.Empty;

        public string CueText
        {
            get { return _cueText; }
            set
            {
                _cueText = value ?? string.Empty;
                Invalidate();
            }
        }

        public bool ShowEvenIfFocused { get; set; }

        // The cue is drawn over the empty native text box.
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == WM_PAINT && TextLength == 0 && CueText.Length > 0 && (ShowEvenIfFocused || !Focused))
            {
                using (Graphics g = CreateGraphics())
                {
                    TextRenderer.DrawText(g, CueText, Font, ClientRectangle, SystemColors.GrayText, BackColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
                }
            }
        }
    }

    public class SplitContainerDpiAware : SplitContainer
    {
    }

    public class IconComboBoxItem
    {
        public IconComboBoxItem(string stText, Icon icon, object tag)
        {
            Text = stText;
            Icon = icon;
            Tag = tag;
        }

        public string Text { get; }

        public Icon Icon { get; }

        public object Tag { get; }

        public override string ToString()
        {
            return Text;
        }
    }

    public class IconComboBox : ComboBox
    {
        public IconComboBox()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                object item = Items[e.Index];
                Rectangle text = e.Bounds;
                if (item is IconComboBoxItem iconItem && iconItem.Icon != null)
                {
                    int nSize = Math.Min(e.Bounds.Height, SystemInformation.SmallIconSize.Height);
                    e.Graphics.DrawIcon(iconItem.Icon, new Rectangle(e.Bounds.Left + 1, e.Bounds.Top + (e.Bounds.Height - nSize) / 2, nSize, nSize));
                    text = Rectangle.FromLTRB(e.Bounds.Left + nSize + 4, e.Bounds.Top, e.Bounds.Right, e.Bounds.Bottom);
                }
                TextRenderer.DrawText(e.Graphics, GetItemText(item), e.Font, text, e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }

    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                collection.Add(item);
            }
        }
    }
}
