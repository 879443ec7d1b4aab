/*
 * Resolves precompiled IEC signatures, variables and types from identifier objects, and derives
 * type information and a CRC32 checksum for a variable's type. PrecompileSetOfSignature picks the
 * precompile set from either a library id or an application guid. SignatureForId then takes the
 * signature by POU name. The other lookups build a precompile scope from that set and the
 * signature's object guid. MakeIecTypeInfo and MakeIecTypeChecksum share FlattenArray and
 * FlattenAlias, repeating both until neither changes the type. The checksum then also walks the
 * base signature chain. All access goes through one lazily created instance, which holds no other
 * state.
 */
using _3S.ElreVia.Compression.Checksums;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.LanguageModelManager;
using _3S.ElreVia.LanguageModelManager.InternalInterfaces;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using IecSymbolPublishingMessage = ELREVIA.IecSymbolPublishing.Infrastructure.Messages.IecSymbolPublishingMessage;

namespace ELREVIA.IecSymbolPublishing.Domain.IecApplicationData
{
    public class IecLanguageModelService
    {
        #region LazySingletonInstance

        /// <summary>
        /// Lazy&lt;T&gt; with the default thread-safety mode runs the factory once, on the first
        /// read of Instance, even under concurrent access.
        /// </summary>
        private static readonly Lazy<IecLanguageModelService> lazy = new Lazy<IecLanguageModelService>(() => new IecLanguageModelService());

        public static IecLanguageModelService Instance
        {
            get
            {
                return lazy.Value;
            }
        }

        #endregion

        /// <summary>
        /// Private so that the lazy holder is the only creator.
        /// </summary>
        private IecLanguageModelService() { }

        /// <summary>
        /// Convenience method. Some services have their own signature access method, but most can offer only
        /// a PreCompileSet which is not so easy to handle.
        /// </summary>
        public ISignature SignatureForId(IecPrecompileSignatureId iecPrecompileSignatureId)
        {
            // Yields null when the id is null or no precompile set is found, because the
            // null-conditional skips GetSignature.
            return PrecompileSetOfSignature(iecPrecompileSignatureId)?.GetSignature(iecPrecompileSignatureId.POUName);
        }

        /// <summary>
        /// Convenience method. Finds the variable in its declaring signature or one of its bases; null when it is not found.
        /// </summary>
        public IVariable VariableForId(IecPrecompileVariableId iecPrecompileVariableId)
        {
            // A null DeclarationLocation gives a null signature, and FindVariable turns that into
            // a null result.
            return FindVariable(SignatureForId(iecPrecompileVariableId.DeclarationLocation), iecPrecompileVariableId.Name);
        }

        /// <summary>
        /// Convenience method to get a signature for a type, i.e. FB.
        /// </summary>
        /// <param name="declarationLocation"></param>
        /// <param name="type"></param>
        /// <param name="scope"></param>
        /// <returns></returns>
        private _ISignature GetSignatureForType(IecPrecompileSignatureId declarationLocation, IType type, out IPrecompileScope2 scope)
        {
            // The out parameter must be assigned on every path, so callers get a null scope
            // whenever the location or signature cannot be resolved.
            scope = null;
            if (declarationLocation == null)
            {
                return null;
            }

            ISignature sign = SignatureForId(declarationLocation);
            if (sign == null)
            {
                return null;
            }

            ILMPreCompileSet preCompileSet = PrecompileSetOfSignature(declarationLocation);
            // The scope is created before the user-defined check, so array and other types still
            // hand a usable scope back to MakeIecTypeInfo for further flattening.
            scope = (IPrecompileScope2)APEnvironment.LMServiceProvider.PreCompileService.CreatePrecompileScope(preCompileSet, sign.ObjectGuid);
            if (!(type is IUserdefType2 userdefType))
            {
                return null;
            }

            return (_ISignature)scope?.FindSignatureGlobal(userdefType.NameExpression);
        }

