/*
 * Defines a symbol set node that adds no members of its own. All constructor arguments, including
 * the error message ids, pass unchanged to IecSymbolSetNode, so its behavior is the base behavior.
 */
namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
    using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync;
    using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
    using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
    using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
    using ELREVIA.IecSymbolPublishing.UI.Presenter;
    using ITreeTableNode = _3S.ElreVia.Controls.Controls.ITreeTableNode;

    /// <summary>
    /// Its only difference from the base class is its type, which callers can test for.
    /// </summary>
    internal class InvalidSymbolSetNode : IecSymbolSetNode
    {
        public InvalidSymbolSetNode(IecSymbolSetItem item, IecSymbolSet symbolSet, IecDataTypeSet typeSet, EMessageId eErrorMessageIds, IAPEnvironmentFacade apEnvironmentFacade, ISymbolPublishingUndoRedoPerformer symbolPublishingUndoRedoPerformer, IViewListenerSupportsNavigation viewListener) : base(item, symbolSet, typeSet, eErrorMessageIds, apEnvironmentFacade, symbolPublishingUndoRedoPerformer, viewListener)
        {
        }
    }
}
