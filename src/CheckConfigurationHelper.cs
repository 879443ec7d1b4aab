/*
 * Validates an IEC symbol publishing configuration and republishes its results into the shared
 * message storage. Earlier messages for the object are removed first, then the object's own
 * validation messages and each view listener's messages are added. Listener severities are folded
 * into one maximum. A success info message is added only when both the object check and that
 * combined severity pass.
 */
using System;
using System.Linq;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing
{
    internal static class CheckConfigurationHelper
    {
        internal static void CheckConfiguration(IViewListener[] viewListeners, IMetaObject metaObject, Guid gdApp)
        {
            // If metaObject is null or holds another object type, the method returns without
            // removing or adding any message.
            var obj = metaObject?.Object as IecSymbolPublishingObject;
            if (obj is null)
                return;

            // Clearing first keeps repeated checks from piling up duplicate messages for the same
            // object.
            APEnvironment.MessageStorage.RemoveMessages(IecSymbolPublishingMessageCategory.Instance,
                msg => msg.ObjectGuid == obj.MetaObject.ObjectGuid);

            var isValid = obj.IsValid(gdApp, out var messages);
            foreach (var message in messages)
                APEnvironment.MessageStorage.AddMessage(IecSymbolPublishingMessageCategory.Instance, message);

            var severity = HintSeverityHelper.InitializeDetermineMaximumSeverity();

            foreach (var viewListener in viewListeners)
            {
                var validationMessages = viewListener.ValidateConfiguration(out var structViewListenerValidationSeverity);
                foreach (var message in validationMessages)
                {
                    (message as IecSymbolPublishingMessage)?.CompleteMessage(metaObject);
                    APEnvironment.MessageStorage.AddMessage(IecSymbolPublishingMessageCategory.Instance, message);
                }

                severity = HintSeverityHelper.DetermineMaximumSeverity(severity, structViewListenerValidationSeverity);
            }

            severity = HintSeverityHelper.FinalizeDetermineMaximumSeverity(severity);
            // The &= lets the combined listener severity only clear isValid, never set it.
            isValid &= HintSeverityHelper.IsValid(severity);

            if (isValid)
            {
                // Only the object's own messages are checked for warnings; listener messages do
                // not switch to the warnings variant.
                var message = messages.Any(msg => Severity.Warning == msg.Severity)
                    ? new IecSymbolPublishingMessage(Strings.ConfigurationValidatedWithWarnings_Info, metaObject,
                        Severity.Information)
                    : new IecSymbolPublishingMessage(Strings.ConfigurationValidatedSuccessfully_Info, metaObject,
                        Severity.Information);
                APEnvironment.MessageStorage.AddMessage(IecSymbolPublishingMessageCategory.Instance, message);
            }
        }
    }
}
