using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core.Messages;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync;
using ELREVIA.IecSymbolPublishing.UI.Model;

namespace ELREVIA.IecSymbolPublishing
{
    /// <summary>
    /// Static helper methods for determining the most important severity.
    /// </summary>
    internal static class HintSeverityHelper
    {
        /// <summary>
        /// Zero is the value reported when no severity can be determined, for example for an empty
        /// list.
        /// </summary>
        internal static readonly Severity s_SeverityUndefined = (Severity) 0;
        /// <summary>
        /// Largest possible value; severities rank by numeric value, lower means more important, so
        /// this loses every comparison and seeds the aggregation.
        /// </summary>
        static private Severity s_SeverityLowestImportance = (Severity) uint.MaxValue;

        /// <summary>
        /// Set the maximum severity for aggregation to its least important value.
        /// </summary>
        internal static Severity InitializeDetermineMaximumSeverity()
        {
            // Start value for a running aggregation; every real severity compares as more
            // important than this.
            return s_SeverityLowestImportance;
        }

        /// <summary>
        /// Aggregate the maximum severity from <paramref name="eMaxSeverity"/> and <paramref name="eCurrSeverity"/>.
        /// </summary>
        internal static Severity DetermineMaximumSeverity(Severity eMaxSeverity, Severity eCurrSeverity)
        {
            // The smaller numeric value is the more important severity, so Min yields the maximum
            // importance.
            return (Severity) System.Math.Min((uint) eMaxSeverity, (uint) eCurrSeverity);
        }

        /// <summary>
        /// Determine the maximum severity of a list of <see cref="ISynchronization"/> objects.
        /// </summary>
        /// <param name="synchronizations">List of <see cref="ISynchronization"/> objects</param>
        /// <returns>The maximum severity in the list or <see cref="s_SeverityUndefined"/> if the list is empty.</returns>
        internal static Severity DetermineMaximumSeverity(IEnumerable<ISynchronization> synchronizations)
        {
            // Min on an empty sequence would throw, so the empty case returns the undefined value
            // instead.
            if (synchronizations.Any())
            {
                // Same ordering rule as the pairwise overload: the smallest numeric value is the
                // most important.
                return synchronizations.Select(m => m.Severity).Min();
            }
            else
            {
                return s_SeverityUndefined;
            }
        }

        /// <summary>
        /// Finalize the determination of the maximum severity, especially ensure that it has
        /// a meaningful value.
        /// </summary>
        /// <param name="eMaxSeverity">Severity to be finalized</param>
        /// <returns><paramref name="eMaxSeverity"/> if it has a valid value or otherwise the undefined value.</returns>
        internal static Severity FinalizeDetermineMaximumSeverity(Severity eMaxSeverity)
        {
            // If no value was ever aggregated, the seed is still in place and is mapped to
            // undefined so callers never see the sentinel.
            return eMaxSeverity != s_SeverityLowestImportance ? eMaxSeverity : s_SeverityUndefined;
        }

        /// <summary>
        /// Check whether <paramref name="eSeverity"/> is valid.
        /// </summary>
        internal static bool IsValid(Severity eSeverity)
        {
            // Only Error and FatalError count as invalid; warnings and lower pass.
            return Severity.Error != eSeverity && Severity.FatalError != eSeverity;
        }

        /// <summary>
        /// Determine whether <paramref name="eSeverity"/> represents a valid severity for display.
        /// </summary>
        internal static bool IsSeverityAvailable(Severity eSeverity)
        {
            // Both the undefined value and the aggregation seed mean that there is nothing to
            // display.
            return s_SeverityUndefined != eSeverity && s_SeverityLowestImportance != eSeverity;
        }

        /// <summary>
        /// Called at hint checking to determine the maximum severity for the hint text header line.
        /// </summary>
        /// <param name="hintProvidingTableModel">Hint providing table model handled by this editor instance.</param>
        /// <returns>Maximum severity.</returns>
        internal static Severity DetermineMostImportantSeverity(ITableModelProvidesHint hintProvidingTableModel)
        {
            IEnumerable<ITreeTableNodeSupportsSynchronize> nodesWithHint = hintProvidingTableModel.GetNodesWithHint();
            // Seed with the least important value so that the first node's severity always wins
            // the first comparison.
            Severity eMostSevereSeverity = InitializeDetermineMaximumSeverity();

            foreach (ITreeTableNodeSupportsSynchronize node in nodesWithHint)
            {
                // With no nodes the seed survives the loop and is finalized to undefined below.
                eMostSevereSeverity = DetermineMaximumSeverity(eMostSevereSeverity, node.HintSeverity);
            }

            // Turns an untouched seed into the undefined value.
            return FinalizeDetermineMaximumSeverity(eMostSevereSeverity);
        }

