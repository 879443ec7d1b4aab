using System.Windows.Forms;

namespace ELREVIA.IecSymbolPublishing.UI.Controls
{
  /// Provides functionality to host a CheckBox control in a
  /// ToolStrip. The added host can be used e.g. to layout some
  /// controls in a dockable window such that buttons and checkboxes
  /// can be managed in the same ToolStrip.
  public class ToolStripCheckBox : ToolStripControlHost
  {
    public ToolStripCheckBox()
        : base(new CheckBox())
    {
    }

    public CheckBox CheckBox
    {
      get
      {
        // Not null when built by this constructor, because the host always wraps a CheckBox.
        return Control as CheckBox;
      }
    }
  }
}
