// Stand-in for the OPC UA symbol publishing plug-in: the variable access language model of a symbol set (its GVL with the
// node tree and type descriptions, the init POU that links them, the POU that prepares an online change).
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.LanguageModel.BasicLanguageModelElements;
using _3S.ElreVia.Core.Objects;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.Nodes;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.TypeDescription;

namespace _3S.ElreVia.StandIn
{
    internal class IecVarAccessLanguageModelCreationService : IIecVarAccessLanguageModelCreationService3
    {
        public IBranchTreeNode CreateBranchTreeNode(string name, IBranchTreeNode parent)
        {
            return new BranchTreeNode(name);
        }

        public IVariableNode CreateVariableNode(string name, string iecPath, IBranchTreeNode parent, SymbolAccess access)
        {
            return new VariableNode(name, iecPath, access);
        }

        public ILmIecVarAccess CreateIecVarAccessLm(string applicationName, string symbolSetName, Guid objectGuid, string lmBaseName, ILanguageModel lm, ILanguageModelBuilder3 lmb)
        {
            return new LmIecVarAccess(applicationName, symbolSetName, objectGuid, lmBaseName, lm, lmb);
        }

        public ITypeDescFactory CreateTypeDescFactory(Guid applicationGuid)
        {
            return new TypeDescFactory(applicationGuid);
        }
    }

    internal class LmIecVarAccess : ILmIecVarAccess4
    {
        private readonly string _baseName;
        private readonly Guid _objectGuid;
        private readonly ILanguageModelBuilder3 _lmb;
        private readonly IecVarAccessDeclarations _gvl;
        private readonly List<IStatement> _pendingInitCode = new List<IStatement>();
        private ISequenceStatement _initCode;
        private IIecVarAccessInitCodeProvider _initCodeProvider;
        private BranchTreeNode _root;
        private List<Guid> _alarmGroups = new List<Guid>();
        private int _nodeCount;

        public LmIecVarAccess(string stApplicationName, string stSymbolSetName, Guid objectGuid, string stBaseName, ILanguageModel lm, ILanguageModelBuilder3 lmb)
        {
            _baseName = stBaseName;
            _objectGuid = objectGuid;
            _lmb = lmb;
            _gvl = new IecVarAccessDeclarations(lm, lmb, stBaseName + "_VarAccess", objectGuid);
            _gvl.AddVariableWithInitialValue(_gvl.IecVarAccessInstanceName, "IecVarAccessLibrary.IecVarAccess",
                _lmb.Structure(("sApplication", _lmb.Text(stApplicationName)), ("sSymbolSet", _lmb.Text(stSymbolSetName))));
            TypeDescCollector = new TypeDescFactory(lm.ApplicationGuid);
        }

        public ILmIecVarAccessDeclarations Declarations => _gvl;

        public ITypeDescFactory TypeDescCollector { get; }

        private string Instance => _gvl.Qualified(_gvl.IecVarAccessInstanceName);

        public void SetRoot(IBranchTreeNode root)
        {
            _root = (BranchTreeNode)root;
        }

        public void SetAdditionalInitCodeProvider(IIecVarAccessInitCodeProvider provider)
        {
            _initCodeProvider = provider;
        }

        public void SetMappedAlarmGroups(IEnumerable<Guid> alarmGroups)
        {
            _alarmGroups = alarmGroups.ToList();
        }

        public void AddInitCodeStatement(string stSnippet)
        {
            AddInitCodeStatement(_lmb.ParseSTSnippet(stSnippet));
        }

        // Statements that come before the init POU exists go into it when it is created.
        public void AddInitCodeStatement(IStatement statement)
        {
            if (_initCode == null)
            {
                _pendingInitCode.Add(statement);
            }
            else
            {
                _initCode.AddStatement(statement);
            }
        }

        public void CreateInitPou(ILanguageModel lm, Guid objectGuid)
        {
            _initCode = CreateFunction(lm, _baseName + "_Init", objectGuid, CompileAttributes.ATTRIBUTE_CALL_AFTER_INIT);
            _pendingInitCode.ForEach(_initCode.AddStatement);
            _pendingInitCode.Clear();
        }

