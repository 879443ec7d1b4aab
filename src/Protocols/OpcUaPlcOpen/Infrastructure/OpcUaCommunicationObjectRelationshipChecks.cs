/*
 * Parent and child rules shared by the OPC UA object and its factory. A parent must be a
 * communication manager object with no existing OpcUaCommunicationObject child. Any child type is
 * accepted. Check returns -1 for a wrong parent and 0 otherwise. A further helper reports whether
 * the owning application already contains a symbol configuration object.
 */
using System;
using ELREVIA.CommunicationManager;
using System.Linq;

using IObject = _3S.ElreVia.Core.Objects.IObject;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Infrastructure
{
    internal static class OpcUaCommunicationObjectRelationshipChecks
    {
        internal static bool AcceptsParentObject(IObject parentObject)
        {
            var cmObj = parentObject as ICommunicationManagerObject;
            if (cmObj == null)
            {
                return false;
            }

            // A zero count is required, which limits each communication manager to one OPC UA
            // communication object.
            var countExistingOpcUaPubSubObjects = APEnvironment.ObjectMgrUtilities.GetChildObjectCount(parentObject, typeof(OpcUaCommunicationObject));
            return countExistingOpcUaPubSubObjects == 0;
        }

        internal static bool AcceptsChildObject(Type childObjectType)
        {
            return true;
        }

        internal static int Check(IObject parentObject, IObject[] childObjects)
        {
            if (!(parentObject is ICommunicationManagerObject))
            {
                return -1;
            }

            return 0;
        }

        internal static bool ExistsSymbolConfigurationInOurApplication(int nProjectHandle, Guid gdChild)
        {
            var parentApp = APEnvironment.ObjectMgrUtilities.FindOwningObject(nProjectHandle, gdChild, typeof(_3S.ElreVia.ApplicationObject.IApplicationObject));
            // A child with no owning application is reported as having no symbol configuration.
            if (parentApp == null)
            {
                return false;
            }

            // Searches symbol configuration stubs beneath the application's GUID. Any match
            // returns true.
            return
                APEnvironment.ObjectMgrUtilities.GetAllMetaObjectStubs(nProjectHandle, typeof(_3S.ElreVia.SymbolConfigObject.ISymbolConfigObject), parentApp.ObjectGuid)
                .Any();
        }

    }
}
