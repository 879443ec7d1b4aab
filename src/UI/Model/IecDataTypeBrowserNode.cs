/*
 * Shows a precompile set tree row whose name column carries the item's name followed by its
 * signature in parentheses. Library id rows show empty text in every column. Other cells, or
 * signature rows whose signature the language model cannot find, use the base text.
 */
using _3S.ElreVia.Core.LanguageModel;

using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    public class IecDataTypeBrowserNode : IecPrecompileSetNode
    {
        public IecDataTypeBrowserNode(PrecompileInfoItem precompileItem) : base(precompileItem)
        {
        }

	    /// <summary>
	    /// The cast throws InvalidCastException when the wrapped item is not a
	    /// PrecompileInfoSignature.
	    /// </summary>
	    public IecPrecompileSignatureId PrecompileId => ((PrecompileInfoSignature) PrecompileItem).PrecompileId;

	    #region ITreeTableNode Members

        public override object GetValue(int nColumnIndex)
		{
            if (IsLibraryIdNode)
            {
                return string.Empty;
            }

			// Only signature items in the name column get the name with its signature; everything else,
			// including a missing signature, uses the base text.
			if (PrecompileItem is PrecompileInfoSignature precompileItemAsSignature && 
                nColumnIndex == IecPrecompileSetTreeTableModel.COLUMNIDX_NAME)
            { 
				// The signature is looked up again on each call, so the text follows the language
				// model's current state.
				var signature = IecLanguageModelService.Instance.SignatureForId(precompileItemAsSignature.PrecompileId);
				if (signature != null)
				{
					return $"{Name} ({Utilities.GetStringRepresentation(signature)})";
				}
			}

			return base.GetValue(nColumnIndex);
		}

        #endregion
    }
}
