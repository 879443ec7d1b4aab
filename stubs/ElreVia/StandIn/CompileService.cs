// Stand-in for the host: the compile service's events; its build side is in CompileService.Build.cs.
using System;
using _3S.ElreVia.Compiler;
using _3S.ElreVia.Core.LanguageModel;

namespace _3S.ElreVia.StandIn
{
    internal partial class CompileService : ILMCompileService
    {
        public event EventHandler<CompileEventArgs> BeforeCompile;

        public event EventHandler<AddLanguageModelEventArgs> AddLateLanguageModel;

        public event EventHandler<CompileEventArgs> AfterGenerateCode;
    }
}
