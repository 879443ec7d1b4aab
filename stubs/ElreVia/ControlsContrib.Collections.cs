// Stand-in for the host API namespace `_3S.ElreVia.ControlsContrib.Collections`, declared from the plug-in's calls.
using System.Collections.ObjectModel;
using _3S.ElreVia.ControlsContrib.Menus;

namespace _3S.ElreVia.ControlsContrib.Collections
{
    public class MenuCommandCollection : Collection<MenuCommand>
    {
    }
}