        /// <summary>
        /// splits the array type and searches for the base type. e.g. ARRAY OF FB-> FB
        /// </summary>
        /// <param name="type"></param>
        /// <param name="variableTypeSignature"></param>
        /// <returns></returns>
        private bool FlattenArray(ref IType type, IPrecompileScope2 scope, ref _ISignature variableTypeSignature)
        {
            // Strips every array layer in one call, so ARRAY OF ARRAY OF FB becomes FB, and
            // returns true only if at least one layer was removed.
            if (type is IArrayType)
            {
                while (type is IArrayType arrayType)
                {
                    type = arrayType.Base;
                }
                // A non-user-defined element type such as INT, or a null scope, leaves the
                // signature null.
                variableTypeSignature = (type as IUserdefType2) != null ? (_ISignature)scope?.FindSignatureGlobal((type as IUserdefType2).NameExpression) : null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// if there is a new name for this type, we search the new base type and set this as variable type signature
        /// e.g. alias of FB -> FB
        /// </summary>
        /// <param name="type"></param>
        /// <param name="scope"></param>
        /// <param name="variableTypeSignature"></param>
        /// <returns></returns>
        private bool FlattenAlias(ref IType type, ref IPrecompileScope2 scope, ref _ISignature variableTypeSignature)
        {
            bool flag = false;

            // An alias signature keeps its target type as its first variable, so each pass
            // replaces type and signature with that target until a non-alias or unresolved
            // signature is reached.
            while (variableTypeSignature != null && variableTypeSignature.HasFlag(SignatureFlag.Alias))
            {
                type = variableTypeSignature.AllVariables.FirstOrDefault()?.Type;
                variableTypeSignature = (type as IUserdefType2) != null ? (_ISignature)scope.FindSignatureGlobal((type as IUserdefType2).NameExpression) : null;
                // Later names must be looked up relative to the signature just found, so the scope
                // moves into it; the old scope is kept when the lookup fails.
                scope = variableTypeSignature != null ? (IPrecompileScope2)((IPrecompileScope)scope).NewLocalScope(variableTypeSignature) : scope;
                flag = true;
            }

            return flag;
        }

        /// <summary>
        /// some symbol properties made not sense due to the structure of the information that the precompile can offer so we need to determent
        /// how to calculate tis properties.
        /// </summary>
        /// <param name="declarationLocation"></param>
        /// <param name="type"></param>
        /// <returns>new variable infos, some type based on the flatten type</returns>
        public IecTypeInfo MakeIecTypeInfo(IecPrecompileSignatureId declarationLocation, IType type)
        {
            _ISignature sign = GetSignatureForType(declarationLocation, type, out var scope);
            return this.MakeIecTypeInfo(ref scope, type, ref sign);
        }
        
        /// <summary>
        /// Scope and signature are passed by ref, so the caller sees the flattened scope and final
        /// signature afterwards.
        /// </summary>
        public IecTypeInfo MakeIecTypeInfo(ref IPrecompileScope2 scope, IType type, ref _ISignature variableTypeSignature)
        {
            bool isArray = false;
            IType previousType = type;
            // The previous values hold the element type as it stood right after the last array
            // strip, before alias resolution; with no array they stay the input type and
            // signature.
            _ISignature previousVariableTypeSignature = variableTypeSignature;

            bool isType;
            // Both steps repeat because an alias can resolve to an array and an array element can
            // be an alias. For example, ARRAY OF MyAlias, where MyAlias aliases FB, first yields
            // previous = MyAlias, then type = FB. A second pass changes nothing and stops with
            // isArray true.
            do
            {
                isType = false;
                if (this.FlattenArray(ref type, scope, ref variableTypeSignature))
                {
                    isArray = true;
                    previousType = type;
                    previousVariableTypeSignature = variableTypeSignature;
                    isType = true;
                }
                if (this.FlattenAlias(ref type, ref scope, ref variableTypeSignature))
                {
                    isType = true;
                }
            } while (isType);

            //precompile types must not be null. if null, we make a default type which is null
            IecPrecompileType previousIecPrecompileType = IecPrecompileType.FromSignAndType(previousVariableTypeSignature, previousType);
            // If alias resolution lost the type (null), the element type recorded before it is
            // used instead.
            var iecPrecompileType = type == null ? previousIecPrecompileType : IecPrecompileType.FromSignAndType(variableTypeSignature, type);

            bool isStruct = (variableTypeSignature != null && variableTypeSignature.HasFlag(SignatureFlag.Struct));
            bool isVarTypeNotDefined = (type == null || type.Class == TypeClass.Userdef);
            // Unresolved means the final type is missing or still user-defined, and no signature
            // was found for the element type.
            bool isTypeUnresolved = isVarTypeNotDefined && previousVariableTypeSignature == null;
            if (isTypeUnresolved) {
                // In that case the previous precompile type is rebuilt from the final type alone,
                // which may be null.
                previousIecPrecompileType = IecPrecompileType.FromType(type);
            }

            return new IecTypeInfo(isVarTypeNotDefined, isArray, isStruct, isTypeUnresolved, previousIecPrecompileType, iecPrecompileType);
        }

        /// <summary>
        /// to have a reasonable checksum that can indicate a IO Mapping change calculate a checksum. This is done recursive. So you can tell if
        /// a sub element was changed.
        /// </summary>
        /// <param name="scope"></param>
        /// <param name="type"></param>
        /// <param name="variableTypeSignature"></param>
        /// <returns></returns>
        public uint MakeIecTypeChecksum(IPrecompileScope2 scope, IType type, _ISignature variableTypeSignature)
        {
            Crc32 crc32 = new Crc32();
            // Seeds the CRC with the starting signature's ChecksumNoInit, or 0 when there is none.
            // Each later flattening step adds the checksum of the signature it reaches, so a
            // change in an alias target or array element changes the result.
            crc32.Update(variableTypeSignature != null ? (int)variableTypeSignature.ChecksumNoInit : 0);

            bool isType;
            do
            {
                isType = false;
                if (this.FlattenArray(ref type, scope, ref variableTypeSignature))
                {
                    crc32.Update(variableTypeSignature != null ? (int)variableTypeSignature.ChecksumNoInit : 0);
                    isType = true;
                }
                if (this.FlattenAlias(ref type, ref scope, ref variableTypeSignature))
                {
                    crc32.Update(variableTypeSignature != null ? (int)variableTypeSignature.ChecksumNoInit : 0);
                    isType = true;
                }
            } while (isType);

            // For a signature that extends another, every signature in the extends chain is also
            // mixed in. For A extends B extends C, the CRC receives A, then B, then C.
            if (variableTypeSignature?._BaseSignature != null)
            {
                // The visited set adds each signature at most once, so a cyclic extends chain ends
                // the walk instead of looping.
                var visited = new HashSet<_ISignature>();
                var currentScope = scope;
                // The condition reads _BaseSignature from the signature reached in the previous
                // pass.
                for (_IExpression baseExpression = variableTypeSignature._BaseSignature; baseExpression != null; baseExpression = variableTypeSignature._BaseSignature)
                {
                    if (!visited.Add(variableTypeSignature))
                    {
                        break;
                    }

                    variableTypeSignature = (_ISignature)currentScope.FindSignatureGlobal(variableTypeSignature._BaseSignature);
                    // An unresolved base still contributes 0 before the loop stops, so it gives a
                    // different checksum than having no base at all.
                    crc32.Update(variableTypeSignature != null ? (int)variableTypeSignature.ChecksumNoInit : 0);

                    if (variableTypeSignature == null)
                    {
                        break;
                    }
                    // Each base's own base name is resolved in a scope local to that base.
                    currentScope = (IPrecompileScope2)((IPrecompileScope)currentScope).NewLocalScope(variableTypeSignature);
                }
            }
            return (uint)crc32.Value;
        }


        /// <summary>
        /// Follows the alias chain of sign to the signature it finally names. A non-alias sign
        /// comes back unchanged, provided the declaration location itself resolves. The result is
        /// null if any alias target is not user-defined or cannot be found.
        /// </summary>
        internal ISignature GetBaseTypeForSignature(IecPrecompileSignatureId declarationLocation, _ISignature sign)
        {
            ISignature sig = SignatureForId(declarationLocation);
            if (sig == null)
            {
                return null;
            }

            ILMPreCompileSet preCompileSet = PrecompileSetOfSignature(declarationLocation);
            IPrecompileScope2 scope = (IPrecompileScope2)APEnvironment.LMServiceProvider.PreCompileService.CreatePrecompileScope(preCompileSet, sig.ObjectGuid);

            while (sign.HasFlag(SignatureFlag.Alias))
            {
                // The alias target is expected as the first variable of the alias signature.
                if (!(((_IVariable)sign.AllVariables[0]).Type is IUserdefType2 userdefType))
                {
                    return null;
                }

                sign = (_ISignature)scope.FindSignatureGlobal(userdefType.NameExpression);
                if (sign == null)
                {
                    return null;
                }
                // The scope moves into each resolved signature so that the next alias name is
                // looked up relative to it.
                scope = (IPrecompileScope2)((IPrecompileScope)scope).NewLocalScope(sign);
            }
            return sign;
        }

        /// <summary>
        /// Required for link, declaration, &  symbol name search.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ILMPreCompileSet PrecompileSetOfSignature(IecPrecompileSignatureId id)
        {
            if (id == null)
            {
                return null;
            }

            ILMPreCompileSet s;
            // Library ids are matched case-insensitively against the version-free path of each
            // loaded library set. When several match, the one whose full path sorts last is taken.
            if (!string.IsNullOrEmpty(id.LibraryId))
            {
                s = APEnvironment.LMServiceProvider.PreCompileService.LibrarySets
                    .Where(precom => APEnvironment.LanguageModelManagerConsolidated.VersionFreeLibraryPath(precom.LibraryPath)
                        .Equals(id.LibraryId, StringComparison.InvariantCultureIgnoreCase))
                        .OrderBy(pre => pre.LibraryPath)
                        .LastOrDefault();
                if (s != null)
                {
                    return s;
                }
                // Falls back to the service's direct library lookup, which may also return null.
                s = APEnvironment.LMServiceProvider.PreCompileService.GetLibraryPrecompileSet(id.LibraryId);
            }
            else
            {
                // Without a library id, the set belongs to the application identified by the guid.
                s = APEnvironment.LMServiceProvider.PreCompileService.GetPreCompileSet(id.ApplicationGuid);
            }

            return s;
        }

        /// <summary>
        /// Maps a precompile signature to its counterpart in the compiled application by computing
        /// its search name in the scope's compile context. A NullReferenceException in these steps,
        /// such as from a null signature, becomes an error message and a null result.
        /// </summary>
        internal ISignature CompiledSignatureForPrecompileId(IecPrecompileSignatureId precomId, IScope5 scope, IMetaObject metaobj = null)
        {
            try
            {
                ISignature sig = SignatureForId(precomId);
                _ICompileContext compileContext = (_ICompileContext)scope.ApplicationContext;
                string searchName = ((_ISignature)sig).GetSearchName(compileContext);
                return ((ILMCompiledApplicationSet)scope.ApplicationContext).GetSignature(searchName);
            }
            catch(NullReferenceException) {// no lib found
                IecSymbolPublishingMessage message = null;
                // The message is attached to metaobj when one is given, and otherwise to no
                // object.
                if (metaobj != null) { 
                    message = new IecSymbolPublishingMessage(Strings.Error_CannotCompileSignature, metaobj, Severity.Error);
                } else
                {
                    message = new IecSymbolPublishingMessage(Strings.Error_CannotCompileSignature, null, Severity.Error);
                }
                ((IMessageStorage)APEnvironment.MessageStorage).AddMessage(
                    (IMessageCategory)Infrastructure.Messages.IecSymbolPublishingMessageCategory.Instance,
                    (IMessage)message);
                return null;
            }
        }


        /// <summary>
        /// First looks the name up directly in the declaring signature. If it is not there, the
        /// search continues recursively in the signature named by its base expression. The
        /// recursion stops at a hit, a signature without a base, or a missing precompile set.
        /// </summary>
        internal IVariable FindVariable(ISignature declaringSign, string stVariableName)
        {
            if (declaringSign == null)
            {
                return null;
            }

            IVariable variable = declaringSign[stVariableName];
            if (variable != null)
            {
                return variable;
            }

            if ((declaringSign as ISignature2) is ISignature2 signature2 && signature2.BaseExpression != null)
            {
                ILMPreCompileSet precom = APEnvironment.LMServiceProvider.PreCompileService.GetPrecompileSetOfSignature(signature2);
                if (precom == null)
                {
                    return null;
                }

                // The base name is resolved in a scope built from the declaring signature's own
                // precompile set and object guid.
                ISignature extendedSign = (APEnvironment.LMServiceProvider.PreCompileService.CreatePrecompileScope(precom, signature2.ObjectGuid) as IPrecompileScope2).FindSignatureGlobal(signature2.BaseExpression);
                return FindVariable(extendedSign, stVariableName);
            }

            return null;
        }
    }
}
