// Stand-in for the host: the compile service's build (events, language models, required libraries) and its compiled view.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.LibManObject;

namespace _3S.ElreVia.StandIn
{
    internal partial class CompileService
    {
        private static readonly IMessageCategory BuildCategory = new BuildMessageCategory();

        // The language models of each application's last build: the compiled view holds their data types.
        private readonly Dictionary<Guid, List<LanguageModel>> _builtLanguageModels = new Dictionary<Guid, List<LanguageModel>>();

        private readonly Dictionary<Guid, CompiledApplicationSet> _compiledSets = new Dictionary<Guid, CompiledApplicationSet>();

        private static TextWriter Out => Host.Current.Out;

        // Null for an application the project does not have.
        public ILMCompiledApplicationSet GetCompiledApplicationSet(Guid applicationGuid)
        {
            return Compiled(applicationGuid);
        }

        public ILMCompiledApplicationTypification GetTypificator(Guid applicationGuid)
        {
            return Compiled(applicationGuid);
        }

        // The application's precompile signatures with the data types of its last build; made anew when the
        // precompile set was reloaded or the application built since.
        private CompiledApplicationSet Compiled(Guid applicationGuid)
        {
            PrecompileSet precompileSet = Host.Current.PrecompileModel.GetApplicationSet(applicationGuid);
            if (precompileSet == null || applicationGuid == Guid.Empty)
            {
                return null;
            }
            if (!_compiledSets.TryGetValue(applicationGuid, out CompiledApplicationSet compiled) || compiled.Generation != precompileSet.Generation)
            {
                _builtLanguageModels.TryGetValue(applicationGuid, out List<LanguageModel> languageModels);
                compiled = new CompiledApplicationSet(precompileSet, languageModels ?? new List<LanguageModel>());
                _compiledSets[applicationGuid] = compiled;
            }
            return compiled;
        }

        // Builds the application from the project's current declarations: BeforeCompile (its fatal messages stop the
        // build), the structured language models of the providers below the application, their required libraries,
        // the compile, AddLateLanguageModel and AfterGenerateCode. Prints the language models and a last line; true
        // when there are no errors.
        public bool Build(Guid applicationGuid)
        {
            Host.Current.PrecompileModel.Load(Host.Current.Project);
            MessageStorage.ClearMessages(BuildCategory);
            Out.WriteLine("------ Build started: application " + Host.Current.ObjectPath(applicationGuid) + " ------");

            var beforeCompile = new BeforeCompileEventArgs(applicationGuid);
            Raise(BeforeCompile, beforeCompile, "BeforeCompile");
            if (beforeCompile.Messages.Any())
            {
                foreach (IMessage message in beforeCompile.Messages)
                {
                    MessageStorage.AddMessage(BuildCategory, message);
                }
                return Summary("the build was stopped before code generation");
            }

            var builder = new LanguageModelBuilder();
            var languageModels = new List<ILanguageModel>();
            foreach (IMetaObject metaObject in Host.Current.Objects.GetDescendants(applicationGuid))
            {
                ILanguageModel languageModel = LanguageModelOf(metaObject, builder);
                if (languageModel != null)
                {
                    languageModels.Add(languageModel);
                }
            }
            PrintRequiredLibraries(applicationGuid);

            _builtLanguageModels[applicationGuid] = languageModels.OfType<LanguageModel>().ToList();
            _compiledSets.Remove(applicationGuid);

            var addLateLanguageModel = new AddLanguageModelEventArgs3(applicationGuid, builder);
            Raise(AddLateLanguageModel, addLateLanguageModel, "AddLateLanguageModel");
            Raise(AfterGenerateCode, new CompileEventArgs(applicationGuid), "AfterGenerateCode");

            foreach (ILanguageModel languageModel in languageModels)
            {
                Print("Language model of " + Host.Current.ObjectPath(languageModel.LanguageModelObject), languageModel);
            }
            foreach (ILanguageModel languageModel in addLateLanguageModel.StructuredLanguageModelList)
            {
                Print("Late language model of " + Host.Current.ObjectPath(languageModel.LanguageModelObject), languageModel);
            }
            return Summary(null);
        }

        private static IMessageStorage2 MessageStorage => Host.SharedService<IMessageStorage2>(typeof(IMessageStorage2));

