// Stand-in for the host API namespace `_3S.ElreVia.ObjectManagerUtilities`, declared from the plug-in's calls.
using System;
using _3S.ElreVia.Core.Objects;

namespace _3S.ElreVia.ObjectManagerUtilities
{
    public interface IObjectManagerUtilities
    {
        // The nearest ancestor of the object whose object type is assignable to objectType, or null.
        IMetaObjectStub FindOwningObject(int nProjectHandle, Guid objectGuid, Type objectType);
    }

    public interface IObjectManagerUtilities3 : IObjectManagerUtilities
    {
        IMetaObject FindObject(int nProjectHandle, Type objectType, string stName);

        IMetaObjectStub[] GetAllMetaObjectStubs(int nProjectHandle, Type objectType);

        IMetaObjectStub[] GetAllMetaObjectStubs(int nProjectHandle, Type objectType, Guid parentGuid);

        IObject[] GetAllObjects(int nProjectHandle, Type objectType);

        IObject[] GetAllObjects(int nProjectHandle, Type objectType, Guid parentGuid);

        int GetChildObjectCount(IObject parentObject, Type objectType);

        bool HasParent(IMetaObjectStub child, IMetaObjectStub parent);

        bool HaveSameParent(IMetaObjectStub first, IMetaObjectStub second, Type parentType);
    }
}
