/*
 * Turns the signatures of an IEC precompile set into trees of published items with dotted full
 * paths, working either on one application (or the pool) or on every library context.
 * CollectIecSymbols and CollectIecSymbolsFromLibraries run the top-level signatures through
 * TopLevelFilter and a visibility check, then pass each one to CreateStructuredItem.
 * CreateStructuredItem recurses through CreateChildItems and CreateChildItem over base types and
 * member variables. A chain of predicates drops variables whose flags, type class, nested arrays,
 * addresses or attributes are not supported, and it prunes structured items that end up with no
 * children. A set of visited signature ids stops cycles of types that contain themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.LanguageModelManager.InternalInterfaces;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;

namespace ELREVIA.IecSymbolPublishing.Domain.IecApplicationData
{
    /// <summary>
    /// Service for collecting IEC symbols from global variables lists
    /// </summary>
    class IecSymbolCollectorService
    {
        /// <param name="onlyTypes">If <see langword="true"/> the service only collect POU structures. Otherwise only instances are collected.</param>
        public IecSymbolCollectorService(bool onlyTypes)
        {
            // The filter is chosen once here and never changes, so an instance always collects
            // either types or instances, never both.
            OnlyTypes = onlyTypes;
            // Type collection accepts any POU except declaration groups and configurations.
            // Instance collection passes the decision to Utilities.IsStaticPOUType.
            if (OnlyTypes)
            {
                TopLevelFilter = IsSupportedPOUType;
            }
            else
            {
                TopLevelFilter = Utilities.IsStaticPOUType;
            }
        }

        /// <summary>
        /// Shared instance that collects types. Its only per-instance state is the filter and the
        /// flag mask, both fixed at construction.
        /// </summary>
        internal static IecSymbolCollectorService TypeCollector { get; } = new IecSymbolCollectorService(onlyTypes: true);

        /// <summary>
        /// Shared instance that collects instances. It differs from TypeCollector only in the
        /// top-level filter.
        /// </summary>
        internal static IecSymbolCollectorService InstanceCollector { get; } = new IecSymbolCollectorService(onlyTypes: false);

        private bool OnlyTypes { get; }

        private Func<ISignature, bool> TopLevelFilter { get; }

        /// <summary>
        /// Path to the pool containing created structures
        /// </summary>
        private const string POOL_PATH = "__POOL";

        /// <summary>
        /// Mask passed to the language model when checking whether signatures and variables are
        /// hidden. The same value is used in both places.
        /// </summary>
        private const GUIHidingFlags HiddenElementFlags = unchecked((GUIHidingFlags)(-281474976251903L));

        /// <summary>
        /// Computed once per instance as the union of every VarFlag value that IsSupportedVarFlag
        /// does not list.
        /// </summary>
        private readonly VarFlag UnsupportedVarFlags = GetUnsupportedMask();

        internal IEnumerable<PrecompileInfoItem> CollectIecSymbols(Guid guid)
        {
            // An empty guid selects the pool, so every full path starts with the pool prefix, e.g.
            // "__POOL.MyStruct". Any other guid gives an empty base, so the top-level name is the
            // root of the path.
            ILMPreCompileSet precompileSet = APEnvironment.LMServiceProvider.PreCompileService.GetPreCompileSet(guid);
            string path = guid.Equals(Guid.Empty) ? POOL_PATH : string.Empty;
            return CollectItemsFromPrecompileSet(precompileSet, path);
        }

        internal List<KeyValuePair<string, List<PrecompileInfoItem>>> CollectIecSymbolsFromLibraries(Guid gdApp)
        {
            // Important: there should only be one precompile context for the same application.
            // E.g. if we request a PCS here and save it in a tree data structure, all our handles to IEC objects created with it will be invalid if we create another
            // precompile context for the same application afterwards.
            _IPreCompileContext preCompileContext = APEnvironment.LMServiceProvider.PreCompileService.GetPreCompileSet(gdApp) as _IPreCompileContext;
            // The application's library table is used below to work out each library's namespace
            // prefix relative to this application.
            _ILibraryTable libTable = preCompileContext._GetLibraryTable(gdApp);

            // The sync service is given this same context, so it holds handles from the one
            // precompile context that the comment above requires.
            SymbolSetSynchronizingService.Instance.ApplicationPrecompileSet = preCompileContext as ILMPreCompileSet;
            var itemsByPath = new Dictionary<string, List<PrecompileInfoItem>>();
            // Each library context is visited. A fresh dictionary is passed on every call to the
            // recursive namespace lookup, so no lookup state carries over between libraries.
            foreach (var precompileSet in APEnvironment.LanguageModelMgr.LibraryContexts.Cast<ILMPreCompileSet>())
            {
                string basePath = libTable.GetLocalLibraryNamespaceRecursive(
                    (_IPreCompileContext)precompileSet,
                    preCompileContext,
                    new Dictionary<_IPreCompileContext, _IPreCompileContext>()
                );
                List<PrecompileInfoItem> items = CollectItemsFromPrecompileSet(precompileSet, basePath);
                // Libraries with no publishable items are left out. Dictionary.Add throws if two
                // contexts report the same LibraryPath.
                if (items.Any())
                {
                    itemsByPath.Add(precompileSet.LibraryPath, items);
                }
            }
            // Results are returned as a list sorted by library path, giving a stable order that
            // does not depend on enumeration order.
            return itemsByPath.OrderBy(item => item.Key).ToList();
        }

        private List<PrecompileInfoItem> CollectItemsFromPrecompileSet(ILMPreCompileSet precompileSet, string basePath)
        {
            // Order of the pipeline: top-level filter, visibility, map to items, drop nulls
            // (signatures without publishable members), then sort by item name. The Cast throws if
            // a signature does not implement _ISignature.
            return precompileSet.SignatureSet
                                .Where(TopLevelFilter)
                                .Where(IsVisibleSignature)
                                .Cast<_ISignature>()
                                .Select(
                                    sign => CreateStructuredItem((IPreCompileContext)precompileSet, sign, basePath)
                                ).Where(item => item != null)
                                .OrderBy(item => item.Name).ToList();
        }

        /// <summary>
        /// Map information about a Structure <see cref="_ISignature"/>
        /// </summary>
        /// <param name="preComCon">The precompile context containing the signature (or POU)</param>
        /// <param name="sign">The signature itself</param>
        /// <param name="path">The path to this signature</param>
        /// <returns></returns>
        public PrecompileInfoItem CreateStructuredItem(IPreCompileContext preComCon, _ISignature sign, string path)
        {
            // Public entry point. Each top-level signature starts with an empty recursion guard,
            // so separate top-level items never block one another.
            return CreateStructuredItem(preComCon, sign, path, new HashSet<IecPrecompileSignatureId>());
        }

        private PrecompileInfoItem CreateStructuredItem(
            IPreCompileContext preComCon,
            _ISignature sign,
            string path,
            HashSet<IecPrecompileSignatureId> recursionGuard
        )
        {
            // The scope is created for the signature's own object, so name lookups resolve where
            // the signature is declared.
            IPrecompileScope2 scope = preComCon.CreatePrecompileScope(sign.ObjectGuid) as IPrecompileScope2;
            // The id is captured before MakeIecTypeInfo runs, because that call takes sign by
            // reference and may replace it.
            var iecSignatureId = IecPrecompileSignatureId.FromSignatureAndContext(sign, preComCon);
            // Keeps the original signature. Name below comes from it, while FullPath, children and
            // Comment come from the signature MakeIecTypeInfo may have replaced.
            var childrenContainerSign = sign;
            IecTypeInfo info = IecLanguageModelService.Instance.MakeIecTypeInfo(ref scope, type: null, ref sign);
            // A null signature after type resolution means there is nothing to publish, so no item
            // is produced.
            if (sign == null)
            {
                return null;
            }
            // Example: path "__POOL" and name "MyFb" give "__POOL.MyFb". With an empty path the
            // result is just "MyFb".
            string nextPath = ConcatPaths(path, sign.NameExpression.ToString());
            PrecompileInfoVariable[] children = CreateChildItems(nextPath, scope, sign, recursionGuard);
            // Signatures with no publishable children produce no item. The caller then filters out
            // the null.
            if (!children.Any())
            {
                return null;
            }
            // The same children array is passed as both child collections, because a top-level
            // signature is never treated as an array.
            return new PrecompileInfoSignature(iecSignatureId, children, children, info)
            {
                Name = childrenContainerSign.NameExpression.ToString(),
                FullPath = nextPath,
                Comment = sign.Comment ?? string.Empty
            };
        }

        /// <summary>
        /// Return the CompileChecksum of the given usertype
        /// </summary>
        public uint CalculateChecksumForUserdefType(_ISignature sign)
        {
            // A null signature yields 0 instead of a lookup.
            if (sign == null)
            {
                return 0;
            }
            // Finds the precompile set that owns the signature, then defers to the overload that
            // takes an explicit context.
            var preComCon = APEnvironment.LMServiceProvider.PreCompileService.GetPrecompileSetOfSignature(sign) as IPreCompileContext;
            return CalculateChecksumForUserdefType(preComCon, sign);
        }

        /// <summary>
        /// Return the CompileChecksum of the given usertype
        /// </summary>
        public uint CalculateChecksumForUserdefType(IPreCompileContext preComCon, _ISignature sign)
        {
            // The scope comes from the signature's object, and MakeIecTypeChecksum is called with
            // a null type, so the checksum is derived from the signature alone.
            IPrecompileScope2 scope = preComCon.CreatePrecompileScope(sign.ObjectGuid) as IPrecompileScope2;
            return IecLanguageModelService.Instance.MakeIecTypeChecksum(scope, null, sign);
        }

        /// <summary>
        /// Map the variable information into the scope it is defined in to a data item
        /// </summary>
        /// <param name="scope">The precompile scope containing the Variable info</param>
        /// <param name="variable">The variable that the data comes from</param>
        /// <param name="basePath">The path up to the current variable definition</param>
        /// <param name="owningSignatureId">The ID of the signature in which this variable is defined</param>
        /// <param name="recursionGuard">Used to protect childs from infinite recursions</param>
        /// <returns></returns>
        private PrecompileInfoVariable CreateChildItem(
            IPrecompileScope2 scope,
            IVariable5 variable,
            string basePath,
            IecPrecompileSignatureId owningSignatureId,
            HashSet<IecPrecompileSignatureId> recursionGuard
        )
        {
            // Only USERDEF types resolve to a signature here. A user type that is a declaration
            // group or a configuration removes the whole variable.
            _ISignature signatureToFind = GetSignatureOfType(scope, variable.Type);
            if (signatureToFind != null && !IsSupportedPOUType(signatureToFind))
            {
                return null;
            }

            string path = ConcatPaths(basePath, variable.OrgName);
            // MakeIecTypeInfo may update both scope and signatureToFind by reference. The
            // structured-type check below therefore sees the resolved signature.
            IecTypeInfo info = IecLanguageModelService.Instance.MakeIecTypeInfo(ref scope, variable.Type, ref signatureToFind);

            var childrenOfArray = Array.Empty<PrecompileInfoVariable>();
            var children = Array.Empty<PrecompileInfoVariable>();
            // Only structured signatures are expanded. The child scope is local to the member's
            // type, and the guard is copied so that sibling branches stay independent. For
            // example, two members of the same FB type both expand, while a type reached again on
            // its own branch stops.
            if (signatureToFind != null && IsStructuredType(signatureToFind))
            {
                var childScope = scope.NewLocalScope(signatureToFind) as IPrecompileScope2;
                children = CreateChildItems(path, childScope, signatureToFind, new HashSet<IecPrecompileSignatureId>(recursionGuard));
                // A structured member whose type yields no publishable children is dropped
                // completely instead of being published as an empty node.
                if (!children.Any())
                {
                    return null;
                }
            }
            // Identifies the variable by its declared name together with the id of the signature
            // that declares it.
            var iecVariableId = new IecPrecompileVariableId(variable.OrgName, owningSignatureId);
            // For arrays, the first collection is always empty while the second still carries the
            // element type's children. Non-array members get the same children in both.
            return new PrecompileInfoVariable(
                iecVariableId,
                info.IsArray ? childrenOfArray : children,
                children,
                info
            )
            {
                Name = variable.OrgName,
                FullPath = path,
                Comment = variable.Comment ?? string.Empty
            };
        }

        /// <summary>
        /// Convenience method to convert a <see cref="_ISignature" /> to a <see cref="PrecompileInfoVariable" />
        /// </summary>
        /// <param name="basePath">The path to the current variable's position</param>
        /// <param name="signToFind">The signature (type) to create children items for</param>
        /// <returns></returns>
        private PrecompileInfoVariable[] CreateChildItems(
            string basePath,
            IPrecompileScope2 scope,
            _ISignature signToFind,
            HashSet<IecPrecompileSignatureId> recursionGuard
        )
        {
            // Built from the signature alone, unlike the top-level id, which also takes the
            // context into account.
            var signatureId = new IecPrecompileSignatureId(signToFind);
            // Add returns false when this signature is already on the current branch. Recursion
            // then ends with no children, which makes callers drop that item.
            if (!recursionGuard.Add(signatureId))
            {
                return Array.Empty<PrecompileInfoVariable>();
            }
            var childItems = new List<PrecompileInfoVariable>();
            // Base members are collected before the type's own members and share the same guard
            // and basePath. Inherited variables therefore appear flat and first. Example: FB B
            // extends A, A declares x and B declares y, giving path.x then path.y.
            if (signToFind.BaseExpression != null)
            {
                // handle base types
                _ISignature baseSign = (_ISignature)scope.FindSignatureGlobal(signToFind.BaseExpression);
                if (baseSign != null)
                {
                    var childScope = scope.NewLocalScope(baseSign) as IPrecompileScope2;
                    PrecompileInfoVariable[] baseVarItems = CreateChildItems(basePath, childScope, baseSign, recursionGuard);
                    childItems.AddRange(baseVarItems);
                }
            }
            // Each variable is tested against signToFind as its direct container.
            // IsUnsupportedWithAddress relies on that.
            foreach (_IVariable var in signToFind.AllVariables)
            {
                if (IsVariablePublishable(var, signToFind))
                {
                    PrecompileInfoVariable childItem = CreateChildItem(scope, var, basePath, signatureId, recursionGuard);
                    if (childItem != null)
                    {
                        childItems.Add(childItem);
                    }
                }
            }
            return childItems.ToArray();
        }

        /// <summary>
        /// Checks run in order and the first failing one rejects the variable. The null-type check
        /// must come before anything that reads var.Type.
        /// </summary>
        internal bool IsVariablePublishable(IVariable var, ISignature signature)
        {
            // out, flags like BACKUP ...
            if (APEnvironment.LanguageModelMgr.IsHiddenVariable(var, HiddenElementFlags))
            {
                return false;
            }

            if (var.Type == null)
            {
                return false;
            }

            if (!IsSupportedTypeClass(var.Type.Class))
            {
                return false;
            }
            // The variable is tested against the mask that GetUnsupportedMask builds from every
            // flag not listed in IsSupportedVarFlag.
            if (var.HasFlag(UnsupportedVarFlags))
            {
                return false;
            }
            if (IsUnsupportedType(var.Type))
            {
                return false;
            }
            // Rejects variables that have a complete address inside a container kind where such
            // addresses are not accepted.
            if (IsUnsupportedWithAddress(var, signature))
            {
                return false;
            }
            // The message id is discarded here. Only the yes/no result matters for publishing.
            if (HasUnsupportedAttribute(var, out EMessageId _))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Determines if the <paramref name="var"> is using an unsupported address declaration combined with its container.
        /// </summary>
        /// <remarks>
        /// This function should only be used with a <see cref="var"> which is directly situated in <paramref name="signature">.
        /// </remarks>
        /// <param name="var">Variable to be checked</param>
        /// <param name="signature">Variable declaration context</param>
        /// <returns>Returns <see langword="true"> if the variables uses an unsupported address declaration.</returns>
        private bool IsUnsupportedWithAddress(IVariable var, ISignature signature)
        {
            // A variable with no address, or with an address marked incomplete, never counts as
            // unsupported here.
            if (var.Address == null || var.Address.Incomplete)
            {
                return false;
            }

            // A complete address inside any of these container kinds is rejected. Inside any other
            // POU type it is allowed.
            switch (signature.POUType)
            {
                case Operator.CLUTTER_GROUP:
                case Operator.FUNCTION_BLOCK:
                case Operator.PROGRAM:
                case Operator.STRUCT:
                case Operator.RESOURCE:
                case Operator.CONFIGURATION:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Checks if a variable's type can be published.
        /// </summary>
        /// <param name="type">Type of variable</param>
        /// <returns>Returns true if the type can be published; otherwise false.</returns>
        internal bool IsVariableTypePublishable(IType type)
        {
            // Types that are not user-defined are always publishable. A user type is also accepted
            // when its signature cannot be found.
            if (!(type is IUserdefType userderfType))
            {
                return true;
            }
            // The signature is looked up by the type's precompile id and then judged by the same
            // POU-type rule used for the type collector.
            ISignature signOfType = APEnvironment.LMServiceProvider.PreCompileService.GetSignatureForPrecompileID(userderfType.SignatureId);
            if (signOfType == null)
            {
                return true;
            }
            return IsSupportedPOUType(signOfType);
        }

        private static string ConcatPaths(string a, string b)
        {
            // Example: ("", "A") gives "A", and ("A", "b") gives "A.b". A null first part behaves
            // like an empty one.
            return string.IsNullOrEmpty(a) ? b : a + '.' + b;
        }

        private static _ISignature GetSignatureOfType(IPrecompileScope2 scope, IType type)
        {
            // Only user-defined types are resolved, and the cast assumes every USERDEF type
            // implements IUserdefType2. All other classes yield null.
            if (type.Class == TypeClass.USERDEF)
            {
                var actualType = (IUserdefType2)type;
                var signature = scope.FindSignatureGlobal(actualType.NameExpression);
                return signature as _ISignature;
            }
            return null;
        }

        private static bool IsVisibleSignature(ISignature sign)
        {
            // A signature is hidden either by the language model under HiddenElementFlags or by
            // being one of the IO configuration lists.
            return !APEnvironment.LanguageModelMgr.IsHiddenSignature(sign, HiddenElementFlags)
                && !IsIOConfigGVL(sign);
        }

        private static bool IsIOConfigGVL(ISignature signature)
        {
            var sign = signature.Name;
            // The length check guards the indexing below and rejects short names early. The
            // three-character test then skips the prefix comparisons for most names.
            if (sign.Length < 10)
            {
                return false;
            }
            if (sign[0] == 'I' && sign[1] == 'O' && sign[2] == 'C')
            {
                // Any name starting with one of these prefixes counts as an IO configuration list,
                // whatever follows the prefix.
                if (signature.Name.StartsWith("IOCONFIG_GLOBALS_MAPPING")
                    || signature.Name.StartsWith("IOCONFIG_GLOBALS")
                    || signature.Name.StartsWith("IOCONFIGREMOTE_GLOBALS"))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsSupportedPOUType(ISignature signCompo)
        {
            // Every POU type other than the two listed is accepted.
            switch (signCompo.POUType)
            {
                case Operator.CLUTTER_GROUP:        // declaration group
                case Operator.CONFIGURATION:        // resources
                    return false;

                default:
                    return true;
            }
        }

        private static bool IsSupportedTypeClass(TypeClass typeClass)
        {
            // Whitelist of type classes. Any class not listed here makes its variable
            // unpublishable.
            switch (typeClass)
            {
                // Scalar + Aggregate
                case TypeClass.BOOL:
                case TypeClass.ARRAY:
                case TypeClass.ENUM:
                case TypeClass.SUBRANGE:
                case TypeClass.USERDEF:
                // Integer scalars
                case TypeClass.BYTE:
                case TypeClass.DINT:
                case TypeClass.INT:
                case TypeClass.LINT:
                case TypeClass.LWORD:
                case TypeClass.SINT:
                case TypeClass.UDINT:
                case TypeClass.UINT:
                case TypeClass.ULINT:
                case TypeClass.UNSIGNED_LONG:
                case TypeClass.USINT:
                case TypeClass.WORD:
                case TypeClass.DWORD:
                case TypeClass.LONG:
                case TypeClass.UNSIGNED_INTEGER:
                case TypeClass.UNSIGNED_SHORT:
                // Floating point
                case TypeClass.REAL:
                case TypeClass.LREAL:
                // Strings
                case TypeClass.STRING:
                case TypeClass.WSTRING:
                // Time
                case TypeClass.TIME:
                case TypeClass.DATE:
                case TypeClass.DT:
                case TypeClass.TOD:
                case TypeClass.LTIME:
                case TypeClass.ULTIME:
                case TypeClass.UTIME:
                case TypeClass.TIME_ISO_C:
                    return true;
                default:
                    return false;
            }
        }

        private static bool IsUnsupportedType(IType type)
        {
            // Only arrays whose element type is itself an array are rejected. Any type that is not
            // an array passes.
            var arrayType = type as IArrayType;
            if (arrayType == null)
            {
                return false;
            }

            return arrayType.Base is IArrayType;
        }

        internal static bool HasUnsupportedAttribute(IVariable var, out EMessageId eMessageId)
        {
            // The out value is set first so it is defined on every return path, including when the
            // variable is null.
            eMessageId = EMessageId.None;
            if (var == null)
            {
                return false;
            }

            // Property variables are checked before implicit enum types, and the first match
            // decides the returned message id.
            if (var.HasAttribute(CompileAttributes.ATTRIBUTE_PROPERTY))
            {
                eMessageId = EMessageId.ErrUnsupportedPropertyType;
                return true;
            }

            if (var.HasAttribute(CompileAttributes.ATTRIBUTE_IMPLICIT_ENUM_TYPE))
            {
                eMessageId = EMessageId.ErrUnsupportedPropertyType;
                return true;
            }
            return false;
        }

        private static bool IsStructuredType(_ISignature sign)
        {
            // A STRUCT counts as structured only when its UNION or EXCEPTION flag is set. Function
            // blocks always count. Any other POU type is not expanded into children.
            if (sign.POUType == Operator.STRUCT)
            {
                return sign.GetFlag(SignatureFlag.UNION) || sign.GetFlag(SignatureFlag.EXCEPTION);
            }

            if (sign.POUType == Operator.FUNCTION_BLOCK)
            {
                return true;
            }

            return false;
        }

        private static VarFlag GetUnsupportedMask()
        {
            // Starts from an empty mask and ORs in each enum value that is not whitelisted. Values
            // that are added to VarFlag later become unsupported automatically.
            VarFlag mask = 0;
            var values = Enum.GetValues(typeof(VarFlag));
            foreach (VarFlag value in values)
            {
                if (!IsSupportedVarFlag(value))
                {
                    mask |= value;
                }
            }
            return mask;
        }

        private static bool IsSupportedVarFlag(VarFlag flag)
        {
            // Whitelist of variable flags. Any flag not listed here ends up in
            // UnsupportedVarFlags.
            switch (flag)
            {
                case VarFlag.none:
                case VarFlag.VAR:
                case VarFlag.VAR_EXTERNAL:
                case VarFlag.TABLE:
                case VarFlag.TABLECOLUMN:
                case VarFlag.VAR_INPUT:
                case VarFlag.VAR_IN_OUT:
                case VarFlag.VAR_OUTPUT:
                case VarFlag.VAR_TRANSLATE:
                case VarFlag.VAR_OPERATOR:
                case VarFlag.VAR_CONTROLPARAMETER:
                case VarFlag.VAR_RETAIN:
                case VarFlag.VAR_HIDE:
                case VarFlag.VAR_GLOBAL:
                case VarFlag.VAR_ACCESS:
                case VarFlag.STATICIO:
                case VarFlag.VAR_LINK:
                case VarFlag.VAR_PERSISTENT:
                case VarFlag.VAR_BACKUP:
                case VarFlag.NODEOFFLINE:
                case VarFlag.NODEONLINE:
                case VarFlag.THISONLY:
                case VarFlag.VAR_DISABLE:
                case VarFlag.UNCONVERTED:
                case VarFlag.COULD_BE_PROPERTY_ASSIGNMENT:
                case VarFlag.VAR_RETAIN_ROM:
                case VarFlag.VAR_CONTEXT_WRITE:
                case VarFlag.VAR_PROTOTYPE:
                case VarFlag.TEMPINIT:
                case VarFlag.VAR_CONFIG_NOUSE:
                case VarFlag.VAR_FINAL:
                case VarFlag.VAR_NO_CO_NAME:
                case VarFlag.VAR_IMPL_BACKUP: // same vars in different BACKUPIMPL are BACKUP and BACKUPIMPL
                    return true;

                default:
                    return false;
            }
        }
    }
}
