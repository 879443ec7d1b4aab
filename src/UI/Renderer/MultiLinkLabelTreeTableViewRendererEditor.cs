using System.Windows.Forms;
using _3S.ElreVia.Controls.Controls;
using ELREVIA.IecSymbolPublishing.UI.Controls;
using ELREVIA.IecSymbolPublishing.UI.Model;

namespace ELREVIA.IecSymbolPublishing.UI.Renderer
{
    /// <summary>
    /// The <see cref="ITreeTableViewEditor"/> for cells holding one or more links: it shows the cell's
    /// <see cref="ILinkLabelControlContentProvider"/> in a <see cref="LinkLabelAndIconControl"/>, so its links can be clicked.
    /// </summary>
    internal class MultiLinkLabelTreeTableViewRendererEditor : AbstractLinkLabelTreeTableViewRendererEditor
                                                             , ITreeTableViewEditor
    {
        /// <summary>
        /// Gets the one and only instance of this class.
        /// </summary>
        public static ITreeTableViewEditor Editor { get; } = new MultiLinkLabelTreeTableViewRendererEditor();

        #region Overrides of AbstractLinkLabelTreeTableViewRendererEditor
        protected override Control CreateLinkLabelControl(TreeTableViewNode node, int nColumnIndex, TreeTableView view, bool bForEditor)
        {
            // Cells without a content provider have no links, so no control is built for them.
            if (!(node.CellValues[nColumnIndex] is ILinkLabelControlContentProvider labelContentProvider))
                return null;

            // The icon is the one the node provides for this column, as the renderer draws it; a
            // null icon hides the icon label. The provider is kept in Tag for AcceptEdit.
            LinkLabelAndIconControl result = new LinkLabelAndIconControl { Tag = labelContentProvider };
            result.SetIcon((view.GetModelNode(node) as ITreeTableNodeProvidesIcon)?.GetImage(nColumnIndex));
            InitializeLinkLabelControl(result, result.LinkLabelControl, labelContentProvider, node, nColumnIndex, view, bForEditor);
            return result;
        }

        /// <summary>
        /// Links are only navigated, never edited, so the cell's content provider is returned
        /// unchanged.
        /// </summary>
        public override object AcceptEdit(TreeTableViewNode node, Control control)
        {
            return control.Tag;
        }
        #endregion
    }
}
