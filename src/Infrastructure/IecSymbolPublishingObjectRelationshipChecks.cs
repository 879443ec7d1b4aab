/*
 * Placement rules for this object in the project tree: its parent must be a communication protocol
 * object, and a child of any type is allowed.
 */
using _3S.ElreVia.Core.Objects;
using ELREVIA.CommunicationManager;
using System;
using System.Linq;

namespace ELREVIA.IecSymbolPublishing.Infrastructure
{
    internal static class IecSymbolPublishingObjectRelationshipChecks
    {
        internal static bool AcceptsParentObject(IObject parentObject)
        {
            return parentObject is ICommunicationProtocolObject;
        }

        internal static bool AcceptsChildObject(Type childObjectType)
        {
            return true;
        }

        /// <summary>
        /// Returns -1 when the parent is not a communication protocol object, 1 when it has at
        /// least one child, and 0 otherwise.
        /// </summary>
        internal static int Check(IObject parentObject, IObject[] childObjects)
        {
            if (!(parentObject is ICommunicationProtocolObject))
            {
                return -1;
            }

            if (childObjects.Any())
            {
                return 1;
            }

            return 0;
        }
    }
}
