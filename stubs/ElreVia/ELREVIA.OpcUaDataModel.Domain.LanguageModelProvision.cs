// Stand-in for `ELREVIA.OpcUaDataModel.Domain.LanguageModelProvision`, declared from the plug-in's calls.
using System;
using System.Collections.Generic;
using _3S.ElreVia.Core.LanguageModel;
using ELREVIA.OpcUaDataModel.Domain.InformationModel;
using ELREVIA.OpcUaDataModel.Domain.OpcUaInformationModel;
using ELREVIA.OpcUaInformationModelRepository;
using Opc.Ua;

namespace ELREVIA.OpcUaDataModel.Domain.LanguageModelProvision
{
    public interface INodeSetLanguageModelCreationService2
    {
        void CreateLanguageModelForLocalNodeSet(ILanguageModel lm, bool isPrecompile, Guid objectGuid, IOpcUaInformationModelIdentification modelIdentification, IEnumerable<string> namespaceUris, NodeStateCollection nodeStates);

        IOpcUaTypeToIecLmConverter CreateOpcUaTypeToIecLmConverter(ILanguageModelBuilder3 lmb, IExpandedNodeIdConverter nodeIdConverter, IStringTable stringTable);

        INodeSetLanguageModelInformation GetLanguageModelInformation(IOpcUaInformationModelIdentification modelIdentification);
    }

    // Turns OPC UA values given as text into IEC initial-value expressions.
    public interface IOpcUaTypeToIecLmConverter
    {
        IExpression ForNodeId(string nodeIdFormatted);

        IExpression ForQualifiedName(string qualifiedNameFormatted);

        IExpression ForLocalizedText(string localizedTextFormatted);

        IExpression ForNodeClass(int nodeClass);

        IExpression ForOpcUaString(string value);
    }

    public interface IStringTable
    {
        IExpression ReferenceToString(string value);
    }

    // A GVL that is being generated.
    public interface IVariableDeclarationLm
    {
        string Name { get; }

        void AddArrayTypeVariableWithInitialValues(string name, string elementType, List<IExpression> initialValues);
    }
}
