// Stand-in for the host API namespace `_3S.ElreVia.Core.LanguageModel.BasicLanguageModelElements`, declared from the plug-in's calls.
using _3S.ElreVia.Core.LanguageModel;

namespace _3S.ElreVia.Core.LanguageModel.BasicLanguageModelElements
{
    public interface ISequenceStatement : IStatement
    {
        void AddStatement(IStatement statement);
    }
}
