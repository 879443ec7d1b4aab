/*
 * Basic named tree node with a list of IecPrecompileSetNode children. It shows its name in the
 * name column only and is read-only. Category roots are plain instances flagged with
 * IsCategoryNode, and IecPrecompileSetNode derives from this class.
 */
using _3S.ElreVia.Controls.Controls;
using System.Collections.Generic;
using System.Diagnostics;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    [DebuggerDisplay("{Name}")]
    public class TreeNodeWithName : ITreeTableNode
    {
        public string Name { get; internal set; } = string.Empty;

        /// <summary>
        /// Public field, so callers can add children directly and bypass AddChild and its Parent
        /// assignment.
        /// </summary>
        public List<IecPrecompileSetNode> Children = new List<IecPrecompileSetNode>();

        public TreeNodeWithName()
        {
        }


        public int ChildCount { get { return Children.Count; } }

        public bool HasChildren { get { return ChildCount > 0; } }
        public bool IsCategoryNode { get; internal set; }

        public bool IsLibraryIdNode { get; internal set; }

        public ITreeTableNode Parent { get; internal set; }

        public void AddChildren(List<IecPrecompileSetNode> children)
        {
            foreach (var child in children)
            {
                AddChild(child);
            }
        }


        /// <summary>
        /// Null children are skipped. The child's Parent is overwritten with this node, whatever it
        /// held before.
        /// </summary>
        public void AddChild(IecPrecompileSetNode child)
        {
            if (null != child)
            {
                child.Parent = this;
                Children.Add(child);
            }
        }


        /// <summary>
        /// Throws ArgumentOutOfRangeException for an index outside 0 to ChildCount-1.
        /// </summary>
        public ITreeTableNode GetChild(int nIndex)
        {
            return Children[nIndex];
        }

        public int GetIndex(ITreeTableNode node)
        {
            // Returns -1 for any node; Children is not searched.
            return -1;
        }

        /// <summary>
        /// Only the name column yields a value; every other column shows empty text.
        /// </summary>
        public virtual object GetValue(int nColumnIndex)
        {
            if (nColumnIndex == (int)IecPrecompileSetTreeTableModel.COLUMNIDX_NAME)
            {
                return Name;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Nodes are read-only: this is false for every column, and SetValue and SwapChildren
        /// ignore their input.
        /// </summary>
        public bool IsEditable(int nColumnIndex)
        {
            return false;
        }

        public void SetValue(int nColumnIndex, object value)
        {
        }

        public void SwapChildren(int nIndex1, int nIndex2)
        {
            // do nothing
        }

        /// <summary>
        /// Two nodes are equal when their names match and their parents are equal, so same-named
        /// siblings compare equal even if they wrap different items. Parent comparison reaches this
        /// override again, recursing up to the roots.
        /// </summary>
        public override bool Equals(object obj)
        {
            var node = obj as TreeNodeWithName;
            return node != null &&
                   Name == node.Name &&
                   EqualityComparer<ITreeTableNode>.Default.Equals(Parent, node.Parent);
        }

        public override int GetHashCode()
        {
            // Hashes the same two fields as Equals so that equal nodes hash alike; the parent hash
            // recurses up the chain in the same way.
            var hashCode = -512206829;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1521134295 + EqualityComparer<ITreeTableNode>.Default.GetHashCode(Parent);
            return hashCode;
        }
    }
}
