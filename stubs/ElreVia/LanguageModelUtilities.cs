// Stand-in for the host API namespace `_3S.ElreVia.LanguageModelUtilities`, declared from the plug-in's calls.
using System;
using _3S.ElreVia.Core.LanguageModel;

namespace _3S.ElreVia.LanguageModelUtilities
{
    public interface ILanguageModelBuilder11 : ILanguageModelBuilder3
    {
        ISourcePosition CreateSourcePosition(int projectHandle, Guid objectGuid, long position, int positionOffset, int length);
    }
}
