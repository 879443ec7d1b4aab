// Stand-in for the host API namespace `_3S.ElreVia.LanguageModelProvider.DataProvider`, declared from the plug-in's calls.
namespace _3S.ElreVia.LanguageModelProvider.DataProvider
{
    // The value of a constant expression (`_IExpression.Literal`).
    public interface ILiteralValue
    {
        long SignedLong { get; }
    }
}
