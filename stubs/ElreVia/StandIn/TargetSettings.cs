// Stand-in for the host: the target settings of a device, read from its target in the project file.
using System;
using System.Collections.Generic;
using _3S.ElreVia.Core.Device;
using _3S.ElreVia.Core.TargetSettings;

namespace _3S.ElreVia.StandIn
{
    internal class TargetSettingsManager : ITargetSettingsManager, ITargetSettingsCollection, ITargetSettingsProvider
    {
        public const string CodeGeneratorGuidPath = "codegenerator\\codegenerator-guid";
        public const string RuntimeVersionPath = "runtime_identification\\version";

        // The host's code generators for x86 (32 and 64 bit); any other processor gets a GUID from its name.
        private static readonly Dictionary<string, Guid> s_codeGenerators = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            { "x86", new Guid("{C746DD9C-011F-4ab9-A555-EB14C69F50CF}") },
            { "x64", new Guid("{976AE257-C47E-4874-B5E9-5090FB4B8D5B}") },
            { "x86_64", new Guid("{976AE257-C47E-4874-B5E9-5090FB4B8D5B}") },
        };

        public ITargetSettingsCollection Settings => this;

        public ITargetSettings GetTargetSettingsById(IDeviceIdentification deviceIdentification)
        {
            return deviceIdentification as DeviceIdentification;
        }

        public IRegisteredTargetSetting GetSetting(string stPath)
        {
            return new RegisteredTargetSetting(stPath);
        }

        // A setting by its path: the code generator and the runtime version from their own fields, every other
        // setting from the target's settings; null when the target has none.
        private class RegisteredTargetSetting : IRegisteredTargetSetting
        {
            private readonly string _stPath;

            public RegisteredTargetSetting(string stPath)
            {
                _stPath = stPath;
            }

            public string GetStringValue(ITargetSettings targetSettings)
            {
                TargetData target = (targetSettings as DeviceIdentification)?.Target;
                if (target == null)
                {
                    return null;
                }
                if (target.Settings.TryGetValue(_stPath, out string stValue))
                {
                    return stValue;
                }
                switch (_stPath)
                {
                    case CodeGeneratorGuidPath:
                        return target.CodeGenerator ?? CodeGeneratorOf(target.Processor).ToString("B");
                    case RuntimeVersionPath:
                        return target.RuntimeVersion;
                    default:
                        return null;
                }
            }

            private static Guid CodeGeneratorOf(string stProcessor)
            {
                return s_codeGenerators.TryGetValue(stProcessor ?? string.Empty, out Guid guid) ? guid : Host.GuidOf("codegenerator/" + stProcessor);
            }
        }
    }
}
