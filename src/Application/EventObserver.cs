/*
 * Validates symbol publishing configuration at the start of each compile. Once all system
 * instances are available, a handler is added to the compile service's BeforeCompile event. For
 * each compile, that handler checks every IecSymbolPublishingObject below the compiled application
 * and collects their messages. Fatal errors are passed to the compile event arguments and the
 * handler stops. Otherwise all messages are written to the publishing message category, which is
 * cleared first, with one summary per error or warning severity in the build category.
 */
namespace ELREVIA.IecSymbolPublishing.Application
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ELREVIA.IecSymbolPublishing.Infrastructure;
    using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
    using _3S.ElreVia.Core.Components;
    using _3S.ElreVia.Core.LanguageModel;
    using _3S.ElreVia.Core.Messages;
    using _3S.ElreVia.Core.Objects;

    /// <summary>
    /// Class for event handling
    /// </summary>
    [TypeGuidAttribute("{33C9D696-9758-458E-A461-8548FDD98580}")]
    [SystemInterface("ELREVIA.IecSymbolPublishing.Application.EventObserver")]
    public class EventObserver : ISystemInstanceRequiresInitialization
    {
        /// <summary>
        /// Created once when the type loads and shared by every summary message written by
        /// SumUpMessages.
        /// </summary>
        private static readonly IMessageCategory BuildCategory = APEnvironment.CreateBuildMessageCategory();

        /// <summary>
        /// This method is called if all System-Interfaces are available
        /// </summary>
        public void OnAllSystemInstancesAvailable()
        {
            var compileService = APEnvironment.LMServiceProvider.CompileService;
            // The handler is added here and never removed, so each call to this method adds one
            // more subscription.
            compileService.BeforeCompile += OnBeforeCompile;
        }

        private void OnBeforeCompile(object sender, CompileEventArgs e)
        {
            // non elrevia application calls BeforeCompile without setting ApplicationGuid
            if (Guid.Empty == e.ApplicationGuid)
            {
                return;
            }

            // Retrieve messages for our object
            var mosAppl = APEnvironment.ObjectMgr.GetMetaObjectStub(APEnvironment.Engine.Projects.PrimaryProject.Handle, e.ApplicationGuid);
            // Finds objects of this type across the primary project, keeps only those under the
            // application stub, and loads each one for reading. The query is lazy and runs in the
            // loop below.
            IEnumerable<IecSymbolPublishingObject> iecSymbolPublishingObjects = APEnvironment.ObjectMgrUtilities.GetAllMetaObjectStubs(APEnvironment.Engine.Projects.PrimaryProject.Handle, typeof(IecSymbolPublishingObject))
                                                                                     .Where(spo => APEnvironment.ObjectMgrUtilities.HasParent(spo, mosAppl))
                                                                                     .Select(spo => APEnvironment.ObjectMgr.GetObjectToRead(spo.ProjectHandle, spo.ObjectGuid).Object).Cast<IecSymbolPublishingObject>();

            var messages = new List<IMessage>();
            foreach (IecSymbolPublishingObject ipo in iecSymbolPublishingObjects)
            {
                // The boolean result is ignored; only the reported messages are used.
                ipo.IsValid(e.ApplicationGuid, out IEnumerable<IMessage> reportedMessages);

                messages.AddRange(reportedMessages);
            }

            // The category is cleared before the fatal check, so on the fatal path it stays empty
            // rather than keeping messages from a previous compile.
            APEnvironment.MessageStorage.ClearMessages(IecSymbolPublishingMessageCategory.Instance);

            // look for fatal errors and build a new collection
            IEnumerable<IMessage> fatalErrors = from IMessage msg in messages
                                                where Severity.FatalError == msg.Severity
                                                select msg;
            if (fatalErrors.Any())
            {
                // If the arguments are not BeforeCompileEventArgs, fatal errors fall through and
                // are stored with all other messages.
                if (e is BeforeCompileEventArgs bce)
                {
                    // First of all: If there is a fatal error then prevent compilation and add the messages to the compile log.
                    ProcessFatalErrors(fatalErrors, bce);
                    return; // there is no point in continuing
                }
            }

            // If there are messages, add them to the message storage and add a summary message for each severity that occurred.
            if (messages.Any())
            {
                foreach (IMessage message in messages)
                {
                    APEnvironment.MessageStorage.AddMessage(IecSymbolPublishingMessageCategory.Instance, message);
                }

                SumUpMessages(messages);
            }
        }

        private static void SumUpMessages(List<IMessage> messages)
        {
            SumUpMessages(messages, Strings.IecSymbolPublishingSummaryErrorMessage_Text, Severity.Error);
            SumUpMessages(messages, Strings.IecSymbolPublishingSummaryWarningMessage_Text, Severity.Warning);
        }

        /// <summary>
        /// Adds at most one summary per severity, however many messages share it. For example, two
        /// errors and no warnings give a single error summary and no warning summary. The format
        /// string receives the category name as its only argument.
        /// </summary>
        private static void SumUpMessages(List<IMessage> messages, string format, Severity severity)
        {
            if (messages.Any(msg => severity == msg.Severity))
            {
                APEnvironment.MessageStorage.AddMessage(
                    BuildCategory,
                    new IecSymbolPublishingSummaryMessage(string.Format(format, Strings.MessageCategory_Name)
                        , severity
                    )
                );
            }
        }

        /// <summary>
        /// Fatal errors go to the compile event arguments, not to message storage.
        /// </summary>
        private static void ProcessFatalErrors(IEnumerable<IMessage> fatalErrors, BeforeCompileEventArgs bce)
        {
            foreach (IMessage message in fatalErrors)
            {
                bce.AddMessage(message);
            }
        }
    }
}
