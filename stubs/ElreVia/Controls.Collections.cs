// Stand-in for the host API namespace `_3S.ElreVia.Controls.Collections`, declared from the plug-in's calls.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using _3S.ElreVia.Controls.Controls;

namespace _3S.ElreVia.Controls.Collections
{
    // What TreeTableView.Nodes and SelectedNodes return: a read-only list of view nodes.
    public class TreeTableViewNodeCollection : ReadOnlyCollection<TreeTableViewNode>
    {
        public TreeTableViewNodeCollection(IList<TreeTableViewNode> nodes)
            : base(nodes)
        {
        }
    }
}
