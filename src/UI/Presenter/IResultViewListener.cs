/*
 * Result view callbacks with navigation support: initialize, switch to or from flat-list
 * presentation, determine all published variables, and generate code.
 */
namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
   public interface IResultViewListener: IViewListenerSupportsNavigation
   {
      void Initialize();

      void PresentationStyleChanged(bool bFlatList);

      void DetermineAllPublishedVariables();

      void GenerateCode();
   }
}
