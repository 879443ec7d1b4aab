// Stand-in for the host: namespaces the host has and the plug-in imports without using a type of
// them. An internal marker in each lets the imports resolve.
namespace _3S.ElreVia.Commands
{
    internal static class NamespaceMarker
    {
    }
}

namespace _3S.ElreVia.Core.Application
{
    internal static class NamespaceMarker
    {
    }
}

namespace _3S.ElreVia.Core.Object
{
    internal static class NamespaceMarker
    {
    }
}

namespace _3S.ElreVia.Core.ObjectManager
{
    internal static class NamespaceMarker
    {
    }
}

namespace _3S.ElreVia.Core.Options.OptionPage
{
    internal static class NamespaceMarker
    {
    }
}

namespace _3S.ElreVia.Core.Reporting
{
    internal static class NamespaceMarker
    {
    }
}

namespace _3S.ElreVia.Utilities.SandBar.MenuItems
{
    internal static class NamespaceMarker
    {
    }
}
