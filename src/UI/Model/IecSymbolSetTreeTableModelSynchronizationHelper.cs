/*
 * Provides a single shared helper that gathers the synchronizations of a symbol set model's root
 * nodes into one list, in root order. Only roots whose hint severity counts as available
 * contribute.
 */
using System.Collections.Generic;

using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    internal class IecSymbolSetTreeTableModelSynchronizationHelper
    {
        #region Service

        internal static IecSymbolSetTreeTableModelSynchronizationHelper Instance { get; } = new IecSymbolSetTreeTableModelSynchronizationHelper();
    	
    	private IecSymbolSetTreeTableModelSynchronizationHelper()
    	{
    	}

        #endregion

        #region Methods

        internal IEnumerable<ISynchronization> GetSynchronizations(IecSymbolSetTreeTableModel iecSymbolSetTreeTableModel)
        {
            var synchronizations = new List<ISynchronization>();
            foreach (IecSymbolSetNode aNode in iecSymbolSetTreeTableModel.RootNodes)
            {
                // Roots whose severity is not available add nothing, even if they hold
                // synchronizations.
                if (!HintSeverityHelper.IsSeverityAvailable(aNode.HintSeverity))
                    continue;

                // AddRange keeps every item, so one synchronization held by two roots appears
                // twice.
                synchronizations.AddRange(aNode.Synchronizations);
            }

            return synchronizations;
        }

        #endregion
    }
}