        // The structured language model of a provider (the plug-in's providers give no text one); null for other
        // objects, objects excluded from the build and providers that fail (reported).
        private static ILanguageModel LanguageModelOf(IMetaObject metaObject, LanguageModelBuilder builder)
        {
            if (!(metaObject.Object is IStructuredLanguageModelProvider provider)
                || Host.Current.LMServiceProvider.LanguageModelProviderService.IsExcludedFromBuild(metaObject.ProjectHandle, metaObject.ObjectGuid))
            {
                return null;
            }
            try
            {
                return provider.GetStructuredLanguageModel(builder);
            }
            catch (Exception exception)
            {
                ReportFailure("The language model of " + metaObject.Name, exception, metaObject.ObjectGuid);
                return null;
            }
        }

        // What each of the plug-in's required-library consumers needs for the objects of its type in the application.
        private static void PrintRequiredLibraries(Guid applicationGuid)
        {
            foreach (IRequiredLibraryConsumer consumer in Host.PlugInInstances<IRequiredLibraryConsumer>())
            {
                if (!Host.Current.Objects.GetDescendants(applicationGuid).Any(metaObject => consumer.ManagedObjectType.IsInstanceOfType(metaObject.Object)))
                {
                    continue;
                }
                Out.WriteLine("Required libraries of " + consumer.Consumer + ":");
                foreach (IRequiredLibrary library in consumer.RequiredLibraries)
                {
                    switch (library)
                    {
                        case IRequiredPlaceholderLibrary placeholder:
                            Out.WriteLine("  placeholder " + placeholder.Placeholder + " (default " + placeholder.DefaultResolution + ")");
                            break;
                        case IRequiredInterfaceLibrary interfaceLibrary:
                            Out.WriteLine("  interface " + interfaceLibrary.DisplayName);
                            break;
                        default:
                            Out.WriteLine("  " + library);
                            break;
                    }
                }
            }
        }

        // Every handler is called, a failing one is reported as a build error.
        private static void Raise<TArgs>(EventHandler<TArgs> handlers, TArgs args, string stEvent)
        {
            foreach (EventHandler<TArgs> handler in handlers?.GetInvocationList().Cast<EventHandler<TArgs>>() ?? Enumerable.Empty<EventHandler<TArgs>>())
            {
                try
                {
                    handler(null, args);
                }
                catch (Exception exception)
                {
                    ReportFailure(stEvent + " of " + handler.Method.DeclaringType?.FullName, exception, Guid.Empty);
                }
            }
        }

        private static void ReportFailure(string stWhat, Exception exception, Guid objectGuid)
        {
            while (exception is TargetInvocationException && exception.InnerException != null)
            {
                exception = exception.InnerException;
            }
            string stText = stWhat + " failed: " + exception.GetType().Name + ": " + exception.Message;
            if (Host.Current.Switches.Contains("debug"))
            {
                stText += Environment.NewLine + exception.StackTrace;
            }
            MessageStorage.AddMessage(BuildCategory, new BuildMessage(stText, objectGuid));
        }

        private static void Print(string stTitle, ILanguageModel languageModel)
        {
            Out.WriteLine("---- " + stTitle + " ----");
            Out.WriteLine(languageModel is LanguageModel own && own.IsEmpty ? "(empty)" : languageModel.ToString());
        }

        // The last line: errors and warnings of the build category.
        private static bool Summary(string stStopped)
        {
            IMessage[] messages = MessageStorage.GetMessages(BuildCategory);
            int nErrors = messages.Count(message => message.Severity == Severity.Error || message.Severity == Severity.FatalError);
            int nWarnings = messages.Count(message => message.Severity == Severity.Warning);
            bool bSucceeded = nErrors == 0 && stStopped == null;
            Out.WriteLine("Build " + (bSucceeded ? "succeeded" : "failed") + ": " + nErrors + " errors, " + nWarnings + " warnings"
                + (stStopped == null ? string.Empty : " (" + stStopped + ")"));
            return bSucceeded;
        }

        // A build error of the host itself (a provider or handler that failed).
        private class BuildMessage : IMessage
        {
            public BuildMessage(string stText, Guid objectGuid)
            {
                Text = stText;
                ObjectGuid = objectGuid;
            }

            public int ProjectHandle => Host.ProjectHandle;

            public Guid ObjectGuid { get; }

            public long Position => 0;

            public short PositionOffset => 0;

            public short Length => 0;

            public string Text { get; }

            public Severity Severity => Severity.Error;
        }
    }
}
