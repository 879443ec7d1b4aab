/*
 * Builds the base OpcUa tree for an application's published symbols. AddToRoot first adds one
 * folder node, named after the symbol set, under the root. It then walks every symbol-set item:
 * user-defined type items become object branches holding their checked members, and variable items
 * become variable nodes directly in the folder. Members are resolved through compiled signatures
 * looked up in one global scope that is created for the application and shared by all lookups.
 * Each node added carries metadata, and a type-description failure for a top-level variable
 * becomes a build error message instead of an exception.
 */
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecLanguageModel;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.LateLm.CoreOpcUaModel;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.LateLm.ExportedTypeMemberMapping;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.Nodes;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Objects;
using Opc.Ua;
using System;
using System.Linq;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.LateLm
{
	internal class SymbolsToBaseOpcUaModelConverter
	{
		/// <summary>
		/// Used only to raise the language model error when a symbol's original type signature
		/// cannot be found.
		/// </summary>
		private readonly IecPrecompileLanguageModelProxy _iecLmProxy;

		private readonly LateLmContext _lmContext;

		private readonly ITypeDescFactory _typeDescFactory;
		private readonly string _symbolSetName;
		private readonly IScope5 _scope;
		/// <summary>
		/// Supplies the project handle and object guid for error messages and is passed to every
		/// compiled-signature lookup. It is null when the converter is built through CreateForTest.
		/// </summary>
		private readonly IMetaObject _symbolPubMos;

		/// <summary>
		/// Builds the proxy and a fresh global scope from the application's typificator, and uses
		/// the meta object's name as the symbol set name.
		/// </summary>
		internal static SymbolsToBaseOpcUaModelConverter Create(LateLmContext lmContext, ITypeDescFactory typeDescFactory, IMetaObject symbolPubMos)
		{
			IecPrecompileLanguageModelProxy iecLmProxy = new IecPrecompileLanguageModelProxy(lmContext.ApplicationGuid);
			IScope5 scope = (IScope5)APEnvironment.LMServiceProvider.CompileService.GetTypificator(lmContext.ApplicationGuid).CreateGlobalScope();
			return new SymbolsToBaseOpcUaModelConverter(iecLmProxy, lmContext, typeDescFactory, symbolPubMos.Name, scope, symbolPubMos);
		}

		/// <summary>
		/// Same wiring as Create, but the symbol set name comes from the caller and no meta object
		/// is kept.
		/// </summary>
		public static SymbolsToBaseOpcUaModelConverter CreateForTest(LateLmContext lmContext, ITypeDescFactory typeDescFactory, string symbolSetName)
		{
			IecPrecompileLanguageModelProxy iecLmProxy = new IecPrecompileLanguageModelProxy(lmContext.ApplicationGuid);
			IScope5 scope = (IScope5)APEnvironment.LMServiceProvider.CompileService.GetTypificator(lmContext.ApplicationGuid).CreateGlobalScope();
			return new SymbolsToBaseOpcUaModelConverter(iecLmProxy, lmContext, typeDescFactory, symbolSetName, scope, null);
		}

		public SymbolsToBaseOpcUaModelConverter(IecPrecompileLanguageModelProxy iecLmProxy, LateLmContext lmContext, ITypeDescFactory typeDescFactory, string symbolSetName, IScope5 scope, IMetaObject symbolPubMos) 
		{
			_iecLmProxy = iecLmProxy;
			_lmContext = lmContext;
			_typeDescFactory = typeDescFactory;
			_symbolSetName = symbolSetName;
			_scope = scope;
			_symbolPubMos = symbolPubMos;
		}

		/// <summary>
		/// The folder is created before the loop, so it exists even when the symbol set is empty.
		/// Items that are neither user-defined type items nor variable items are ignored.
		/// </summary>
		internal void AddToRoot(IBranchTreeNode rootNode)
		{
			IBranchTreeNode symbolSetNode = CreateFolderForSymbolSet(rootNode);
			foreach (IecSymbolSetItem symbol in _lmContext.IecSymbolSet.All())
			{
				if (symbol is UserDefTypeSymbolSetItem userDefTypeSymbol)
				{
					AddObjectForGVLorPrg(symbolSetNode, userDefTypeSymbol);
				}
				else if (symbol is VariableSymbolSetItem topLevelVariableSymbol)
				{
					AddTopLevelVariableToSymbolSet(symbolSetNode, topLevelVariableSymbol);
				}
			}
		}

		private IBranchTreeNode CreateFolderForSymbolSet(IBranchTreeNode rootNode)
		{
			IBranchTreeNode node = ((IIecVarAccessLanguageModelCreationService)APEnvironment.IecVarAccessLanguageModelCreationService).CreateBranchTreeNode(_symbolSetName, rootNode);
			// Marks the folder as an OpcUa FolderType object that the root organizes. Its browse
			// name is qualified for the application, and its display name has no locale.
			node.Metadata = new NodeMetadata
			{
				BrowseNameFormatted = ExpandedNodeIdConverter.GetAppQualifiedName(_symbolSetName).ToString(),
				DisplayNameFormatted = new LocalizedText(string.Empty, _symbolSetName).ToString(),
				TypeDefinitionId = ObjectTypeIds.FolderType.ToString(),
				NodeClass = NodeClass.Object,
				ReferenceIdToParent = ReferenceTypeIds.Organizes.ToString()
			};
			rootNode.AddBranch(node);
			return node;
		}

		private void AddObjectForGVLorPrg(IBranchTreeNode rootNode, UserDefTypeSymbolSetItem symbol)
		{
			// This lookup by the original type signature id only checks that the type exists. The
			// members themselves are read later from the compiled signature.
			ISignature iecSign = IecLanguageModelService.Instance.SignatureForId(symbol.IecType.OriginalIecTypeSignatureId);
			if (iecSign == null)
			{
				_iecLmProxy.ThrowLmErrorException(StringsOpcUa.ErrorLm_SymbolDecl, symbol.Name);
				return;
			}
			IBranchTreeNode branch = ((IIecVarAccessLanguageModelCreationService)APEnvironment.IecVarAccessLanguageModelCreationService).CreateBranchTreeNode(symbol.Name, rootNode);
			// Unlike the folder, the type-symbol node is a BaseObjectType object, organized by the
			// symbol-set folder.
			branch.Metadata = new NodeMetadata
			{
				BrowseNameFormatted = ExpandedNodeIdConverter.GetAppQualifiedName(symbol.Name).ToString(),
				DisplayNameFormatted = new LocalizedText(string.Empty, symbol.Name).ToString(),
				TypeDefinitionId = ObjectTypeIds.BaseObjectType.ToString(),
				NodeClass = NodeClass.Object,
				ReferenceIdToParent = ReferenceTypeIds.Organizes.ToString()
			};
			rootNode.AddBranch(branch);
			// Members are added after the branch is attached. If the compiled signature is
			// missing, the branch stays attached but empty.
			AddVariablesToBranch(branch, symbol);
		}

		private void AddVariablesToBranch(IBranchTreeNode branch, UserDefTypeSymbolSetItem userDefTypeSymbol)
		{
			UserDefDataTypeEntry symbolTypeEntry = _lmContext.IecDataTypeSet.TryGetDataTypeByName(userDefTypeSymbol.SymbolType);
			// The signature id is resolved in the shared global scope. A null result returns
			// before any node flag or member is set.
			ISignature compiledSignature = IecLanguageModelService.Instance.CompiledSignatureForPrecompileId(userDefTypeSymbol.SignatureId, _scope, _symbolPubMos);
			if (compiledSignature == null) 
			{
				return;
			}
			// Flags are set on the branch before its members are filled in.
			MapPouTypeToNodeFlags(compiledSignature, branch);
			// Only members marked Checked in the data type set are exported.
			var checkedChildDefs = _lmContext.IecDataTypeSet.GetMemberEntriesFor(symbolTypeEntry).Where((MemberDataTypeEntry child) => child.Checked);
			foreach (MemberDataTypeEntry memberDef in checkedChildDefs) 
			{
				// A checked member that the compiled signature does not contain is skipped without
				// a message.
				IVariable iecVar = compiledSignature[memberDef.Name];
				if (iecVar == null) 
				{
					continue;
				}
				// The node name is the exported name, but the path uses the IEC original name. For
				// example, FullPath "P", OrgName "x" and NameExported "X" give node "X" with path
				// "P.x".
				string variableName = memberDef.NameExported;
				string variableFullPath = userDefTypeSymbol.FullPath + "." + iecVar.OrgName;
				SymbolAccess memberAccessClientPov = ExportedUserdefTypeMemberProvider.MapAccessRightsToSymbolAccess(memberDef.AccessRights);
				IVariableNode variableNode = ((IIecVarAccessLanguageModelCreationService)APEnvironment.IecVarAccessLanguageModelCreationService).CreateVariableNode(variableName, variableFullPath, branch, memberAccessClientPov);
				IExportedTypeMemberProvider typeMemberProvider = TypeMemberProviderFactory.CreateProviderFor(memberDef, _lmContext);
				// The provider built from the member definition controls how nested members of the
				// compiled type are exported.
				variableNode.TypeDesc = _typeDescFactory.CreateTypeDescriptionsFromRoot(iecVar.CompiledType, typeMemberProvider);
				// A variable node without a type description is created but never added to the
				// branch.
				if(variableNode.TypeDesc != null) 
				{
					variableNode.Metadata = NodeMetadataDecorator.CreateMetaDataForVariableNode(variableName, variableNode.TypeDesc);
					branch.AddVariableNode(variableNode);
				}
			}
		}

		private void AddTopLevelVariableToSymbolSet(IBranchTreeNode branch, VariableSymbolSetItem symbol)
		{
			// The variable's declaration location serves as the precompile signature id. A missing
			// signature or variable ends the method without adding a node.
			ISignature iecSign = IecLanguageModelService.Instance.CompiledSignatureForPrecompileId(symbol.VariableId.DeclarationLocation, _scope, _symbolPubMos);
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
			// Only the top-level variable path catches this exception. A failure while adding a
			// type's members is not caught here.
			try
			{
				variableNode.TypeDesc = _typeDescFactory.CreateTypeDescriptionsFromRoot(iecVar.CompiledType, typeMemberProvider);
			}
			catch (LanguageModelProvisionException lmpex)
			{
				HandleLanguageModelProvisionException(symbol, lmpex);
			}
			// If the factory threw, the assignment did not run, and the node is added only when a
			// type description is present.
			if (variableNode.TypeDesc != null)
			{
				variableNode.Metadata = NodeMetadataDecorator.CreateMetaDataForVariableNode(symbol.Name, variableNode.TypeDesc);
				branch.AddVariableNode(variableNode);
			}
		}

		/// <summary>
		/// Reports the failure against the symbol's data type entry. If the symbol type is not a
		/// known user-defined data type, no message is written and the exception is dropped.
		/// </summary>
		private void HandleLanguageModelProvisionException(VariableSymbolSetItem symbol, LanguageModelProvisionException lmpex)
		{
			UserDefDataTypeEntry dataTypeEntry = _lmContext.IecDataTypeSet.TryGetDataTypeByName(symbol.SymbolType);
			if (dataTypeEntry == null)
			{
				return;
			}
			// The position points the editor at the variable mapping of that data type entry.
			long messagePosition = PositionCalculator.Instance.CalculatePosition(EConfigurationAspect.DataTypeSet, dataTypeEntry.Id, EEditorPosition.DataTypeSet, EEditorSubPosition.VariableMapping);
			string messageText = string.Format(Strings.InternalErrorSymbolType, symbol.SymbolType);
			if (!string.IsNullOrEmpty(lmpex.Hint))
			{
				// A hint is joined with ". ", so text "T" and hint "H" become "T. H".
				messageText = messageText + ". " + lmpex.Hint;
			}
			LanguageModelErrorMessage message = new LanguageModelErrorMessage(messageText, _symbolPubMos.ProjectHandle, _symbolPubMos.ObjectGuid, messagePosition, _3S.ElreVia.Core.Messages.Severity.Error);
			APEnvironment.MessageStorage.AddMessage(APEnvironment.CreateBuildMessageCategory(), message);
		}

		/// <summary>
		/// Only function blocks and structs set a flag. Every other POU type leaves the branch
		/// unflagged.
		/// </summary>
		private void MapPouTypeToNodeFlags(ISignature iecSign, IBranchTreeNode branch) 
		{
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
