// Stand-in for the host API namespace `_3S.ElreVia.Core.Components`, declared from the plug-in's calls.
using System;
using System.Collections.Generic;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Messages;

namespace _3S.ElreVia.Core.Components
{
    public class BeforeCompileEventArgs : CompileEventArgs
    {
        private readonly List<IMessage> _messages = new List<IMessage>();

        public BeforeCompileEventArgs(Guid applicationGuid)
            : base(applicationGuid)
        {
        }

        // Messages that stop the build.
        public IEnumerable<IMessage> Messages => _messages;

        public void AddMessage(IMessage message)
        {
            _messages.Add(message);
        }
    }

    public interface IRequiredLibrary
    {
    }

    public interface IRequiredLibraryConsumer
    {
        string Consumer { get; }

        Type ManagedObjectType { get; }

        IEnumerable<IRequiredLibrary> RequiredLibraries { get; }
    }

    public interface ISystemInstanceRequiresInitialization
    {
        void OnAllSystemInstancesAvailable();
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class StorageDefaultValueEmptyCollectionAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class SystemInterfaceAttribute : Attribute
    {
        public SystemInterfaceAttribute(string stName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
    public class TypeGuidAttribute : Attribute
    {
        public TypeGuidAttribute(string stGuid)
        {
            Guid = new Guid(stGuid);
        }

        public Guid Guid { get; }
    }
}
