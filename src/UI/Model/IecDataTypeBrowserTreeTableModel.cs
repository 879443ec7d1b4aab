/*
 * Builds a flat tree-table model for browsing data types. It adds a single name column and turns
 * each item into one leaf node under the given root, without the child recursion the base class
 * performs.
 */
using _3S.ElreVia.Controls.Controls;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.UI.Renderer;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    internal class IecDataTypeBrowserTreeTableModel : IecPrecompileSetTreeTableModel
    {
        /// <summary>
        /// Passing false makes the base constructor skip its own column, so the column added here
        /// is the only one.
        /// </summary>
        internal IecDataTypeBrowserTreeTableModel() : base(false)
        {
            UnderlyingModel.AddColumn(Strings.ttv_DataTypeBrowser_ColumnHeader, HorizontalAlignment.Left, new ViewNodeDisplayTextRenderer(false), TextBoxTreeTableViewEditor.TextBox, false);
        }

        /// <summary>
        /// Overrides the base so that item children are never expanded. Each item must be a
        /// PrecompileInfoSignature, or the cast throws InvalidCastException.
        /// </summary>
        internal override IEnumerable<IecPrecompileSetNode> CreateNodesFromItems(IEnumerable<PrecompileInfoItem> items, TreeNodeWithName rootNode)
        {
            List<IecDataTypeBrowserNode> result = new List<IecDataTypeBrowserNode>();

            foreach (var item in items)
            {
                result.Add(CreateNode((PrecompileInfoSignature)item, rootNode));
            }

            return result;
        }

        private static IecDataTypeBrowserNode CreateNode(PrecompileInfoSignature item, ITreeTableNode parent)
        {
            var node = new IecDataTypeBrowserNode(item) { Name = item.Name, IsCategoryNode = false, Parent = parent };
            return node;
        }
    }
}
