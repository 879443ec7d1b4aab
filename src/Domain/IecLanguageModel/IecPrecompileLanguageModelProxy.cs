/*
 * Wraps the language model services for one application. It resolves alias types, merges nested
 * arrays and expands array borders into index strings, and raises errors tagged with the current
 * declaration context. A stack of frames holds the current scope, signature and variable. The
 * constructor pushes an empty frame and then a frame for the application's global precompile
 * scope. Push and LocalScopeFor add frames, and any part they leave unspecified is inherited from
 * the top frame. Pop and ParentScope remove frames, so callers must balance them.
 * ThrowLmErrorException uses the top frame to tell where an error belongs.
 */
using System;
using System.Collections.Generic;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.LanguageModelManager.InternalInterfaces;
using _3S.ElreVia.Utilities;
using ITypeInfo = _3S.ElreVia.Core.LanguageModel.ITypeInfo;

namespace ELREVIA.IecSymbolPublishing.Domain.IecLanguageModel
{
    internal partial class IecPrecompileLanguageModelProxy
    {
        private readonly ITypeInfo4 _typeInfo;
        private readonly ILanguageModelBuilder _lmb;
        private readonly LStack<StackElement> _stack = new LStack<StackElement>();

        internal IecPrecompileLanguageModelProxy(Guid appGuid)
        {
            // This empty frame gives the Push call below a TopOfStack to inherit from, so the
            // global frame ends up with no local signature and no variable.
            _stack.Push(new StackElement());
            _typeInfo = APEnvironment.LMServiceProvider.CreatorService.TypeInfo as ITypeInfo4;
            _lmb = APEnvironment.LMServiceProvider.CreatorService.CreateLanguageModelBuilder();
            ILMPreCompileSet precompileSet = APEnvironment.LMServiceProvider.PreCompileService.GetPreCompileSet(appGuid);
            IPrecompileScope globalScope =
                APEnvironment.LMServiceProvider.PreCompileService.CreatePrecompileScope(precompileSet, Guid.Empty);
            Push(globalScope);
        }

        /// <summary>
        /// The aliased type is taken from the first declared variable of the alias signature. A
        /// signature with no variables throws instead.
        /// </summary>
        internal IType ResolveAlias(ISignature typeSign)
        {
            IVariable[] vars = typeSign.All;
            if (vars.Length == 0)
            {
                ThrowLmErrorException(Strings.ErrorInDeclaration);
            }
            return vars[0].Type;
        }

        /// <summary>
        /// Resolution goes only one level deep. If the aliased type is itself another user-defined
        /// alias, it is returned as is. User-defined types whose signature is not flagged as a type
        /// are returned unchanged.
        /// </summary>
        internal IType ResolveAlias(IType type)
        {
            if (type.Class != TypeClass.Userdef)
            {
                return type;
            }

            var alias = (IUserdefType2)type;
            ISignature userdefType = TopOfStack.Scope.FindSignatureGlobal(alias.NameExpression);
            if (!userdefType.GetFlag(SignatureFlag.Type))
            {
                return type;
            }

            return ResolveAlias(userdefType);
        }

        /// <summary>
        /// Collects the dimensions of each nested array level, resolving aliases on the way, until
        /// the base type is no longer an array. For example, ARRAY[0..1] OF ARRAY[1..3] OF INT
        /// becomes a single type with dimensions [0..1] and [1..3] and base INT. The border
        /// expressions are copied as they are, not evaluated.
        /// </summary>
        internal IArrayType MergeArrayOfArrayToMultiDimensionalType(IArrayType iecType)
        {
            var type = ((_ILanguageModelBuilder)_lmb).CreateArrayType();
            var newBase = (_IType)iecType;
            do
            {
                var iBase = (_IArrayType)newBase;
                foreach (_IArrayDimension arrayDimension in iBase._Dimensions)
                {
                    type.AddDimension(arrayDimension._LowerBorder, arrayDimension._UpperBorder);
                }
                newBase = (_IType)ResolveAlias(((IArrayType)iBase).Base);
            } while (((IType)newBase).Class == TypeClass.Array);
            type._Base = newBase;
            return type;
        }
        /// <summary>
        /// Each border must be an integer literal, and the upper border may not be below the lower
        /// one. Equal borders are accepted, so [2..2] gives one element. Any failure throws, so the
        /// method only ever returns true.
        /// </summary>
        internal bool ArrayBordersFor(IArrayType arrtype, out int[] arLower, out int[] arUpper)
        {
            arLower = new int[arrtype.Dimensions.Length];
            arUpper = new int[arrtype.Dimensions.Length];
            for (int i = 0; i < arrtype.Dimensions.Length; i++)
            {
                bool valid;
                var lowerExpr = arrtype.Dimensions[i].LowerBorder as IExpression2;
                int low = GetIntLiteralUnchecked(lowerExpr, out valid);
                if (!valid)
                {
                    ThrowLmErrorException(Strings.ErrorLm_ArrayBorder);
                }
                arLower[i] = low;

                var upperExpr = arrtype.Dimensions[i].UpperBorder as IExpression2;
                int high = GetIntLiteralUnchecked(upperExpr, out valid);
                if (!valid)
                {
                    ThrowLmErrorException(Strings.ErrorLm_ArrayBorder);
                }
                if (high < low)
                {
                    ThrowLmErrorException(Strings.ErrorLm_ArrayBorder);
                }
                arUpper[i] = high;
            }
            return true;
        }

