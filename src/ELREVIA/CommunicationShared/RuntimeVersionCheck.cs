/*
 * Decides whether the device that holds a given project object runs a runtime version of at least
 * 3.5.21. The check scopes lookups to the engine's primary project, takes the object itself if it
 * is a device or else its owning device, fetches that device's target settings by its
 * identification, and hands them to a caller-supplied callback that returns the version string. A
 * missing device or missing settings throws InvalidOperationException instead of yielding false.
 */
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Device;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.TargetSettings;
using _3S.ElreVia.DeviceObject;
using _3S.ElreVia.ObjectManagerUtilities;
using System;

namespace ELREVIA.CommunicationShared
{
    /// <summary>
    /// helper class to check the runtime version of the device that contains an object.
    /// </summary>
    internal static class RuntimeVersionCheck
    {
        /// <summary>
        /// This method reads the ELREVIA framework's runtime version and checks whether it is supported or not.
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="objectMgrUtils"></param>
        /// <param name="objectMgr"></param>
        /// <param name="targetSettingsManager"></param>
        /// <param name="callbackRuntimeVersion"></param>
        /// <param name="objectGuid">GUID of object in tree</param>
        /// <returns>'true' if runtime version supported; else 'false'</returns>
        internal static bool IsSupportedRuntime(IEngine9 engine, IObjectManagerUtilities objectMgrUtils, IObjectManager8 objectMgr, ITargetSettingsManager targetSettingsManager, CallbackRuntimeVersion callbackRuntimeVersion, Guid objectGuid)
        {
            return GetRuntimeVersion(engine, objectMgrUtils, objectMgr, targetSettingsManager, callbackRuntimeVersion, objectGuid) >= SUPPORTED_VERSION;
        }

        /// <summary>
        /// The callback chooses which setting holds the version, and its string must be in a format
        /// Version.Parse accepts.
        /// </summary>
        internal delegate string CallbackRuntimeVersion(ITargetSettings target);
        private static readonly Version SUPPORTED_VERSION = new Version(3, 5, 21);

        private static Version GetRuntimeVersion(IEngine9 engine, IObjectManagerUtilities objectMgrUtils, IObjectManager8 objectMgr, ITargetSettingsManager targetSettingsManager, CallbackRuntimeVersion callbackRuntimeVersion, Guid objectGuid)
        {
            // Assumes a primary project is loaded; its handle scopes every later lookup.
            IProject primaryProject = engine.Projects.PrimaryProject;

            ITargetSettings target = FindTargetSettings(objectMgrUtils, objectMgr, targetSettingsManager, primaryProject.Handle, objectGuid);
            if (target == null)
            {
                throw new InvalidOperationException("No Device object or runtime version target settings found!");
            }
            // A null or malformed string makes Version.Parse throw, so a bad version surfaces as
            // an exception, not as false.
            return Version.Parse(callbackRuntimeVersion(target));
        }


        internal static IDeviceObject FindContainingDeviceObject(IObjectManagerUtilities objectMgrUtils, IObjectManager objectMgr, int nProjectHandle, Guid objectGuid)
        {
            IMetaObjectStub metaObjStub = objectMgr.GetMetaObjectStub(nProjectHandle, objectGuid);

            // A device object passed in directly is returned as itself, without searching its
            // owners.
            if (UtilsService.IsOfType(metaObjStub.ObjectType, typeof(IDeviceObject)))
            {
                return objectMgr.GetObjectToRead(metaObjStub.ProjectHandle, metaObjStub.ObjectGuid).Object as IDeviceObject;
            }

            // Otherwise the nearest owning device is used; the result is null when no device
            // contains the object.
            metaObjStub = objectMgrUtils.FindOwningObject(nProjectHandle, objectGuid, typeof(IDeviceObject));
            if (metaObjStub != null)
            {
                return objectMgr.GetObjectToRead(metaObjStub.ProjectHandle, metaObjStub.ObjectGuid).Object as IDeviceObject;
            }

            return null;
        }

        private static ITargetSettings FindTargetSettings(IObjectManagerUtilities objectMgrUtils, IObjectManager objectMgr, ITargetSettingsManager targetSettingsManager, int nProjectHandle, Guid objectGuid, bool bNoSimulation = false)
        {
            // Find the Device object (or a device in the IoMap)
            IDeviceObject devObj = FindContainingDeviceObject(objectMgrUtils, objectMgr, nProjectHandle, objectGuid);
            if (devObj == null)
            {
                return null;
            }
            // With bNoSimulation set, the device is cast to IDeviceObject5 and its non-simulation
            // identification is used.
            IDeviceIdentification devId = bNoSimulation ? ((IDeviceObject5)devObj).DeviceIdentificationNoSimulation : devObj.DeviceIdentification;
            // Yields null when no settings are registered for this identification, and the caller
            // then throws.
            return targetSettingsManager.Settings.GetTargetSettingsById(devId);
        }
    }
}
