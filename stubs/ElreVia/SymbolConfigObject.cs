// Stand-in for the host API namespace `_3S.ElreVia.SymbolConfigObject`, declared from the plug-in's calls.
namespace _3S.ElreVia.SymbolConfigObject
{
    public interface ISymbolConfigObject
    {
    }
}
