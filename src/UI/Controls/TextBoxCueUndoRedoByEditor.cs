using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Core.Views;
using System;

namespace ELREVIA.IecSymbolPublishing.UI.Controls
{
  /// <summary>
  /// Cue Textbox with suppressed ELREVIA Undo/Redo standard command handling, so
  /// that the ELREVIA editor does not handle the Undo/Redo commands anymore.
  /// The Undo/Redo commands should be exclusively handled by our textbox only.
  /// </summary>
  internal class TextBoxCueUndoRedoByEditor : TextBoxCue, ISuppressStandardControlHandling
  {
    /// <summary>
    /// <see cref="ISuppressStandardControlHandling.HandleStandardCommandByView(System.Guid)"/>
    /// </summary>
    /// <param name="gdStandardCommand"></param>
    /// <returns></returns>
    public bool HandleStandardCommandByView(Guid gdStandardCommand)
    {
      // Returning true hands Undo and Redo to this text box instead of the editor. Every other
      // standard command is still left to the editor.
      if (Guids.EDIT_UNDO == gdStandardCommand || Guids.EDIT_REDO == gdStandardCommand)
      {
        return true; // Undo/Redo should be exclusively handled by our control
      }
      return false;
    }
  }
}
