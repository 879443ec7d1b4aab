/*
 * A handler that navigates to a NavigationItem and returns a bool.
 */
using ELREVIA.IecSymbolPublishing.UI.Presenter.Navigation;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
   public interface IViewListenerSupportsNavigation
   {
      bool NavigateTo(NavigationItem navigationItem);
   }
}
