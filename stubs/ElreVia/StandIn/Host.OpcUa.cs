// Stand-in for the host: registers the other plug-ins' OPC UA services the plug-in uses (variable access language model,
// tag traverser, NodeSet language model, type relation, information model repository).
using ELREVIA.OpcUaDataModel.Domain.IecTypeMapping;
using ELREVIA.OpcUaDataModel.Domain.LanguageModelProvision;
using ELREVIA.OpcUaDataModel.Domain.OpcUaInformationModel;
using ELREVIA.OpcUaInformationModelRepository;
using ELREVIA.OpcUaSymbolPublishing;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess;

namespace _3S.ElreVia.StandIn
{
    public partial class Host
    {
        internal void RegisterOpcUaServices()
        {
            Register<IIecVarAccessLanguageModelCreationService3>(() => new IecVarAccessLanguageModelCreationService());
            Register<IIecVarAccessTagTraverser>(() => new IecVarAccessTagTraverser());
            Register<INodeSetLanguageModelCreationService2>(() => new NodeSetLanguageModelCreationService());
            Register<IOpcUaAndIecTypeRelator>(() => new OpcUaAndIecTypeRelator());
            Register<IMethodImplementationService>(() => new MethodImplementationService());
            Register<IOpcUaInformationModelRepository>(() => new OpcUaInformationModelRepository());
        }
    }
}
