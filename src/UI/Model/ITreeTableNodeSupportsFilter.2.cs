/*
 * A node that knows its tree table model and yields a uint filter value for a column index.
 */
using _3S.ElreVia.Controls.Controls;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
  public interface ITreeTableNodeSupportsFilter
  {
    ITreeTableModel Model { get; set; }
    uint GetTextualFilter(int iColumnIndex);
  }
}
