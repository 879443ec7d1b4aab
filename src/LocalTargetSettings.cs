using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.TargetSettings;

namespace ELREVIA.IecSymbolPublishing
{
    /// <summary>
    /// Target settings that can be imported from referenced projects.
    /// </summary>
    [TypeGuid("{00000000-2491-4e06-936a-813dcff6e91e}")]
    public class LocalTargetSettings : ITargetSettingsUser
    {
        /// <summary>
        /// GUID of the codegenerator.
        /// </summary>
        public static IRegisteredTargetSetting CodegeneratorGuid => APEnvironment.TargetSettingsProvider.GetSetting("codegenerator\\codegenerator-guid");

        /// <summary>
        /// Runtime version.
        /// </summary>
        internal static IRegisteredTargetSetting RuntimeVersion => APEnvironment.TargetSettingsProvider.GetSetting("runtime_identification\\version");
    }
}
