/*
 * Works out, for one symbol set row, the synchronization suggestions and their worst hint
 * severity. The checks run in a fixed order, and the first that applies returns. A node outside an
 * IecSymbolSetTreeTableModel gets nothing. A missing signature yields a single removal suggestion
 * with Error. An error in column 3 yields a single hint-only entry. All other nodes are handed, by
 * item kind, to SymbolSetSynchronizingService, and the severity is the maximum over its results. A
 * single shared instance serves all callers.
 */
using System;
using System.Collections.Generic;

using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.SymbolSet;
using OnlyHintProvidingSynchronization = ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.SymbolSet.OnlyHintProvidingSynchronization;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    /// <summary>
    /// A service to determine symbol set node synchronizations.
    /// </summary>
    internal class IecSymbolSetNodeSynchronizationHelper
    {
        /// <summary>
        /// The private constructor below keeps this the only instance.
        /// </summary>
        internal static IecSymbolSetNodeSynchronizationHelper Instance { get; } = new IecSymbolSetNodeSynchronizationHelper();

        private IecSymbolSetNodeSynchronizationHelper() { }

        /// <summary>
        /// Determines the synchronizations of the given <paramref name="symbolSetNode"/> to keep consistent with the current program state or resp. the current signature.
        /// </summary>
        ///
        /// <param name="symbolSetNode">The symbol set node.</param>
        /// <param name="eHintSeverity">An output parameter that gives the maximum hint severity of any synchronization.</param>
        ///
        /// <returns>The determined synchronization recommendations.</returns>
        internal IEnumerable<ISynchronization> DetermineSynchronizations(IecSymbolSetNode symbolSetNode, out _3S.ElreVia.Core.Messages.Severity eHintSeverity)
        {
            IEnumerable<ISynchronization> synchronizations;

            // Without this model type the row index cannot be looked up, so the result is empty
            // with undefined severity.
            IecSymbolSetTreeTableModel? treeTableModel = symbolSetNode.Model as IecSymbolSetTreeTableModel;
            if (treeTableModel == null)
            {
                eHintSeverity = HintSeverityHelper.s_SeverityUndefined;
                return synchronizations = Array.Empty<ISynchronization>();
            }

            // The row position comes from the model's Sentinel and is passed into every
            // synchronization built below.
            int row = treeTableModel.Sentinel.GetIndex(symbolSetNode);

            // With no signature, removing the item is the only suggestion. Its severity is always
            // Error, and the message names the item's IEC type in user-readable form.
            if (symbolSetNode.Signature == null)
            {
                string message = string.Format(Strings.InvalidPOU_Error, symbolSetNode.SymbolSetItem.IecType.UserReadableName);
                synchronizations = new ISynchronization[]
                {
                    new RemoveSymbolSetItemSynchronization(
                        symbolSetNode.SymbolSetItem,
                        row,
                        EMessageId.ErrPOUNotFound,
                        message)
                };
                eHintSeverity = _3S.ElreVia.Core.Messages.Severity.Error;
                return synchronizations;
            }

            // A column 3 error produces a hint that carries only a message, and the returned
            // severity is taken from that hint.
            if (symbolSetNode.IsErrorInColumn(3))
            {
                var symbolTypeNotFoundSynchronization = new OnlyHintProvidingSynchronization(
                    EMessageId.ErrSymbolTypeNotFound,
                    string.Format(Strings.SymbolTypeNotFound_Error, symbolSetNode.SymbolSetItem.SymbolType),
                    _3S.ElreVia.Core.Messages.Severity.Error,
                    3);
                synchronizations = new ISynchronization[] { symbolTypeNotFoundSynchronization };
                eHintSeverity = symbolTypeNotFoundSynchronization.Severity;
                return synchronizations;
            }

            // Variable items are synchronized against the signature, which is known to be non-null
            // here because of the earlier return. User-defined type items need only the row.
            switch (symbolSetNode.SymbolSetItem)
            {
                case VariableSymbolSetItem variableSymbolSetItem:
                    {
                        synchronizations = SymbolSetSynchronizingService.Instance.Synchronize(variableSymbolSetItem, row, symbolSetNode.Signature!);
                        eHintSeverity = HintSeverityHelper.DetermineMaximumSeverity(synchronizations);
                    }
                    break;
                case UserDefTypeSymbolSetItem userDefinedTypeSymbolSetItem:
                    {
                        synchronizations = SymbolSetSynchronizingService.Instance.Synchronize(userDefinedTypeSymbolSetItem, row);
                        eHintSeverity = HintSeverityHelper.DetermineMaximumSeverity(synchronizations);
                    }
                    break;
                // Item kinds other than these two produce no suggestions.
                default:
                    synchronizations = Array.Empty<ISynchronization>();
                    eHintSeverity = HintSeverityHelper.s_SeverityUndefined;
                    break;
            }
            return synchronizations;
        }
    }
}
