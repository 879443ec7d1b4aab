// Stand-in for the host: the object manager, which stores the project's objects with their meta objects and raises its events.
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Spawning;

namespace _3S.ElreVia.StandIn
{
    internal class ObjectManager : IObjectManager8
    {
        private readonly Dictionary<Guid, ObjectEntry> _entries = new Dictionary<Guid, ObjectEntry>();
        private readonly List<Guid> _rootObjectGuids = new List<Guid>();
        private bool _bLoadProjectFinished;

        public event EventHandler<ObjectEventArgs> ObjectAdded;

        public event EventHandler<ObjectEventArgs> ObjectModified;

        public event EventHandler<ObjectRenamedEventArgs> ObjectRenamed;

        public event EventHandler<ObjectCancelEventArgs> ObjectRemoving;

        public event EventHandler<ObjectRemovedEventArgs> ObjectRemoved;

        public bool ExistsObject(int nProjectHandle, Guid objectGuid)
        {
            return Find(nProjectHandle, objectGuid) != null;
        }

        public IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid)
        {
            return Find(nProjectHandle, objectGuid)?.MetaObject;
        }

        // Null when there is no such object (the plug-in walks up the parents until it gets null).
        public IMetaObject GetObjectToRead(int nProjectHandle, Guid objectGuid)
        {
            return Find(nProjectHandle, objectGuid)?.MetaObject;
        }

        // A meta object over a deep copy of the stored object; SetObject stores the copy back.
        public IMetaObject GetObjectToModify(int nProjectHandle, Guid objectGuid)
        {
            ObjectEntry entry = Find(nProjectHandle, objectGuid);
            if (entry == null)
            {
                return null;
            }
            var copy = (IObject)Archive.DeepCopy(entry.Object);
            var metaObject = new MetaObject(entry, copy, true);
            if (copy != entry.Object)
            {
                copy.MetaObject = metaObject;
            }
            return metaObject;
        }

        public bool IsObjectToModify(IMetaObject metaObject)
        {
            return metaObject is MetaObject own && own.IsToModify && _entries.ContainsKey(own.ObjectGuid);
        }

        // Stores (a copy of) the modified object whether committed or not, so the meta object stays usable for
        // further changes that a later SetObject stores again.
        public void SetObject(IMetaObject metaObject, bool bCommit, IEditor editor)
        {
            if (!(metaObject is MetaObject own) || !own.IsToModify)
            {
                throw new ArgumentException("The meta object is not one to modify.", nameof(metaObject));
            }
            if (!_entries.TryGetValue(own.ObjectGuid, out ObjectEntry entry))
            {
                return;
            }
            Store(entry, (IObject)Archive.DeepCopy(own.Object));
            ObjectModified?.Invoke(this, new ObjectEventArgs(entry.ProjectHandle, entry.ObjectGuid));
        }

        public void AddObject(int nProjectHandle, Guid parentGuid, Guid objectGuid, IObject obj, string stName, int nIndex)
        {
            Add(nProjectHandle, parentGuid, objectGuid, obj, stName, nIndex);
            ObjectAdded?.Invoke(this, new ObjectEventArgs(nProjectHandle, objectGuid));
        }

        // Adds an object without raising ObjectAdded (loading the project).
        public void Add(int nProjectHandle, Guid parentGuid, Guid objectGuid, IObject obj, string stName, int nIndex)
        {
            if (nProjectHandle != Host.ProjectHandle)
            {
                throw new ArgumentException("No project with handle " + nProjectHandle + ".", nameof(nProjectHandle));
            }
            if (_entries.ContainsKey(objectGuid))
            {
                throw new ArgumentException("An object with GUID " + objectGuid + " exists already.", nameof(objectGuid));
            }
            List<Guid> siblings = _rootObjectGuids;
            if (parentGuid != Guid.Empty)
            {
                ObjectEntry parent = Find(nProjectHandle, parentGuid) ?? throw new ArgumentException("No parent object " + parentGuid + ".", nameof(parentGuid));
                siblings = parent.SubObjectGuids;
            }
            var entry = new ObjectEntry(nProjectHandle, objectGuid, parentGuid, stName);
            _entries.Add(objectGuid, entry);
            siblings.Insert(nIndex < 0 || nIndex > siblings.Count ? siblings.Count : nIndex, objectGuid);
            Store(entry, obj);
        }

        public void RenameObject(int nProjectHandle, Guid objectGuid, string stNewName)
        {
            ObjectEntry entry = Find(nProjectHandle, objectGuid) ?? throw new ArgumentException("No object " + objectGuid + ".", nameof(objectGuid));
            string stOldName = entry.Name;
            entry.Name = stNewName;
            entry.TimeStamp = DateTime.Now.Ticks;
            entry.Object.HandleRenamed();
            ObjectRenamed?.Invoke(this, new ObjectRenamedEventArgs(nProjectHandle, objectGuid, stOldName));
        }

