/*
 * Extends a wrapped IEC variable-access language model with the global variables and init code
 * that describe an OPC UA information model: namespace URIs, node-set fragments, entry points and
 * a metadata structure tied to the variable-access instance. InitTypesAndNodes chooses feature
 * flags, initializes the wrapped model, then adds the namespace and fragment arrays, writes the
 * metadata init code and finally emits the string table. SetRoot builds the Objects folder root
 * node and the entry point array. The string table is shared with the type converter, so strings
 * converted for any of these variables land in the same table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Utilities;
using ELREVIA.OpcUaDataModel.Domain.InformationModel;
using ELREVIA.OpcUaDataModel.Domain.LanguageModelProvision;
using ELREVIA.OpcUaDataModel.Domain.OpcUaInformationModel;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.Nodes;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.TypeDescription;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.LateLm.CoreOpcUaModel;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.Precompile.NodeSetCreator;
using Opc.Ua;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.LateLm
{
    /// <summary>
    /// Implements the provision of the OPC UA information model for a symbol publishing
    /// scenario. Based on this, OPC UA server implementations can be created.
    /// </summary>
    internal class LmIecVarAccessInformationModelDecorator : AbstractLmIecVarAccessDecorator, IInitCodeStatementCreator
    {
        /// <summary>
        /// Shared with the type converter created in the constructor, so every string it converts
        /// gets an index in this one table.
        /// </summary>
        private readonly StringTable _stringTable;
        private readonly ILmIecVarAccessDeclarations _lmGvl;
        private readonly ILanguageModelBuilder _lmb;
        private readonly IOpcUaTypeToIecLmConverter _uaTypeToIecConv;
        private readonly string _appModelNamespace;
        private readonly INodeSetLanguageModelInformation _nodeSetLmInfo;
        private readonly ExpandedNodeIdConverter _namespaceTable;
        private readonly bool _useUsermanagmentForAccessRights;
        private readonly bool _useStringAsNodeId;
        /// <summary>
        /// These names are declared as global variables by the Lm methods and also used by name in
        /// the init code of RegisterNodeSetDescription.
        /// </summary>
        private const string c_EntryPointsVarName = "aryEntryPoints";
        private const string c_ServerNamespaceTableVarName = "aryNamespaceUris";
        private const string c_FragmentsVarName = "aryFragments";
        private const string c_FragmentsNumVarName = "fragmentsNum";

        internal LmIecVarAccessInformationModelDecorator(ILmIecVarAccess lmIecVarAccess, ILmIecVarAccessDeclarations lmGvl, ExpandedNodeIdConverter namespaceTable, ILanguageModelBuilder3 lmb, bool useUsermanagmentForAccessRights, bool useStringAsNodeId) : base(lmIecVarAccess)
        {
            _lmGvl = lmGvl;
            _lmb = lmb;
            _stringTable = new StringTable(lmb, lmGvl);
            _namespaceTable = namespaceTable;
            // The model URI is used three times: to look up the node-set information, as the
            // modelNamespace string in the init code, and through the converter.
            _appModelNamespace = _namespaceTable.ModelUri;
            _uaTypeToIecConv = APEnvironment.NodeSetLanguageModelCreationService.CreateOpcUaTypeToIecLmConverter(lmb, _namespaceTable, _stringTable);
            _nodeSetLmInfo = APEnvironment.NodeSetLanguageModelCreationService.GetLanguageModelInformation(OpcUaInformationModelIdentification.CreateForSymbolSet(_namespaceTable.ModelUri));
            // The provider is given this instance as its statement creator, so its statements are
            // routed back into the wrapped model through AddInitCodeStatement.
            _lmIecVarAccess.SetAdditionalInitCodeProvider(new InformationModelInitCodeProvider(lmGvl, lmb, _uaTypeToIecConv, this));
            _useUsermanagmentForAccessRights = useUsermanagmentForAccessRights;
            _useStringAsNodeId = useStringAsNodeId;
        }

        internal override void InitTypesAndNodes()
        {
            // These three flags are always requested; user management and string node ids are
            // added only when the constructor flags ask for them.
            var features = new List<IecVarAccessFeatureFlag>()
            {
                IecVarAccessFeatureFlag.SimpleOpcUaMetaData,
                IecVarAccessFeatureFlag.BranchTreeNode,
                IecVarAccessFeatureFlag.LazyInterface
            };

            if (_useUsermanagmentForAccessRights)
            {
                features.Add(IecVarAccessFeatureFlag.UserManagement);
            }
            if (_useStringAsNodeId)
            {
                features.Add(IecVarAccessFeatureFlag.StringNodeId);
            }

            // The wrapped model is initialized before any of the variables below are added.
            _lmIecVarAccess.InitTypesAndNodes(features);

            LmForServerNamespaceDescriptions();
            LmForNodeSetFragments();
            RegisterNodeSetDescription();
            // Runs last so that strings referenced while building the namespace array already have
            // their indices when the table is declared.
            _stringTable.CreateLm();
        }

        internal IBranchTreeNode SetRoot()
        {
            var rootNodeId = ObjectIds.ObjectsFolder.ToString();

            var nodeMetadata = new RootNodeMetadata(rootNodeId)
            {
                BrowseNameFormatted = "Objects",
                DisplayNameFormatted = new LocalizedText(String.Empty, "Objects").ToString(),
                TypeDefinitionId = ObjectTypeIds.BaseObjectType.ToString(),
                NodeClass = NodeClass.Object,
                ReferenceIdToParent = ReferenceTypeIds.Organizes.ToString()
            };
            var rootNode = APEnvironment.IecVarAccessLanguageModelCreationService.CreateBranchTreeNode("Objects", null);
            rootNode.Metadata = nodeMetadata;
            // The entry point array holds only this root node id, so numEntryPoints in the init
            // code works out to 1.
            LmForEntryPoints(rootNodeId);

            _lmIecVarAccess.SetRoot(rootNode);

            return rootNode;
        }

        private void RegisterNodeSetDescription()
        {
            var nameOfInformationModelMetaDataVar = "_informationModelMetaData";

            _lmGvl.AddVariable(nameOfInformationModelMetaDataVar, "IecVarAccessLibrary.IecVarAccessUaInformationModelMetaData");
            
            var nameOfMetdataCollector = $"{_lmGvl.Name}.{_lmGvl.IecVarAccessInstanceName}"; 
            var nameOfInformationModelMetaData = $"{_lmGvl.Name}.{nameOfInformationModelMetaDataVar}";

            // Namespace and entry point counts come from SIZEOF(array) / SIZEOF(element), e.g.
            // three namespace URIs give 3; the fragment count is read from fragmentsNum instead,
            // because that array always has one element while the reported count may be 0.
            AddInitCodeStatement($@"
                    {nameOfInformationModelMetaData}.namespaces := ADR({_lmGvl.Name}.{c_ServerNamespaceTableVarName});
                    {nameOfInformationModelMetaData}.numNamespaces := SIZEOF({_lmGvl.Name}.{c_ServerNamespaceTableVarName}) / SIZEOF(OpcUa_String);
                    {nameOfInformationModelMetaData}.fragments := ADR({_lmGvl.Name}.{c_FragmentsVarName});
                    {nameOfInformationModelMetaData}.numFragments := {_lmGvl.Name}.{c_FragmentsNumVarName};
					{nameOfInformationModelMetaData}.entryPoints := ADR({_lmGvl.Name}.{c_EntryPointsVarName});
					{nameOfInformationModelMetaData}.numEntryPoints := SIZEOF({_lmGvl.Name}.{c_EntryPointsVarName}) / SIZEOF(OpcUa_NodeId);");


            // The length is the C# character count of the URI, written as a constant next to the
            // address of the matching string literal.
            AddInitCodeStatement($@"
                {nameOfInformationModelMetaData}.modelNamespace.strContent := ADR('{_appModelNamespace}');
                {nameOfInformationModelMetaData}.modelNamespace.uLength := {_appModelNamespace.Length};");

            // REF= binds the instance's _OpcUaMetaData reference to the metadata variable filled
            // in above.
            AddInitCodeStatement($"{nameOfMetdataCollector}._OpcUaMetaData REF= {nameOfInformationModelMetaData};");
        }

        private void LmForServerNamespaceDescriptions()
        {
            var expressions = new List<IExpression>();
            // Sorted order makes the array index of each URI independent of how the table was
            // filled.
            foreach (var namespaceUri in _namespaceTable.NamespaceUrisSortedAsc())
            {
                expressions.Add(_uaTypeToIecConv.ForOpcUaString(namespaceUri));
            }
            _lmGvl.AddArrayTypeVariableWithInitialValues(c_ServerNamespaceTableVarName, "OpcUa_String", expressions);
        }

        private void LmForNodeSetFragments()
        {
            var expressions = new List<IExpression>();
            expressions.Add(_lmb.ParseExpression($"ADR({_nodeSetLmInfo.GvlName}.{_nodeSetLmInfo.FragmentDescriptionVarName})"));
            _lmGvl.AddArrayTypeVariableWithInitialValues(c_FragmentsVarName, "POINTER TO IecVarAccessOpcUaMetaData_Interfaces.VarAccUaNamespaceFragment", expressions);
            // Becomes 1 (the single fragment) when at least one enum or struct type description
            // was collected, otherwise 0, so the fragment is not reported when there are none.
            var numTd = _lmIecVarAccess.TypeDescCollector.TypeDescriptions.Any(td => td is ITypeDescEnum || td is ITypeDescStruct) ? expressions.Count : 0;
            _lmGvl.AddVariableWithInitialValue(c_FragmentsNumVarName, "UDINT", _lmb.CreateLiteralExpression(null, (long)numTd));
        }

        private void LmForEntryPoints(string rootNodeId)
        {
            var expressions = new List<IExpression>() { _uaTypeToIecConv.ForNodeId(rootNodeId) };
            _lmGvl.AddArrayTypeVariableWithInitialValues(c_EntryPointsVarName, "OpcUa_NodeId", expressions);
        }

        /// <summary>
        /// Both overloads forward to the wrapped model and satisfy IInitCodeStatementCreator for
        /// the init code provider.
        /// </summary>
        public void AddInitCodeStatement(string stSnippet)
        {
            _lmIecVarAccess.AddInitCodeStatement(stSnippet);
        }

        public void AddInitCodeStatement(IStatement stmt)
        {
            _lmIecVarAccess.AddInitCodeStatement(stmt);
        }
    }
}
