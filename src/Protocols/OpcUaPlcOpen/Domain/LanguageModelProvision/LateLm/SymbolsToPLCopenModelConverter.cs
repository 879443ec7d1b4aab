/*
 * Builds the PLCopen-style tree for an application's published symbols. AddToRoot first adds one
 * branch with a caller-given name under the root and flags it as a struct; every top-level
 * variable item goes into it. Each user-defined type item becomes its own branch directly under
 * the root, filled with its checked members. Compiled signatures are looked up in one shared
 * global scope, with null passed as the meta object. No node metadata is set here, and exceptions
 * from the type-description factory are not caught.
 */
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecLanguageModel;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.LateLm.CoreOpcUaModel;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.LateLm.ExportedTypeMemberMapping;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.Nodes;
using _3S.ElreVia.Core.LanguageModel;
using Opc.Ua;
using System.Linq;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.LateLm
{
	internal class SymbolsToPLCopenModelConverter
	{
		private readonly IecPrecompileLanguageModelProxy _iecLmProxy;

		private readonly LateLmContext _lmContext;

		private readonly ITypeDescFactory _typeDescFactory;
		private readonly string _artificialGvlName;
		private readonly IScope5 _scope;

		/// <summary>
		/// Creates the proxy and a fresh global scope from the application's typificator.
		/// </summary>
		public static SymbolsToPLCopenModelConverter Create(LateLmContext lmContext, ITypeDescFactory typeDescFactory, string artificialGvlName)
		{
			IecPrecompileLanguageModelProxy iecLmProxy = new IecPrecompileLanguageModelProxy(lmContext.ApplicationGuid);
			IScope5 scope = (IScope5)APEnvironment.LMServiceProvider.CompileService.GetTypificator(lmContext.ApplicationGuid).CreateGlobalScope();
			return new SymbolsToPLCopenModelConverter(iecLmProxy, lmContext, typeDescFactory, artificialGvlName, scope);
		}

		public SymbolsToPLCopenModelConverter(IecPrecompileLanguageModelProxy iecLmProxy, LateLmContext lmContext, ITypeDescFactory typeDescFactory, string artificialGvlName, IScope5 scope) 
		{
			_iecLmProxy = iecLmProxy;
			_lmContext = lmContext;
			_typeDescFactory = typeDescFactory;
			_artificialGvlName = artificialGvlName;
			_scope = scope;
		}

		/// <summary>
		/// The artificial branch is created before the loop, so it exists even when there are no
		/// top-level variables. Type branches become its siblings under the root.
		/// </summary>
		internal void AddToRoot(IBranchTreeNode rootNode)
		{
			IBranchTreeNode artificialGvl = CreateArtificalGvlForTopLevelVariables(rootNode);
			foreach (IecSymbolSetItem symbol in _lmContext.IecSymbolSet.All())
			{
				if (symbol is UserDefTypeSymbolSetItem userDefTypeSymbol)
				{
					AddBranchForGVLorPrg(rootNode, userDefTypeSymbol);
				}
				else if (symbol is VariableSymbolSetItem topLevelVariableSymbol)
				{
					AddTopLevelVariableToArtificialGVL(artificialGvl, topLevelVariableSymbol);
				}
			}
		}

		private IBranchTreeNode CreateArtificalGvlForTopLevelVariables(IBranchTreeNode rootNode)
		{
			IBranchTreeNode artificialGvl = ((IIecVarAccessLanguageModelCreationService)APEnvironment.IecVarAccessLanguageModelCreationService).CreateBranchTreeNode(_artificialGvlName, rootNode);
			rootNode.AddBranch(artificialGvl);
			// The struct flag is set after the branch is attached to the root.
			artificialGvl.SetNodeFlag(NamespaceNodeFlags.StructNode, true);
			return artificialGvl;
		}

		private void AddBranchForGVLorPrg(IBranchTreeNode rootNode, UserDefTypeSymbolSetItem symbol)
		{
			// This lookup by the original type signature id only confirms the type exists. The
			// members come from the compiled signature.
			ISignature iecSign = IecLanguageModelService.Instance.SignatureForId(symbol.IecType.OriginalIecTypeSignatureId);
			if (iecSign == null)
			{
				_iecLmProxy.ThrowLmErrorException(StringsOpcUa.ErrorLm_SymbolDecl, symbol.Name);
				return;
			}
			IBranchTreeNode branch = ((IIecVarAccessLanguageModelCreationService)APEnvironment.IecVarAccessLanguageModelCreationService).CreateBranchTreeNode(symbol.Name, rootNode);
			rootNode.AddBranch(branch);
			AddVariablesToBranch(branch, symbol);
		}

		private void AddVariablesToBranch(IBranchTreeNode branch, UserDefTypeSymbolSetItem userDefTypeSymbol)
		{
			UserDefDataTypeEntry symbolTypeEntry = _lmContext.IecDataTypeSet.TryGetDataTypeByName(userDefTypeSymbol.SymbolType);
			// Null is passed as the meta object. If no compiled signature is found, the branch
			// stays attached but empty.
			ISignature compiledSignature = IecLanguageModelService.Instance.CompiledSignatureForPrecompileId(userDefTypeSymbol.SignatureId, _scope, null);
			if (compiledSignature == null) 
			{
				return;
			}
			// Flags are set on the branch before its members are added.
			MapPouTypeToNodeFlags(compiledSignature, branch);
			// Only members marked Checked in the data type set are exported. Members that the
			// compiled signature lacks are skipped.
			var checkedChildDefs = _lmContext.IecDataTypeSet.GetMemberEntriesFor(symbolTypeEntry).Where((MemberDataTypeEntry child) => child.Checked);
			foreach (MemberDataTypeEntry memberDef in checkedChildDefs) 
			{
				IVariable iecVar = compiledSignature[memberDef.Name];
				if (iecVar == null) 
				{
					continue;
				}
				// The path uses the IEC original name, while the node is named by NameExported.
				// For example, FullPath "P" and OrgName "x" give path "P.x".
				string variableFullPath = userDefTypeSymbol.FullPath + "." + iecVar.OrgName;
				SymbolAccess memberAccessClientPov = ExportedUserdefTypeMemberProvider.MapAccessRightsToSymbolAccess(memberDef.AccessRights);
				IVariableNode variableNode = ((IIecVarAccessLanguageModelCreationService)APEnvironment.IecVarAccessLanguageModelCreationService).CreateVariableNode(memberDef.NameExported, variableFullPath, branch, memberAccessClientPov);
				IExportedTypeMemberProvider typeMemberProvider = TypeMemberProviderFactory.CreateProviderFor(memberDef, _lmContext);
				// The provider built from the member definition governs how nested members of the
				// compiled type are described.
				variableNode.TypeDesc = _typeDescFactory.CreateTypeDescriptionsFromRoot(iecVar.CompiledType, typeMemberProvider);
				branch.AddVariableNode(variableNode);
			}
		}

		private void AddTopLevelVariableToArtificialGVL(IBranchTreeNode branch, VariableSymbolSetItem symbol)
		{
			// The variable's declaration location serves as the precompile signature id. A missing
			// signature or variable ends the method without adding a node.
			ISignature iecSign = IecLanguageModelService.Instance.CompiledSignatureForPrecompileId(symbol.VariableId.DeclarationLocation, _scope, null);
			if (iecSign == null)
			{
				return;
			}
			IVariable iecVar = iecSign[symbol.VariableId.Name];
			if (iecVar == null)
			{
				return;
			}
			SymbolAccess memberAccessClientPov = ExportedUserdefTypeMemberProvider.MapAccessRightsToSymbolAccess(symbol.AccessRights);
			IVariableNode variableNode = ((IIecVarAccessLanguageModelCreationService)APEnvironment.IecVarAccessLanguageModelCreationService).CreateVariableNode(symbol.Name, symbol.FullPath, branch, memberAccessClientPov);
			IExportedTypeMemberProvider typeMemberProvider = TypeMemberProviderFactory.CreateProviderFor(symbol, _lmContext);
			variableNode.TypeDesc = _typeDescFactory.CreateTypeDescriptionsFromRoot(iecVar.CompiledType, typeMemberProvider);
			// A variable node is added to the artificial branch only when the factory produced a
			// type description.
			if (variableNode.TypeDesc != null)
			{
				branch.AddVariableNode(variableNode);
			}
		}

		private void MapPouTypeToNodeFlags(ISignature iecSign, IBranchTreeNode branch) 
		{
			// Only function blocks and structs set a flag on the type branch. Every other POU type
			// leaves it unflagged.
			switch (iecSign.POUType) 
			{
				case Operator.FuncBlock:
					branch.SetNodeFlag(NamespaceNodeFlags.InstanceNode, true);
					break;
				case Operator.Struct:
					branch.SetNodeFlag(NamespaceNodeFlags.StructNode, true);
					break;
			}
		}
	}
}
