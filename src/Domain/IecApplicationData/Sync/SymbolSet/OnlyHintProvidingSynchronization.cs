/*
 * Reuses the plain hint synchronization unchanged and adds the symbol set item interface, so a
 * report-only finding with no action can be returned alongside other symbol set item
 * synchronizations.
 */
using System.Diagnostics;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;

namespace ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.SymbolSet
{
    [DebuggerDisplay("Displays: {_stMessage} for EMessageId: {_eMessageId}")]
    class OnlyHintProvidingSynchronization: IecApplicationData.Sync.OnlyHintProvidingSynchronization, ISymbolSetItemSynchronization
    {
        internal OnlyHintProvidingSynchronization(EMessageId eMessageId, string stMessage, Severity eSeverity, int iAffectedColumn) : base(eMessageId, stMessage, eSeverity, iAffectedColumn)
        {
        }
    }
}
