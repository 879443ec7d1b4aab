// Stand-in for the host API namespace `_3S.ElreVia.LanguageModelManager`, declared from the plug-in's calls.
using _3S.ElreVia.Core.LanguageModel;

namespace _3S.ElreVia.LanguageModelManager
{
    public interface ILanguageModelManager21
    {
        bool IsHiddenVariable(IVariable variable, GUIHidingFlags flags);
    }
}