        public void CreatePrepareOnlineChangePou(ILanguageModel lm)
        {
            ISequenceStatement body = CreateFunction(lm, _baseName + "_PrepareOnlineChange", _objectGuid, CompileAttributes.ATTRIBUTE_LINK_ALWAYS);
            body.AddStatement(_lmb.ParseSTSnippet(Instance + ".PrepareOnlineChange();"));
        }

        // Declares the type descriptions and the nodes in the GVL and links them in the init code: the features first,
        // then each type with its members, then the node tree from the root, then the mapped alarm groups.
        public void InitTypesAndNodes(IEnumerable<IecVarAccessFeatureFlag> features)
        {
            foreach (IecVarAccessFeatureFlag feature in features)
            {
                AddInitCodeStatement(Instance + ".EnableFeature(IecVarAccessLibrary.IecVarAccessFeature." + feature + ");");
            }
            foreach (IIecVarAccessTypeDesc typeDesc in TypeDescCollector.TypeDescriptions)
            {
                if (typeDesc is TypeDescUserDef userDef)
                {
                    DeclareType(userDef);
                }
                else if (typeDesc is TypeDescEnum enumeration)
                {
                    DeclareType(enumeration);
                }
            }
            if (_root != null)
            {
                DeclareBranch(_root, null);
            }
            DeclareAlarmGroups();
        }

        private void DeclareType(TypeDescUserDef typeDesc)
        {
            string stName = typeDesc.ImplicitVariableName;
            _gvl.AddArrayTypeVariableWithInitialValues(stName + "_Components", "IecVarAccessLibrary.TypeDescMember", typeDesc.MemberList.Select(member => _lmb.Structure(
                ("sName", _lmb.Text(member.Name)),
                ("iOffset", _lmb.Number(member.Offset)),
                ("eAccess", Access(member.Access)),
                ("sTypeName", _lmb.Text(TypeNameOf(member.TypeDesc))),
                ("pTypeDesc", TypeDescReference(member.TypeDesc)))).ToList());
            _gvl.AddVariableWithInitialValue(stName, typeDesc is TypeDescStruct ? "IecVarAccessLibrary.TypeDescStruct" : "IecVarAccessLibrary.TypeDescPou", _lmb.Structure(
                ("sName", _lmb.Text(typeDesc.Name)),
                ("iSize", _lmb.Number(typeDesc.Size)),
                ("iComponents", _lmb.Number(typeDesc.MemberList.Count)),
                ("pComponents", _lmb.AddressOf(_gvl.Qualified(stName + "_Components")))));
            _initCodeProvider?.ForUserDefTypeDescription(typeDesc);
            for (int i = 0; i < typeDesc.MemberList.Count; i++)
            {
                _initCodeProvider?.ForStructMemberTypeDescription(typeDesc.MemberList[i], _gvl.Qualified(stName), i);
            }
        }

        private void DeclareType(TypeDescEnum typeDesc)
        {
            string stName = typeDesc.ImplicitVariableName;
            _gvl.AddArrayTypeVariableWithInitialValues(stName + "_Values", "IecVarAccessLibrary.EnumValue",
                typeDesc.Values.Select(value => _lmb.Structure(("sName", _lmb.Text(value.Key)), ("liValue", _lmb.Number(value.Value)))).ToList());
            _gvl.AddVariableWithInitialValue(stName, "IecVarAccessLibrary.TypeDescEnum", _lmb.Structure(
                ("sName", _lmb.Text(typeDesc.Name)),
                ("iValues", _lmb.Number(typeDesc.Values.Count)),
                ("pValues", _lmb.AddressOf(_gvl.Qualified(stName + "_Values")))));
        }

        // The branch's variable, added below its parent (the root is set at the instance), then its branches and variables.
        private void DeclareBranch(BranchTreeNode branch, BranchTreeNode parent)
        {
            branch.ImplicitLmVariableName = "_node" + ++_nodeCount;
            string stVariable = _gvl.Qualified(branch.ImplicitLmVariableName);
            _gvl.AddVariableWithInitialValue(branch.ImplicitLmVariableName, "IecVarAccessLibrary.BranchNode", _lmb.Structure(
                ("sName", _lmb.Text(branch.Name)),
                ("xInstanceNode", branch.Flags.Contains(NamespaceNodeFlags.InstanceNode) ? _lmb.ParseExpression("TRUE") : null),
                ("xStructNode", branch.Flags.Contains(NamespaceNodeFlags.StructNode) ? _lmb.ParseExpression("TRUE") : null)));
            AddInitCodeStatement(parent == null
                ? Instance + ".SetRoot(ADR(" + stVariable + "));"
                : _gvl.Qualified(parent.ImplicitLmVariableName) + ".AddBranch(ADR(" + stVariable + "));");
            _initCodeProvider?.ForBranch(branch);
            foreach (BranchTreeNode child in branch.Branches.Cast<BranchTreeNode>())
            {
                DeclareBranch(child, branch);
            }
            foreach (VariableNode variable in branch.Variables.Cast<VariableNode>())
            {
                DeclareVariable(variable, branch);
            }
        }

