/*
 * Holds a cell's current IecTypeComboBoxItem together with the choices offered for it. Through the
 * base cell data it is drawn as an icon and text. Through the link-label interface it appears as
 * one plain token. The combo-box editor reads Items and Value when editing begins.
 */
using System.Collections.Generic;
using System.Drawing;

using _3S.ElreVia.Controls.Controls;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    internal class EditableComboBoxValue : IconLabelTreeTableViewCellData, ILinkLabelControlContentProvider
    {
        internal IEnumerable<IecTypeComboBoxItem> Items { get; }

        internal IecTypeComboBoxItem Value { get; }

        /// <summary>
        /// The base label text is fixed from value.ToString() here, so value must not be null. Text
        /// re-reads Value on each call.
        /// </summary>
        internal EditableComboBoxValue(Image image, IEnumerable<IecTypeComboBoxItem> items, IecTypeComboBoxItem value) : base(image, value.ToString())
        {
            Items = items;
            Value = value;
        }

        internal string Text => Value.ToString();

        public override string ToString()
        {
            return Text;
        }
    
        #region ILinkLabelControlContentProvider Members

        public IEnumerable<AttributedString> GetStringTokens()
        {
            return new[] { AttributedString.CreateNormalString(Text) };
        }

        /// <summary>
        /// Clicking the token has no effect.
        /// </summary>
        public void LinkLabelClicked(AttributedString attributedString)
        {
        }

        #endregion
    }
}
