using _3S.ElreVia.Core.LanguageModel;

namespace ELREVIA.IecSymbolPublishing.Domain.IecLanguageModel
{
    internal partial class IecPrecompileLanguageModelProxy
    {
        /// <summary>
        /// Storage size in bytes that the precompile estimator gives for the type, in the
        /// precompile set of the current local signature; a STRING(80) gives 81.
        /// </summary>
        internal int SizeOf(IType type)
        {
            ISignature sign = TopOfStack.LocalSign;
            ILMPreCompileSet precompileSet = APEnvironment.LMServiceProvider.PreCompileService.GetPrecompileSetOfSignature(sign);
            return APEnvironment.LMServiceProvider.PreCompileStorageSizeEstimatorService.CalculateTypeSize(precompileSet, sign, (ICompiledType)type);
        }

        /// <summary>
        /// Evaluates a constant expression in the current scope and cuts the value to int without
        /// a range check; valid is false, and the result 0, when there is no value to evaluate.
        /// </summary>
        internal int GetIntLiteralUnchecked(IExpression2 expr, out bool valid)
        {
            var literal = (expr as _IExpression)?.Literal(TopOfStack.Scope);
            valid = literal != null;
            return valid ? unchecked((int)literal.SignedLong) : 0;
        }
    }
}
