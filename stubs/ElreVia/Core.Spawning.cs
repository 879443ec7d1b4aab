// Stand-in for the host API namespace `_3S.ElreVia.Core.Spawning`, declared from the plug-in's calls.
using System;

namespace _3S.ElreVia.Core.Spawning
{
    // A node of the project structure tree (see IProjectStructure.FindNode).
    public interface IPSNode
    {
        string GetName(bool bWithExtension);

        string GetDottedFullName();
    }
}
