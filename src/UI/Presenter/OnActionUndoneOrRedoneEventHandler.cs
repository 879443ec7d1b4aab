/*
 * Handler type taking the AbstractAction that was undone or redone; UI.Actions resolves against
 * the enclosing namespaces.
 */
namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
   using UI.Actions;

   internal delegate void OnActionUndoneOrRedoneEventHandler(AbstractAction action);
}
