// Stand-in for `ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess`, declared from the plug-in's calls.
using System;
using System.Collections.Generic;
using _3S.ElreVia.Core.LanguageModel;
using ELREVIA.OpcUaDataModel.Domain.LanguageModelProvision;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.Nodes;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.TypeDescription;

namespace ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess
{
    public enum SymbolAccess
    {
        None,
        ReadOnly,
        WriteOnly,
        ReadWrite,
    }

    public enum NamespaceNodeFlags
    {
        InstanceNode,
        StructNode,
    }

    public enum IecVarAccessFeatureFlag
    {
        SimpleOpcUaMetaData,
        BranchTreeNode,
        LazyInterface,
        UserManagement,
        StringNodeId,
    }

    public interface IIecVarAccessLanguageModelCreationService
    {
        IBranchTreeNode CreateBranchTreeNode(string name, IBranchTreeNode parent);

        IVariableNode CreateVariableNode(string name, string iecPath, IBranchTreeNode parent, SymbolAccess access);
    }

    public interface IIecVarAccessLanguageModelCreationService3 : IIecVarAccessLanguageModelCreationService
    {
        ILmIecVarAccess CreateIecVarAccessLm(string applicationName, string symbolSetName, Guid objectGuid, string lmBaseName, ILanguageModel lm, ILanguageModelBuilder3 lmb);

        ITypeDescFactory CreateTypeDescFactory(Guid applicationGuid);
    }

    // The language model of one published symbol set: its GVL, type descriptions and node tree.
    public interface ILmIecVarAccess
    {
        ILmIecVarAccessDeclarations Declarations { get; }

        ITypeDescFactory TypeDescCollector { get; }

        void SetRoot(IBranchTreeNode root);
    }

    public interface ILmIecVarAccess4 : ILmIecVarAccess
    {
        void AddInitCodeStatement(string stSnippet);

        void AddInitCodeStatement(IStatement statement);

        void SetAdditionalInitCodeProvider(IIecVarAccessInitCodeProvider provider);

        void InitTypesAndNodes(IEnumerable<IecVarAccessFeatureFlag> features);

        void CreateInitPou(ILanguageModel lm, Guid objectGuid);

        void CreatePrepareOnlineChangePou(ILanguageModel lm);

        void SetMappedAlarmGroups(IEnumerable<Guid> alarmGroups);
    }

    public interface ILmIecVarAccessDeclarations : IVariableDeclarationLm
    {
        string IecVarAccessInstanceName { get; }

        void AddVariable(string name, string type);

        void AddVariableWithInitialValue(string name, string type, IExpression initialValue);

        // Returns the generated variable name.
        string AddAnonVariableWithInitialValue(string type, IExpression initialValue);
    }

    public interface ITypeDescFactory
    {
        IEnumerable<IIecVarAccessTypeDesc> TypeDescriptions { get; }

        IIecVarAccessTypeDesc CreateTypeDescriptionsFromRoot(ICompiledType type, IExportedTypeMemberProvider memberProvider);
    }

    // Decides which members of a type are published and how.
    public interface IExportedTypeMemberProvider
    {
        string ExportedTypeId { get; }

        string ExportedTypeName { get; }

        int ExportedTypeSize { get; }

        bool IsExported(IVariable iecVar, IScope5 localVarScope, out IExportedTypeMemberProvider typeMemberProvider);

        bool IsMethodExported(ISignature iecPou, out IExportedTypeMemberProvider typeMemberProvider);

        string ExportedNameFor(IVariable iecVar);

        int GetClientMemoryOffset(IVariable iecVar);

        SymbolAccess GetSymbolAccessOf(IVariable iecVar);
    }

    // Called while the init POU is generated, once per type description, member, branch and variable.
    public interface IIecVarAccessInitCodeProvider
    {
        void ForUserDefTypeDescription(ITypeDescUserDef typeDesc);

        void ForMethodTypeDescription(ITypeDescUserDef typeDesc);

        void ForStructMemberTypeDescription(ITypeDescMember typeDescMember, string qualifiedTypeVarName, int memberIdx);

        void ForBranch(IBranchTreeNode branch);

        void ForVariable(IVariableNode varNode, string qualifiedVarName);
    }
}
