// Stand-in for the host API namespace `_3S.ElreVia.LibManObject`, declared from the plug-in's calls.
using System;
using _3S.ElreVia.Core.Components;

namespace _3S.ElreVia.LibManObject
{
    public interface IRequiredInterfaceLibrary : IRequiredLibrary
    {
        string DisplayName { get; set; }
    }

    public interface IRequiredPlaceholderLibrary : IRequiredLibrary
    {
        string Placeholder { get; set; }

        string DefaultResolution { get; set; }
    }
}
