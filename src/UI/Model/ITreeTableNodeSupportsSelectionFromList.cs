/*
 * Lets a tree-table node tell, per column, whether its cell offers list selection.
 */
namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    public interface ITreeTableNodeSupportsSelectionFromList
    {
        bool IsSelectionFromListSupported(int nColumnIndex);
    }
}
