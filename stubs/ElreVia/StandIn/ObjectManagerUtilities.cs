// Stand-in for the host: the object manager utilities, tree queries over the stand-in's object manager.
using System;
using System.Linq;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.ObjectManagerUtilities;

namespace _3S.ElreVia.StandIn
{
    internal class ObjectManagerUtilities : IObjectManagerUtilities3
    {
        private readonly ObjectManager _objects;

        public ObjectManagerUtilities(ObjectManager objects)
        {
            _objects = objects;
        }

        // Walks up from the object itself: the object counts when it is of the type (the plug-in asks for the
        // application owning the active application).
        public IMetaObjectStub FindOwningObject(int nProjectHandle, Guid objectGuid, Type objectType)
        {
            for (ObjectEntry entry = _objects.Find(nProjectHandle, objectGuid); entry != null; entry = _objects.Find(nProjectHandle, entry.ParentObjectGuid))
            {
                if (objectType.IsInstanceOfType(entry.Object))
                {
                    return entry.MetaObject;
                }
            }
            return null;
        }

        public IMetaObject FindObject(int nProjectHandle, Type objectType, string stName)
        {
            return AllOfType(nProjectHandle, objectType, Guid.Empty).FirstOrDefault(mo => string.Equals(mo.Name, stName, StringComparison.OrdinalIgnoreCase));
        }

        public IMetaObjectStub[] GetAllMetaObjectStubs(int nProjectHandle, Type objectType)
        {
            return AllOfType(nProjectHandle, objectType, Guid.Empty).ToArray<IMetaObjectStub>();
        }

        // Every object of the type below the parent, at any depth.
        public IMetaObjectStub[] GetAllMetaObjectStubs(int nProjectHandle, Type objectType, Guid parentGuid)
        {
            return AllOfType(nProjectHandle, objectType, parentGuid).ToArray<IMetaObjectStub>();
        }

        public IObject[] GetAllObjects(int nProjectHandle, Type objectType)
        {
            return AllOfType(nProjectHandle, objectType, Guid.Empty).Select(mo => mo.Object).ToArray();
        }

        public IObject[] GetAllObjects(int nProjectHandle, Type objectType, Guid parentGuid)
        {
            return AllOfType(nProjectHandle, objectType, parentGuid).Select(mo => mo.Object).ToArray();
        }

        // The direct children of the object that are of the type.
        public int GetChildObjectCount(IObject parentObject, Type objectType)
        {
            IMetaObject parent = parentObject.MetaObject;
            if (parent == null)
            {
                return 0;
            }
            return parent.SubObjectGuids.Count(childGuid => objectType.IsInstanceOfType(_objects.Find(parent.ProjectHandle, childGuid)?.Object));
        }

        // Whether parent is an ancestor of child at any depth.
        public bool HasParent(IMetaObjectStub child, IMetaObjectStub parent)
        {
            if (child.ProjectHandle != parent.ProjectHandle)
            {
                return false;
            }
            for (ObjectEntry entry = _objects.Find(child.ProjectHandle, child.ParentObjectGuid); entry != null; entry = _objects.Find(entry.ProjectHandle, entry.ParentObjectGuid))
            {
                if (entry.ObjectGuid == parent.ObjectGuid)
                {
                    return true;
                }
            }
            return false;
        }

        // Whether both objects have the same owning object of the type.
        public bool HaveSameParent(IMetaObjectStub first, IMetaObjectStub second, Type parentType)
        {
            IMetaObjectStub firstOwner = FindOwningObject(first.ProjectHandle, first.ObjectGuid, parentType);
            IMetaObjectStub secondOwner = FindOwningObject(second.ProjectHandle, second.ObjectGuid, parentType);
            return firstOwner != null && secondOwner != null && firstOwner.ProjectHandle == secondOwner.ProjectHandle && firstOwner.ObjectGuid == secondOwner.ObjectGuid;
        }

        private MetaObject[] AllOfType(int nProjectHandle, Type objectType, Guid parentGuid)
        {
            if (nProjectHandle != Host.ProjectHandle)
            {
                return new MetaObject[0];
            }
            return _objects.GetDescendants(parentGuid).Where(mo => objectType.IsInstanceOfType(mo.Object)).ToArray();
        }
    }
}