        /// <summary>
        /// Indexes are listed with the first dimension outermost. ARRAY[0..1, 1..2] yields "0,1",
        /// "0,2", "1,1", "1,2". An array with no dimensions returns false and an empty list.
        /// </summary>
        internal bool FlatListOfArrayComponentAccesses(IArrayType arrtype, out IList<string> alAccess)
        {
            alAccess = new LList<string>();
            if (arrtype.Dimensions.Length == 0)
            {
                return false;
            }
            int[] arLower, arUpper;
            if (!ArrayBordersFor(arrtype, out arLower, out arUpper))
            {
                return false;
            }

            alAccess = new LList<string>();
            for (int i = arLower[0]; i <= arUpper[0]; i++)
            {
                string stArrayComponentAccess = i.ToString();
                if (arrtype.Dimensions.Length > 1)
                {
                    AddDimensions(alAccess, stArrayComponentAccess, 1, arLower, arUpper);
                }
                else
                {
                    alAccess.Add(stArrayComponentAccess);
                }
            }

            return true;
        }

        /// <summary>
        /// Appends ",i" for each index of dimension iStartIndex. At the last dimension it adds the
        /// finished string; at any earlier dimension it recurses into the next one.
        /// </summary>
        private void AddDimensions(IList<string> alAccess, string stAccess, int iStartIndex, int[] arLower, int[] arUpper)
        {
            if (iStartIndex > arLower.Length)
            {
                return;
            }

            for (int i = arLower[iStartIndex]; i <= arUpper[iStartIndex]; i++)
            {
                string stNew = stAccess + "," + i.ToString();
                if (iStartIndex == arLower.Length - 1)
                {
                    alAccess.Add(stNew);
                }
                else
                {
                    AddDimensions(alAccess, stNew, iStartIndex + 1, arLower, arUpper);
                }
            }
        }

        /// <summary>
        /// The error text refers to enum values whatever the caller is using the literal for.
        /// </summary>
        internal int GetIntLiteral(IExpression2 expr)
        {
            bool valid;
            int lit = GetIntLiteralUnchecked(expr, out valid);
            if (!valid)
            {
                ThrowLmErrorException(Strings.InvalidEnumValue);
            }
            return lit;
        }

        internal bool IsString(IType type)
        {
            return ((ITypeInfo)_typeInfo).IsString(type.Class);
        }

        internal ISignature FindSignatureGlobal(IUserdefType2 userDefType)
        {
            return TopOfStack.Scope.FindSignatureGlobal(userDefType.NameExpression);
        }

        /// <summary>
        /// This never returns normally. Callers such as ResolveAlias rely on that and do not
        /// continue past the call. The message is formatted with p, so placeholders in msg must
        /// match the arguments. A missing signature or variable becomes Guid.Empty, an empty
        /// project id or a null position.
        /// </summary>
        internal void ThrowLmErrorException(string msg, params string[] p)
        {
            ISignature sign = TopOfStack.LocalSign;
            IVariable declaredVariable = TopOfStack.Variable;
            Guid objectGuid = sign?.MessageGuid ?? Guid.Empty;
            string projectId = sign?.LibraryPath ?? string.Empty;
            ISourcePosition sp = declaredVariable?.SourcePosition;
            throw new LanguageModelErrorException(string.Format(msg, p), projectId, objectGuid, sp);
        }

        /// <summary>
        /// With a signature, the new frame gets a local scope created from the current scope.
        /// Without one, the current scope is inherited.
        /// </summary>
        internal void LocalScopeFor(ISignature signature = null, IVariable variable = null)
        {
            IPrecompileScope newScope = signature != null ? ((IPrecompileScope)TopOfStack.Scope).NewLocalScope(signature) : null;
            Push(newScope, signature, variable);
        }
        internal void Pop()
        {
            _stack.Pop();
        }
        /// <summary>
        /// Null arguments inherit the top frame's values, so a pushed frame can replace parts of
        /// the context but never clear them.
        /// </summary>
        internal void Push(IPrecompileScope scope = null, ISignature localSign = null, IVariable var = null)
        {
            scope = scope ?? TopOfStack.Scope;
            localSign = localSign ?? TopOfStack.LocalSign;
            var = var ?? TopOfStack.Variable;

            var e = new StackElement { Scope = (IPrecompileScope2)scope, LocalSign = localSign, Variable = var };
            _stack.Push(e);
        }

        /// <summary>
        /// This behaves exactly like Pop and returns to the previous frame.
        /// </summary>
        internal void ParentScope()
        {
            _stack.Pop();
        }

        private StackElement TopOfStack => _stack.Peek();

        internal struct StackElement
        {
            internal IPrecompileScope2 Scope;
            internal ISignature LocalSign;
            internal IVariable Variable;
        }
    }
}