        /// <summary>
        /// Determine whether hints text tooltip shall be shown for specified hint severity and hint synchronizations.
        /// </summary>
        /// <param name="eCurrSeverity">Severity to get query</param>
        /// <param name="synchronizations">Synchronizations to get query</param>
        /// <param name="nColumnIndex">Table column for that the tooltip is queried or -1 for the general node tooltip.</param>
        internal static bool IsToDisplayTooltip(Severity eCurrSeverity, IEnumerable<ISynchronization> synchronizations, int nColumnIndex)
        {
            // A null list or a severity with nothing to show gives no tooltip, whatever the
            // column.
            if (IsSeverityAvailable(eCurrSeverity) && synchronizations != null)
            {
                foreach (ISynchronization synchronization in synchronizations)
                {
                    foreach (int iAffectedColumn in synchronization.AffectedColumns)
                    {
                        // Exact match only; -1 matches only a synchronization that lists -1 among
                        // its affected columns.
                        if (nColumnIndex == iAffectedColumn)
                        {
                            return true;
                        }
                    }
                }
            }

            // Also reached when no synchronization affects the requested column.
            return false;
        }

        /// <summary>
        /// Build hint tooltip text for a list of <see cref="ISynchronization"/> objects.
        /// </summary>
        /// <param name="synchronizations">List of <see cref="ISynchronization"/> objects</param>
        /// <param name="stFinalLine">Optional final text line</param>
        /// <param name="nColumnIndex">Table column for that the tooltip is built or -1 for the general node tooltip.</param>
        internal static string BuildTooltipText(IEnumerable<ISynchronization> synchronizations, string stFinalLine, int nColumnIndex = -1)
        {
            // A column index of -1 takes every synchronization; any other index keeps only those
            // that list that column.
            return BuildTooltipText(synchronizations, stFinalLine, s => -1 == nColumnIndex || s.AffectedColumns.Contains(nColumnIndex));
        }

        /// <summary>
        /// Build hint tooltip text for a list of <see cref="ISynchronization"/> objects.
        /// </summary>
        /// <param name="synchronizations">List of <see cref="ISynchronization"/> objects</param>
        /// <param name="stFinalLine">Optional final text line</param>
        /// <param name="synchronizationCheckingAction">Delegate for checking whether synchronization shall be included in the hints text.</param>
        internal static string BuildTooltipText(IEnumerable<ISynchronization> synchronizations, string stFinalLine, GenericSynchronizationCheckingAction synchronizationCheckingAction)
        {
            // An empty sequence gives an empty string rather than a header with no entries.
            if (synchronizations.Any())
            {
                int iItemsInListCount = 0;
                System.Text.StringBuilder tooltipTextBuilder = new System.Text.StringBuilder();

                // The final line is appended only when at least one message passed the filter, so
                // a filtered-out list still gives an empty text.
                bool fOneItemIncluded = false;

                //Max 20 messages in tooltip
                foreach (var message in synchronizations.Where(s => synchronizationCheckingAction(s)).Select(s => s.CreateMessage(0L)))
                {
                    tooltipTextBuilder.AppendLine(message.Text);
                    fOneItemIncluded = true;
                    iItemsInListCount = iItemsInListCount + 1;
                    // Stops after 20 messages and marks the cut with an ellipsis line; for example
                    // 25 matches give 20 lines plus "...".
                    if (iItemsInListCount == 20)
                    {
                        tooltipTextBuilder.AppendLine(@"...");
                        break;
                    }
                }

                if (fOneItemIncluded && !string.IsNullOrEmpty(stFinalLine))
                {
                    tooltipTextBuilder.AppendLine();
                    // A blank line separates the messages from the final line.
                    tooltipTextBuilder.AppendLine(stFinalLine);
                }

                return tooltipTextBuilder.ToString();
            }
            
            return string.Empty;
        }
    }
}
