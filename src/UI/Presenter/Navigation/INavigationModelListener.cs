/*
 * Lets the navigation presenter enable or disable a view element by its editor position.
 */
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter.Navigation
{
   internal interface INavigationModelListener
   {
      void SetEnabled(EEditorPosition eEditorPosition, bool bEnable);
   }
}
