using System.Linq;

using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.LanguageModel.BasicLanguageModelElements;
using _3S.ElreVia.LanguageModelManager.InternalInterfaces;
using _3S.ElreVia.Utilities;

using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;


namespace ELREVIA.IecSymbolPublishing.Domain.LanguageModelProvision.Precompile
{
    /// <summary>
    /// Holds only the shared context; all builder, model and data type set access goes through it.
    /// </summary>
    internal class SymbolTypeLmCreator
    {
        private readonly PrecompileLmContext _lmContext;

        public SymbolTypeLmCreator(PrecompileLmContext lmContext)
        {
            _lmContext = lmContext;
        }

        internal void CreateLmForSymbolTypeConfiguration()
        {
            ILanguageModelBuilder3 lmb = _lmContext.Lmb;
            ILMPreCompileSet appPrecom = APEnvironment.LMServiceProvider.PreCompileService.GetPreCompileSet(_lmContext.Lm.ApplicationGuid);
            foreach (UserDefDataTypeEntry symbolType in _lmContext.IecDataTypeSet.AllDataTypes())
            {
                bool skipGvlAndPrg = SkipGvlAndPrg(symbolType);
                if (!skipGvlAndPrg)
                {
                    // Member declarations are gathered into this sequence first and later become
                    // the body of the struct.
                    ISequenceStatement sequenceStatement = lmb.CreateSequenceStatement(null);

                    // Unchecked members are left out of the generated struct.
                    foreach (MemberDataTypeEntry member in _lmContext.IecDataTypeSet.GetMemberEntriesFor(symbolType).Where(m => m.Checked))
                    {
                        AddMemberToDeclaration(lmb, appPrecom, sequenceStatement, member);
                    }

                    CreateAndAddDataType(lmb, symbolType, sequenceStatement);
                }
            }
        }

        private void AddMemberToDeclaration(ILanguageModelBuilder3 lmb, ILMPreCompileSet precomApp, ISequenceStatement declarations, MemberDataTypeEntry member)
        {
            IVariable variable = IecLanguageModelService.Instance.VariableForId(new IecPrecompileVariableId(member.Name, member.DeclaringPrecompileId));
            // A member whose variable cannot be resolved is silently dropped from the struct.
            if (variable == null)
            {
                return;
            }

            // The declared type is taken from the resolved variable, not from the member entry.
            ICompiledType typeInfo = QualifyTypeName(precomApp, member, variable.Type);

            // References to the generated struct are made by name, so the member type matches the
            // struct that CreateAndAddDataType produces for that symbol type.
            if (member.IsUserDefType && !member.IecType.IsEnum)
            {
                string implicitStructName = GetImplicitStructName(member.SymbolType, _lmContext.LmBaseName);
                ICompiledType compiledType = lmb.ParseType(implicitStructName);
                // For an array, only its element type is swapped, so the bounds from the original
                // type are kept.
                if (member.IecType.IsArray)
                {
                    ((_IArrayType)typeInfo)._Base = (_IType)compiledType;
                }
                else
                {
                    typeInfo = compiledType;
                }
            }

            declarations.AddStatement(lmb.CreateVariableDeclarationStatement(null, member.Name, typeInfo, null, null));
        }
        
        private void CreateAndAddDataType(ILanguageModelBuilder3 lmb, UserDefDataTypeEntry symbolType, ISequenceStatement declarations)
        {
            string implicitStructName = GetImplicitStructName(symbolType.SymbolType, _lmContext.LmBaseName);
            // Both the data type and its struct use the same implicit name, and the id is derived
            // from the entry id.
            System.Guid id = CreateParentBasedIdForSign(_lmContext.LmBaseId, symbolType.Id.ToString());

            ILMDataType lmdataType = lmb.CreateDataType(implicitStructName, id);

            ISequenceStatement interfaceStatement = lmb.CreateSequenceStatement(null);
            interfaceStatement.AddStatement(lmb.CreatePragmaAttributeStatement(null, CompileAttributes.ATTRIBUTE_SIGNATURE_FLAG, 256L.ToString()));
            interfaceStatement.AddStatement(lmb.CreatePragmaAttributeStatement(null, CompileAttributes.ATTRIBUTE_LINK_ALWAYS, string.Empty));
            interfaceStatement.AddStatement(lmb.CreateStructDeclaration(null, implicitStructName, null, null, declarations));

            lmdataType.Interface = interfaceStatement;

            _lmContext.Lm.AddDataType(lmdataType);
        }

        /// <summary>
        /// For example, base name "App" and symbol type "Motor" give "App_types_Motor".
        /// </summary>
        internal static string GetImplicitStructName(string symbolTypeName, string lmBaseName)
        {
            return $"{lmBaseName}_types_{symbolTypeName}";
        }

        private static bool SkipGvlAndPrg(UserDefDataTypeEntry symbolType)
        {
            ISignature sig = IecLanguageModelService.Instance.SignatureForId(symbolType.PrecompileId);
            // Also returns true when the signature is missing, so unresolvable types never produce
            // a data type.
            return sig == null || sig.POUType == Operator.GVL || sig.POUType == Operator.PRG;
        }

        private ICompiledType QualifyTypeName(ILMPreCompileSet precomApp, MemberDataTypeEntry member, IType iecType)
        {
            ICompiledType result;

            ISignature precomDef = IecLanguageModelService.Instance.SignatureForId(member.DeclaringPrecompileId);
            ILMPreCompileSet precomLib = APEnvironment.LMServiceProvider.PreCompileService.GetLibraryPrecompileSet(precomDef.LibraryPath);

            // When the declaring signature belongs to a library with a precompile set, the type
            // text is qualified relative to that library and the application; otherwise the type's
            // plain text is parsed.
            if (precomLib != null)
            {
                result = _lmContext.Lmb.ParseType(APEnvironment.MethodImplementationService.GetQualifiedTypeText(iecType, (IPreCompileContext3)precomLib, (IPreCompileContext3)precomApp));
            }
            else
            {
                result = _lmContext.Lmb.ParseType(iecType.ToString());
            }

            return result;
        }

        private System.Guid CreateParentBasedIdForSign(string baseId, string id)
        {
            // The strings are joined with no separator, so base "abc" and id "12" give "abc12".
            string fullBase = baseId + id;

            // A name-based SHA-1 GUID is deterministic, so the same base, model object and id
            // produce the same GUID on every rebuild.
            return GuidHelper.CreateNameBasedGuid(LanguageModelConfiguration.LanguageModelNamespaceBaseGuid,
                                                  _lmContext.Lm.LanguageModelObject,
                                                  fullBase,
                                                  GuidHelper.UUIDVersion.VERSION_NAME_SHA1);
        }
    }
}
