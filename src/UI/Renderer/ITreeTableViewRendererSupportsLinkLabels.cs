/*
 * Renderer support for link-label cells: per-cell text, brushes and font from the node and column,
 * x and y offsets, drawing a link label into a Graphics, and drawing an icon, which returns a
 * Rectangle. Some methods take a model column index, others a column index.
 */
using System.Drawing;
using _3S.ElreVia.Controls.Controls;

namespace ELREVIA.IecSymbolPublishing.UI.Renderer
{
   public interface ITreeTableViewRendererSupportsLinkLabels
   {
      int XOffset { get; }
      int YOffset { get; }

      string ConvertToString(TreeTableViewNode node, int nModelColumnIndex);

      Brush GetBackColorBrush(TreeTableViewNode node, int nColumnIndex);

      Brush GetForeColorBrush(TreeTableViewNode node, int nColumnIndex);

      Font CreateFont(TreeTableViewNode node, int nModelColumnIndex);

      void DrawLinkLabelCell(TreeTableViewNode node, int nModelColumnIndex, Graphics g);

      Rectangle DrawIcon(TreeTableViewNode node, int nColumnIndex, Rectangle bounds, Graphics g);
   }
}
