/*
 * A renderer that holds the filter text and a uint mask of relevant columns, and gives an icon's x
 * offset for a node and model column.
 */
namespace ELREVIA.IecSymbolPublishing.UI.Model
{
  public interface ITreeTableViewRendererSupportsFilter
  {
    string Filter { get; set; }
    uint RelevantColumns { get; set; }

    int GetXOffsetIcon(ITreeTableNodeProvidesIcon iconProvidingNode, int nModelColumnIndex);
  }
}
