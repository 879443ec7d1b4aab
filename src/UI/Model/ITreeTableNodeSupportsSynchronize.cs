/*
 * A node that exposes its ISynchronization records and a HintSeverity. DetermineHintSeverity
 * receives a predicate that judges one ISynchronization, as a
 * GenericSynchronizationCheckingAction, and returns a Severity; DetermineSynchronizations returns
 * a Severity without any predicate.
 */
using System.Collections.Generic;
using _3S.ElreVia.Core.Messages;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
   public delegate bool GenericSynchronizationCheckingAction(ISynchronization synchronization);

   public interface ITreeTableNodeSupportsSynchronize
   {
      IEnumerable<ISynchronization> Synchronizations
      {
         get;
      }

      Severity HintSeverity
      {
         get;
      }

      Severity DetermineHintSeverity(GenericSynchronizationCheckingAction checkingAction);

      Severity DetermineSynchronizations();
   }
}
