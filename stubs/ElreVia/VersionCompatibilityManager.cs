// Stand-in for the host API namespace `_3S.ElreVia.VersionCompatibilityManager`, declared from the plug-in's calls.
namespace _3S.ElreVia.VersionCompatibilityManager
{
    public interface IVersionCompatibilityManager2
    {
    }
}
