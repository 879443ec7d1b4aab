/*
 * Back and forward navigation requests coming from the navigation view.
 */
namespace ELREVIA.IecSymbolPublishing.UI.Presenter.Navigation
{
   internal interface INavigationViewListener
   {
      void NavigateBack();

      void NavigateForward();
   }
}
