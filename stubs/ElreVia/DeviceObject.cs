// Stand-in for the host API namespace `_3S.ElreVia.DeviceObject`, declared from the plug-in's calls.
using System;
using _3S.ElreVia.Core.Device;

namespace _3S.ElreVia.DeviceObject
{
    public interface IDeviceObject
    {
        IDeviceIdentification DeviceIdentification { get; }
    }

    public interface IDeviceObject5 : IDeviceObject
    {
        IDeviceIdentification DeviceIdentificationNoSimulation { get; }
    }
}
