/*
 * Relationship rules for the PubSub object: any child type is accepted, and only a communication
 * manager is accepted as parent. Check returns -1 for any other parent and 0 otherwise, without
 * looking at the children.
 */
using _3S.ElreVia.Core.Objects;
using ELREVIA.CommunicationManager;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Infrastructure
{
    internal static class PubSubCommunicationObjectRelationshipChecks
    {
        internal static bool AcceptsParentObject(IObject parentObject)
        {
            return parentObject is ICommunicationManagerObject;
        }

        internal static bool AcceptsChildObject(System.Type childObjectType)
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
    }
}
