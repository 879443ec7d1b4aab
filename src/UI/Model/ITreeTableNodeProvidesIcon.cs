/*
 * A node that supplies an Image for a given column index.
 */
using System.Drawing;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
	public interface ITreeTableNodeProvidesIcon
	{
		Image GetImage(int nColumnIndex);
	}
}
