// Stand-in for the host API namespace `_3S.ElreVia.Core.TargetSettings`, declared from the plug-in's calls.
using System;
using _3S.ElreVia.Core.Device;

namespace _3S.ElreVia.Core.TargetSettings
{
    public interface IRegisteredTargetSetting
    {
        string GetStringValue(ITargetSettings targetSettings);
    }

    public interface ITargetSettings
    {
    }

    public interface ITargetSettingsManager
    {
        ITargetSettingsCollection Settings { get; }
    }

    public interface ITargetSettingsCollection
    {
        ITargetSettings GetTargetSettingsById(IDeviceIdentification deviceIdentification);
    }

    public interface ITargetSettingsProvider
    {
        IRegisteredTargetSetting GetSetting(string stPath);
    }

    public interface ITargetSettingsUser
    {
    }
}
