/*
 * Wraps an IEC variable-access object and forwards init-POU creation, type and node setup,
 * online-change preparation and alarm-group mapping to it. Every member is virtual, so a subclass
 * can replace single steps and still call the base to forward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess;
using _3S.ElreVia.Core.LanguageModel;
using LmIecVarAccess = ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.ILmIecVarAccess4;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision
{
    abstract internal class AbstractLmIecVarAccessDecorator
    {
        protected readonly LmIecVarAccess _lmIecVarAccess;

        protected AbstractLmIecVarAccessDecorator(ILmIecVarAccess lmIecVarAccess)
        {
            // The explicit cast to the ILmIecVarAccess4 alias throws InvalidCastException in the
            // constructor if the passed object lacks that interface.
            _lmIecVarAccess = (LmIecVarAccess)lmIecVarAccess;
        }

        internal virtual void CreateInitPou(_3S.ElreVia.Core.LanguageModel.ILanguageModel lm, Guid gdObject)
        {
            _lmIecVarAccess.CreateInitPou(lm, gdObject);
        }

        internal virtual void InitTypesAndNodes()
        {
            // An empty sequence means no IecVarAccessFeatureFlag is requested.
            _lmIecVarAccess.InitTypesAndNodes(Enumerable.Empty<IecVarAccessFeatureFlag>());
        }

        internal virtual void CreatePrepareOnlineChangePou(_3S.ElreVia.Core.LanguageModel.ILanguageModel lm)
        {
            _lmIecVarAccess.CreatePrepareOnlineChangePou(lm);
        }

        internal virtual void SetMappedAlarms(IEnumerable<Guid> alarmGroups)
        {
            _lmIecVarAccess.SetMappedAlarmGroups(alarmGroups);
        }
    }
}
