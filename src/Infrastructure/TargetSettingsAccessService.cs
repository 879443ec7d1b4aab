/*
 * Singleton that reads the code generator GUID from the target settings of the device that owns a
 * given object. It finds the owning device in the tree, reads the device object, and looks up the
 * target settings by that device's identification.
 */
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.TargetSettings;
using _3S.ElreVia.DeviceObject;
using _3S.ElreVia.ObjectManagerUtilities;
using System;

namespace ELREVIA.IecSymbolPublishing.Infrastructure
{
    internal class TargetSettingsAccessService
    {
        private TargetSettingsAccessService()
        { }

        internal static TargetSettingsAccessService Instance { get; } = new TargetSettingsAccessService();

        internal string GetCodegeneratorGuid(int iProjectHandle, Guid gdDeviceChild)
        {
            var iTargetSettings = TargetSettingsFor(iProjectHandle, gdDeviceChild);
            return LocalTargetSettings.CodegeneratorGuid.GetStringValue(iTargetSettings);
        }

        private ITargetSettings TargetSettingsFor(int iProjectHandle, Guid gdDeviceChild)
        {
            // Walks up from the given object to the nearest owner of device type.
            var deviceMos = APEnvironment.ObjectMgrUtilities.FindOwningObject(iProjectHandle, gdDeviceChild, typeof(IDeviceObject));

            return GetTargetSettings(deviceMos);
        }

        private ITargetSettings GetTargetSettings(IMetaObjectStub deviceMos)
        {
            // The null-conditional operators pass a null identification to the lookup when the
            // device object cannot be read.
            var deviceObject = (IDeviceObject)APEnvironment.ObjectMgr.GetObjectToRead(deviceMos.ProjectHandle, deviceMos.ObjectGuid)?.Object;
            var resultObj = APEnvironment.TargetSettingsMgr.Settings.GetTargetSettingsById(deviceObject?.DeviceIdentification);
            return resultObj;
        }
    }
}
