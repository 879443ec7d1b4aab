/*
 * Works out the synchronization hints for the nodes of an alarm-group set and gathers them across
 * a model. DetermineSynchronizations checks a node's AlarmGroupEntry. When the entry is invalid,
 * it returns one remove synchronization, and that synchronization's severity becomes the hint
 * severity. Otherwise it returns an empty sequence with undefined severity. GetSynchronizations
 * reads the Synchronizations each root node stored when it last ran DetermineSynchronizations, so
 * it reflects only the most recent determination.
 */
using System;
using System.Collections.Generic;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Spawning;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.AlarmGroup;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.Domain.AlarmGroupEditing;

namespace ELREVIA.IecSymbolPublishing.UI.Model.AlarmGroup
{
    internal static class AlarmGroupSetTreeTableNodeSynchronizationsHelper
    {
        internal static IEnumerable<ISynchronization> GetSynchronizations(AlarmGroupSetTreeTableModel alarmGroupSetTreeTableModel)
        {
            List<ISynchronization> synchronizations = new List<ISynchronization>();
            foreach (AlarmGroupSetTreeTableNode node in alarmGroupSetTreeTableModel.RootNodes)
            {
                // Root nodes without an available hint severity are skipped, so any
                // synchronizations they hold are not collected.
                if (HintSeverityHelper.IsSeverityAvailable (node.HintSeverity))
                {
                    synchronizations.AddRange(node.Synchronizations);
                }
            }
            return synchronizations;
        }

        internal static IEnumerable<ISynchronization> DetermineSynchronizations(AlarmGroupSetTreeTableNode alarmGroupSetTreeTableNode, out Severity eHintSeverity)
        {
            // These defaults are returned unchanged for a null node or a valid entry.
            IEnumerable<ISynchronization> synchronizations = Array.Empty<ISynchronization>();
            eHintSeverity = HintSeverityHelper.s_SeverityUndefined;

            if (alarmGroupSetTreeTableNode != null)
            {
                ISynchronization synchronization = GetRemoveSynchronization(alarmGroupSetTreeTableNode);
                if (synchronization != null)
                {
                    synchronizations = new ISynchronization[] { synchronization };
                    eHintSeverity = synchronization.Severity;
                }
            }

            return synchronizations;
        }

        private static RemoveAlarmGroupEntrySynchronization GetRemoveSynchronization(AlarmGroupSetTreeTableNode alarmGroupSetTreeTableNode)
        {
            IecSymbolPublishingMessage iecMessage;
            // A null node passes a null entry into validation because of the null-conditional
            // access.
            if (!AlarmGroupEntrySetValidationService.IsValid(alarmGroupSetTreeTableNode?.AlarmGroupEntry, out iecMessage))
            {
                // The validation message is handed to the synchronization, so the hint can explain
                // why the entry should be removed.
                return RemoveAlarmGroupEntrySynchronization.CreateRemoveAlarmGroupEntrySynchronization(alarmGroupSetTreeTableNode, iecMessage);
            }

            return null;
        }
    }
}
