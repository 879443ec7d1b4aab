/*
 * Extends the text box editor so it can open cells whose value is a link-label content provider.
 * It flattens the provider's tokens into plain text for the box. An accepted edit returns the
 * box's text as a string, not a provider.
 */
using System.Text;

using _3S.ElreVia.Controls.Controls;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    internal class TextBoxEditorSupportsLinkLabelControlContentProvider : TextBoxTreeTableViewEditor
    {
        /// <summary>
        /// One shared instance; the private constructor stops further instances.
        /// </summary>
        internal static readonly ITreeTableViewEditor Instance = new TextBoxEditorSupportsLinkLabelControlContentProvider();

        private TextBoxEditorSupportsLinkLabelControlContentProvider()
        {
        }

        protected override string ConvertToString(object value)
        {
            var support = value as ILinkLabelControlContentProvider;
            if (support == null)
            {
                return base.ConvertToString(value);
            }

            // Tokens are joined with no separator; tokens "A" and "B" become "AB".
            var sb = new StringBuilder();
            foreach ( var token in support.GetStringTokens() )
            {
                sb.Append(token.Text);
            }

            return sb.ToString();
        }

        public override object AcceptEdit(TreeTableViewNode node, System.Windows.Forms.Control control)
        {
            // Controls other than a TextBox are handled by the base editor.
            if (!(control is System.Windows.Forms.TextBox edit))
            {
                return base.AcceptEdit(node, control);
            }

            return edit.Text;
        }
    }
}
