/*
 * Receives notifications of object-tree changes: an object added, an object renamed (with its
 * previous name passed along), or an object removed from its parent.
 */
using System;
using _3S.ElreVia.Core.Objects;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Application
{
   public interface IObjectTreeStructureChangeListener
   {
      void ObjectAdded(IMetaObjectStub mos);

      void ObjectRenamed(IMetaObjectStub mos, string stOldName);

      void ObjectRemoved(Guid gdRemovedObject, Guid gdParent);
   }
}
