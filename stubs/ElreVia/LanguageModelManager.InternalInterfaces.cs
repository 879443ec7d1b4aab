// Stand-in for the host API namespace `_3S.ElreVia.LanguageModelManager.InternalInterfaces`, declared from the plug-in's calls.
using System;
using System.Collections.Generic;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.LanguageModelManager;

namespace _3S.ElreVia.LanguageModelManager.InternalInterfaces
{
    public interface ILanguageModelManager24 : ILanguageModelManager21
    {
        IEnumerable<IPreCompileContext> LibraryContexts { get; }

        IPreCompileContext GetPrecompileContext(Guid applicationGuid);

        IPreCompileContext GetLibraryPrecompileContext(string libraryId);

        bool IsHiddenSignature(ISignature signature, GUIHidingFlags flags);
    }

    public interface _ILanguageModelManagerConsolidated
    {
        string VersionFreeLibraryPath(string libraryPath);
    }

    public interface _ICompileContext
    {
    }

    public interface _ISignature : ISignature3
    {
        string Comment { get; }

        IExpression NameExpression { get; }

        _IExpression _BaseSignature { get; }

        IList<_IVariable> AllVariables { get; }

        bool HasFlag(SignatureFlag flag);

        string GetSearchName(_ICompileContext context);
    }

    public interface _IArrayType : IArrayType, _IType
    {
        _IType _Base { get; set; }

        IEnumerable<_IArrayDimension> _Dimensions { get; }

        void AddDimension(_IExpression lowerBorder, _IExpression upperBorder);
    }

    public interface _IEnumType : IEnumType2
    {
        ICompiledType _Base { get; }
    }

    public interface _ISubrangeType : ISubrangeType2
    {
        ICompiledType _Base { get; }
    }
}
