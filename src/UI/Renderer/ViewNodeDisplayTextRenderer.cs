/*
 * Marks problem cells in the highlighting label renderer. Text is drawn red and bold when the
 * model node reports an error for the column. Category and library id nodes of precompile sets are
 * drawn bold. Every check looks up the model node through the node's view on each call.
 */
using System.Drawing;
using _3S.ElreVia.Controls.Controls;
using ELREVIA.IecSymbolPublishing.UI.Model;

namespace ELREVIA.IecSymbolPublishing.UI.Renderer
{
    internal class ViewNodeDisplayTextRenderer : HighlightningLabelTreeTableViewRenderer
    {
        internal ViewNodeDisplayTextRenderer(bool bPathEllipses) : base(bPathEllipses) {}

        protected override Brush GetForeColorBrush(TreeTableViewNode node, int nColumnIndex)
        {
            if (CheckForInvalidity(node, nColumnIndex))
            {
                // A new brush is created on every call; the base renderer's DrawCell disposes it
                // through its using block.
                return new SolidBrush(Color.Red);
            }
            return base.GetForeColorBrush(node, nColumnIndex);
        }

        protected override FontStyle GetFontStyle(TreeTableViewNode node, int nColumnIndex)
        {
            if (CheckForInvalidity(node, nColumnIndex) || CheckForCategory(node))
            { 
                return FontStyle.Bold; 
            }
            return base.GetFontStyle(node, nColumnIndex);
        }

        /// <summary>
        /// An invalid data type set node counts as erroneous in every column. Symbol set and
        /// variable mapping nodes count only in the columns they report as erroneous.
        /// </summary>
        private bool CheckForInvalidity(TreeTableViewNode node, int nColumnIndex)
        {
            ITreeTableNode modelNode = node.View.GetModelNode(node);
            bool isInvalidSymbolSetNodeWithErrorInColumn = IsInvalidSymbolSetNodeWithErrorInColumn(modelNode, nColumnIndex);
            bool isInvalidDataTypeSetNode = modelNode is InvalidDataTypeSetNode;
            bool isInvalidVariableMappingNodeWithErrorInColumn = IsInvalidVariableMappingNodeWithErrorInColumn(modelNode, nColumnIndex);

            return isInvalidSymbolSetNodeWithErrorInColumn || isInvalidDataTypeSetNode || isInvalidVariableMappingNodeWithErrorInColumn;
        }
        private bool IsInvalidSymbolSetNodeWithErrorInColumn(ITreeTableNode modelNode, int nColumnIndex)
        {
            // The == true comparison turns the null from a node of another type into false.
            return (modelNode as InvalidSymbolSetNode)?.IsErrorInColumn(nColumnIndex) == true;
        }

        private bool IsInvalidVariableMappingNodeWithErrorInColumn(ITreeTableNode modelNode, int nColumnIndex)
        {
            return (modelNode as InvalidVariableMappingNode)?.IsErrorInColumn(nColumnIndex) == true;
        }

        /// <summary>
        /// True only for precompile set nodes that are category or library id nodes; any other node
        /// type gives false.
        /// </summary>
        private bool CheckForCategory(TreeTableViewNode node)
        {
            IecPrecompileSetNode precompileSetNode = node.View.GetModelNode(node) as IecPrecompileSetNode;
            return null != precompileSetNode && (precompileSetNode.IsCategoryNode || precompileSetNode.IsLibraryIdNode);
        }
    }
}
