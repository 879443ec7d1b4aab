// Stand-in for the host API namespace `_3S.ElreVia.Core.Device`, declared from the plug-in's calls.
using System;

namespace _3S.ElreVia.Core.Device
{
    public interface IDeviceIdentification
    {
    }
}
