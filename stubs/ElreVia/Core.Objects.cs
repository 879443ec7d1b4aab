// Stand-in for the host API namespace `_3S.ElreVia.Core.Objects`, declared from the plug-in's calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Spawning;

namespace _3S.ElreVia.Core.Objects
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DefaultDuplicationAttribute : Attribute
    {
        public DefaultDuplicationAttribute()
            : this(DuplicationMethod.Deep)
        {
        }

        public DefaultDuplicationAttribute(DuplicationMethod method)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DefaultSerializationAttribute : Attribute
    {
        public DefaultSerializationAttribute(string stName)
        {
            Name = stName;
        }

        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class StorageDefaultValueAttribute : Attribute
    {
        public StorageDefaultValueAttribute(object value)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Field | AttributeTargets.Property)]
    public class StorageVersionAttribute : Attribute
    {
        public StorageVersionAttribute(string stVersion)
        {
        }
    }

    public enum DuplicationMethod
    {
        Disabled,
        AddIfNotExists,
        Shallow,
        Deep,
        Clone,
        Skip,
        CopyReference,
    }

    // Base of persisted objects: their state is the members marked [DefaultSerialization].
    public abstract class GenericObject2
    {
        protected GenericObject2()
        {
        }

        // A memberwise (shallow) copy.
        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        // Called after the object was read from an archive.
        public virtual void AfterDeserialize()
        {
        }
    }

    public interface IEditor
    {
        int ProjectHandle { get; }

        Guid ObjectGuid { get; }

        IMetaObject GetObjectToRead();

        IMetaObject GetObjectToModify();

        void Reload();

        void Save(bool bCommit);

        // The frame hands an editor the object it shows.
        void SetObject(int nProjectHandle, Guid objectGuid);
    }

    public interface IEmbeddedObject
    {
    }

    public interface IMetaObject
    {
        int ProjectHandle { get; }

        Guid ObjectGuid { get; }

        Guid ParentObjectGuid { get; }

        string Name { get; }

        IObject Object { get; }

        Guid[] SubObjectGuids { get; }

        bool IsToModify { get; }
    }

    public interface IMetaObjectStub
    {
        int ProjectHandle { get; }

        Guid ObjectGuid { get; }

        Guid ParentObjectGuid { get; }

        string Name { get; }

        Type ObjectType { get; }
    }

    public interface IMetaObjectStub2 : IMetaObjectStub
    {
        // Ticks of the last modification.
        long TimeStamp { get; }
    }

    public interface IObject
    {
        IMetaObject MetaObject { get; set; }

        IEmbeddedObject[] EmbeddedObjects { get; }

        Guid Namespace { get; }

        IUniqueIdGenerator UniqueIdGenerator { get; }

        bool CanRename { get; }

        bool AcceptsChildObject(Type childObjectType);

        bool AcceptsParentObject(IObject parentObject);

        int CheckRelationships(IObject parentObject, IObject[] childObjects);

        bool CheckName(string stName);

        void HandleRenamed();

        string GetContentString(ref long nPosition, ref int nLength, bool bWord);

        string GetPositionText(long nPosition);
    }

    public interface IObjectFactory
    {
        Guid Namespace { get; }

        string Name { get; }

        string Description { get; }

        Icon SmallIcon { get; }

        Icon LargeIcon { get; }

        string ObjectBaseName { get; }

        Type ObjectType { get; }

        Type[] EmbeddedObjectTypes { get; }

        Control WizardPage { get; }

        Control ObjectNameControl { get; }

        bool AcceptsParentObject(IObject parentObject);

        IObject Create();

        IObject Create(string[] stBatchArguments);

        void ObjectCreated(int nProjectHandle, Guid guidObject);
    }

    public interface IObjectManager
    {
        bool ExistsObject(int nProjectHandle, Guid objectGuid);

        IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid);

        IMetaObject GetObjectToRead(int nProjectHandle, Guid objectGuid);
    }

    public interface IObjectManager8 : IObjectManager
    {
        event EventHandler<ObjectEventArgs> ObjectAdded;

        event EventHandler<ObjectEventArgs> ObjectModified;

        event EventHandler<ObjectRenamedEventArgs> ObjectRenamed;

        event EventHandler<ObjectCancelEventArgs> ObjectRemoving;

        event EventHandler<ObjectRemovedEventArgs> ObjectRemoved;

        void AddObject(int nProjectHandle, Guid parentGuid, Guid objectGuid, IObject obj, string stName, int nIndex);

        IMetaObject GetObjectToModify(int nProjectHandle, Guid objectGuid);

        bool IsObjectToModify(IMetaObject metaObject);

        void SetObject(IMetaObject metaObject, bool bCommit, IEditor editor);

        bool IsLoadProjectFinished(int nProjectHandle, out int nRemainingLibsToLoad);

        void FinishLoadProject(int nProjectHandle);

        IProjectStructure GetProjectStructure(int nProjectHandle);
    }

    public interface IProject
    {
        int Handle { get; }

        string Id { get; }

        bool Dirty { get; }

        Guid ActiveApplication { get; }
    }

    public interface IProjectStructure
    {
        IPSNode FindNode(Guid objectGuid, bool bRecursive);
    }

    public interface ITaskObject
    {
        string Name { get; }
    }

    public interface IUndoableAction
    {
        string Description { get; }

        object Undo();

        object Redo();

        bool Merge(IUndoableAction action);
    }

    public interface IUndoManager
    {
        event EventHandler<UndoEventArgs> ActionUndone;

        event EventHandler<UndoEventArgs> ActionRedone;

        bool CanUndo { get; }

        bool CanRedo { get; }

        void AddAction(IUndoableAction action);

        void BeginCompoundAction(string stDescription);

        void EndCompoundAction();

        void Undo();

        void Redo();
    }

    public class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(int nProjectHandle, Guid objectGuid)
        {
            ProjectHandle = nProjectHandle;
            ObjectGuid = objectGuid;
        }

        public int ProjectHandle { get; }

        public Guid ObjectGuid { get; }
    }

    public class ObjectCancelEventArgs : ObjectEventArgs
    {
        public ObjectCancelEventArgs(int nProjectHandle, Guid objectGuid)
            : base(nProjectHandle, objectGuid)
        {
        }

        public bool Cancel { get; set; }
    }

    public class ObjectRenamedEventArgs : ObjectEventArgs
    {
        public ObjectRenamedEventArgs(int nProjectHandle, Guid objectGuid, string stOldName)
            : base(nProjectHandle, objectGuid)
        {
            OldName = stOldName;
        }

        public string OldName { get; }
    }

    public class ObjectRemovedEventArgs : EventArgs
    {
        public ObjectRemovedEventArgs(IMetaObject metaObject)
        {
            MetaObject = metaObject;
        }

        public IMetaObject MetaObject { get; }
    }

    public class UndoEventArgs : EventArgs
    {
        public UndoEventArgs(object result)
        {
            Result = result;
        }

        // What the undone or redone action returned.
        public object Result { get; }
    }
}