        // Removes the object and everything below it; false when a handler of ObjectRemoving cancels.
        public bool RemoveObject(int nProjectHandle, Guid objectGuid)
        {
            ObjectEntry entry = Find(nProjectHandle, objectGuid) ?? throw new ArgumentException("No object " + objectGuid + ".", nameof(objectGuid));
            var removing = new ObjectCancelEventArgs(nProjectHandle, objectGuid);
            ObjectRemoving?.Invoke(this, removing);
            if (removing.Cancel)
            {
                return false;
            }
            foreach (Guid childGuid in entry.SubObjectGuids.ToList())
            {
                RemoveObject(nProjectHandle, childGuid);
            }
            (entry.ParentObjectGuid == Guid.Empty ? _rootObjectGuids : _entries[entry.ParentObjectGuid].SubObjectGuids).Remove(objectGuid);
            _entries.Remove(objectGuid);
            ObjectRemoved?.Invoke(this, new ObjectRemovedEventArgs(entry.MetaObject));
            return true;
        }

        public bool IsLoadProjectFinished(int nProjectHandle, out int nRemainingLibsToLoad)
        {
            nRemainingLibsToLoad = 0;
            return nProjectHandle == Host.ProjectHandle && _bLoadProjectFinished;
        }

        public void FinishLoadProject(int nProjectHandle)
        {
            if (nProjectHandle == Host.ProjectHandle)
            {
                _bLoadProjectFinished = true;
            }
        }

        public IProjectStructure GetProjectStructure(int nProjectHandle)
        {
            return nProjectHandle == Host.ProjectHandle ? new ProjectStructure(this) : null;
        }

        // The objects below the parent (the whole project for Guid.Empty), depth first in tree order.
        public IEnumerable<MetaObject> GetDescendants(Guid parentGuid)
        {
            List<Guid> children = parentGuid == Guid.Empty ? _rootObjectGuids : _entries.TryGetValue(parentGuid, out ObjectEntry parent) ? parent.SubObjectGuids : new List<Guid>();
            foreach (Guid childGuid in children.ToList())
            {
                ObjectEntry child = _entries[childGuid];
                yield return child.MetaObject;
                foreach (MetaObject descendant in GetDescendants(childGuid))
                {
                    yield return descendant;
                }
            }
        }

        internal ObjectEntry Find(int nProjectHandle, Guid objectGuid)
        {
            return nProjectHandle == Host.ProjectHandle && _entries.TryGetValue(objectGuid, out ObjectEntry entry) ? entry : null;
        }

        private static void Store(ObjectEntry entry, IObject obj)
        {
            entry.Object = obj;
            entry.MetaObject = new MetaObject(entry, obj, false);
            entry.TimeStamp = DateTime.Now.Ticks;
            obj.MetaObject = entry.MetaObject;
        }

        private class ProjectStructure : IProjectStructure
        {
            private readonly ObjectManager _objects;

            public ProjectStructure(ObjectManager objects)
            {
                _objects = objects;
            }

            public IPSNode FindNode(Guid objectGuid, bool bRecursive)
            {
                ObjectEntry entry = _objects.Find(Host.ProjectHandle, objectGuid);
                return entry == null ? null : new ProjectStructureNode(_objects, entry);
            }
        }

        private class ProjectStructureNode : IPSNode
        {
            private readonly ObjectManager _objects;
            private readonly ObjectEntry _entry;

            public ProjectStructureNode(ObjectManager objects, ObjectEntry entry)
            {
                _objects = objects;
                _entry = entry;
            }

            public string GetName(bool bWithExtension)
            {
                return _entry.Name;
            }

            // The names from the project's top object down to this one, joined with '.'.
            public string GetDottedFullName()
            {
                var names = new List<string>();
                for (ObjectEntry entry = _entry; entry != null; entry = _objects.Find(entry.ProjectHandle, entry.ParentObjectGuid))
                {
                    names.Insert(0, entry.Name);
                }
                return string.Join(".", names);
            }
        }
    }

    // What the object manager keeps of one object.
    internal class ObjectEntry
    {
        public ObjectEntry(int nProjectHandle, Guid objectGuid, Guid parentObjectGuid, string stName)
        {
            ProjectHandle = nProjectHandle;
            ObjectGuid = objectGuid;
            ParentObjectGuid = parentObjectGuid;
            Name = stName;
        }

        public int ProjectHandle { get; }

        public Guid ObjectGuid { get; }

        public Guid ParentObjectGuid { get; }

        public string Name { get; set; }

        public List<Guid> SubObjectGuids { get; } = new List<Guid>();

        public IObject Object { get; set; }

        // The meta object to read the stored object.
        public MetaObject MetaObject { get; set; }

        // Ticks of the last change.
        public long TimeStamp { get; set; }
    }

    // A meta object (and stub) of an object: name, parent and children are always the current ones.
    internal class MetaObject : IMetaObject, IMetaObjectStub2
    {
        private readonly ObjectEntry _entry;

        public MetaObject(ObjectEntry entry, IObject obj, bool bToModify)
        {
            _entry = entry;
            Object = obj;
            IsToModify = bToModify;
        }

        public int ProjectHandle => _entry.ProjectHandle;

        public Guid ObjectGuid => _entry.ObjectGuid;

        public Guid ParentObjectGuid => _entry.ParentObjectGuid;

        public string Name => _entry.Name;

        public IObject Object { get; }

        public Guid[] SubObjectGuids => _entry.SubObjectGuids.ToArray();

        public bool IsToModify { get; }

        public Type ObjectType => Object.GetType();

        public long TimeStamp => _entry.TimeStamp;
    }
}
