// Stand-in for the host: the compile service's build side (compiled sets, typificators), to come with the build.
using System;
using _3S.ElreVia.Core.LanguageModel;

namespace _3S.ElreVia.StandIn
{
    internal partial class CompileService
    {
        public ILMCompiledApplicationSet GetCompiledApplicationSet(Guid applicationGuid)
        {
            throw new NotSupportedException();
        }

        public ILMCompiledApplicationTypification GetTypificator(Guid applicationGuid)
        {
            throw new NotSupportedException();
        }
    }
}
