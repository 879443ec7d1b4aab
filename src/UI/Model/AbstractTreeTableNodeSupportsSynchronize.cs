/*
 * Caches the hint severity of a tree table node that can be synchronized. The first read of
 * HintSeverity calls the subclass's DetermineSynchronizations once and keeps the result. Later
 * reads return the kept value until ResetSynchronizations clears the flag. Subclasses publish
 * their synchronizations through the protected Synchronizations setter. DetermineHintSeverity
 * reads HintSeverity first, so the determination has run before it combines the severities of the
 * synchronizations that the caller's predicate accepts.
 */
using ELREVIA.IecSymbolPublishing.Domain;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync;
using System.Collections.Generic;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    /// <summary>
    /// Common implementation for all nodes supporting synchronization through creation of online change actions.
    /// </summary>
    public abstract class AbstractTreeTableNodeSupportsSynchronize : ITreeTableNodeSupportsSynchronize
    {
        #region members
        IEnumerable<ISynchronization> _aSynchronization;
        _3S.ElreVia.Core.Messages.Severity _eHintSeverity;
        /// <summary>
        /// Tells whether _eHintSeverity holds a computed value; it is false after construction and
        /// after each ResetSynchronizations call.
        /// </summary>
        bool _bHintSeverityDetermined;
        #endregion

        #region methods
        public abstract _3S.ElreVia.Core.Messages.Severity DetermineSynchronizations();

        protected AbstractTreeTableNodeSupportsSynchronize()
        {
            _aSynchronization = null;
            _eHintSeverity = default(_3S.ElreVia.Core.Messages.Severity);
            _bHintSeverityDetermined = false;
        }

        protected void ResetSynchronizations()
        {
            // Only the flag is cleared. Synchronizations and the cached severity keep their old
            // values until the next HintSeverity read recomputes them.
            _bHintSeverityDetermined = false;
        }
        #endregion

        #region ITreeTableNodeSupportsSynchronize implementation
        public IEnumerable<ISynchronization> Synchronizations
        {
            get { return _aSynchronization; }
            protected set { _aSynchronization = value; }
        }

        public _3S.ElreVia.Core.Messages.Severity HintSeverity
        {
            get
            {
                if (_bHintSeverityDetermined)
                {
                    return _eHintSeverity;
                }
                _eHintSeverity = DetermineSynchronizations();
                _bHintSeverityDetermined = true;
                return _eHintSeverity;
            }
        }

        public _3S.ElreVia.Core.Messages.Severity DetermineHintSeverity(GenericSynchronizationCheckingAction checkingAction)
        {
            // The value is discarded. The read is made for its side effect of running
            // DetermineSynchronizations when nothing is cached yet.
            var ignored = HintSeverity;
            var eResult = HintSeverityHelper.InitializeDetermineMaximumSeverity();
            // The collection starts as null and is only set through the Synchronizations setter.
            foreach (var sync in _aSynchronization)
            {
                if (checkingAction(sync))
                {
                    eResult = HintSeverityHelper.DetermineMaximumSeverity(eResult, sync.Severity);
                }
            }
            return HintSeverityHelper.FinalizeDetermineMaximumSeverity(eResult);
        }
        #endregion
    }
}