        private void DeclareVariable(VariableNode variable, BranchTreeNode branch)
        {
            string stName = "_node" + ++_nodeCount;
            string stVariable = _gvl.Qualified(stName);
            _gvl.AddVariableWithInitialValue(stName, "IecVarAccessLibrary.VariableNode", _lmb.Structure(
                ("sName", _lmb.Text(variable.Name)),
                ("eAccess", Access(variable.Access)),
                ("sTypeName", _lmb.Text(TypeNameOf(variable.TypeDesc))),
                ("pTypeDesc", TypeDescReference(variable.TypeDesc)),
                ("udiElements", variable.TypeDesc is TypeDescArray array ? _lmb.Number(array.ElementCount) : null)));
            AddInitCodeStatement(stVariable + ".pVariable := ADR(" + variable.IecPath + ");");
            AddInitCodeStatement(_gvl.Qualified(branch.ImplicitLmVariableName) + ".AddVariable(ADR(" + stVariable + "));");
            _initCodeProvider?.ForVariable(variable, stVariable);
        }

        // The alarm groups that still exist are handed to the alarm manager's connector, which reports to the instance.
        private void DeclareAlarmGroups()
        {
            var objectManager = Host.SharedService<IObjectManager8>(typeof(IObjectManager8));
            List<string> names = _alarmGroups.Where(guid => objectManager.ExistsObject(Host.ProjectHandle, guid))
                .Select(guid => objectManager.GetMetaObjectStub(Host.ProjectHandle, guid).Name).ToList();
            if (names.Count == 0)
            {
                return;
            }
            _gvl.AddVariable("_AlarmConnector", "AlarmManagerToOpcUaConnector.AlarmManagerToOpcUaConnector");
            foreach (string stName in names)
            {
                AddInitCodeStatement(_gvl.Qualified("_AlarmConnector") + ".AddAlarmGroup('" + stName + "');");
            }
            AddInitCodeStatement(_gvl.Qualified("_AlarmConnector") + ".Connect(ADR(" + Instance + "));");
        }

        // FUNCTION name : BOOL with the attribute; returns its body.
        private ISequenceStatement CreateFunction(ILanguageModel lm, string stName, Guid messageGuid, CompileAttributes attribute)
        {
            ILMPOU pou = GeneratedGlobalVariableList.CreatePou(lm, _lmb, stName, _objectGuid, messageGuid);
            pou.Interface.AddStatement(_lmb.CreatePragmaAttributeStatement(null, attribute, string.Empty));
            pou.Interface.AddStatement(_lmb.CreatePOUDeclarationStatement(null, Operator.tokFUNCTION, stName, _lmb.CreateSimpleType(TypeClass.BOOL), null, null, null, SignatureFlag.c_None));
            return pou.Body;
        }

        private IExpression Access(SymbolAccess access)
        {
            return _lmb.ParseExpression("IecVarAccessLibrary.SymbolAccess." + access);
        }

        private static string TypeNameOf(IIecVarAccessTypeDesc typeDesc)
        {
            return typeDesc?.Name ?? string.Empty;
        }

        // The address of the description of an enumeration, structure or POU type (of an array's elements); null otherwise.
        private IExpression TypeDescReference(IIecVarAccessTypeDesc typeDesc)
        {
            IIecVarAccessTypeDesc elementTypeDesc = typeDesc is TypeDescArray array ? array.BaseTypeDesc : typeDesc;
            string stName = (elementTypeDesc as TypeDescUserDef)?.ImplicitVariableName ?? (elementTypeDesc as TypeDescEnum)?.ImplicitVariableName;
            return stName == null ? null : _lmb.AddressOf(_gvl.Qualified(stName));
        }
    }
}
