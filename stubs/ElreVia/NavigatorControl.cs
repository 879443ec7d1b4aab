// Stand-in for the host API namespace `_3S.ElreVia.NavigatorControl`, declared from the plug-in's calls.
using System;

namespace _3S.ElreVia.NavigatorControl
{
    public interface INavigatorControl
    {
        ISVNode[] SelectedSVNodes { get; }
    }

    public interface ISVNode
    {
        int ProjectHandle { get; }

        Guid ObjectGuid { get; }
    }
}
