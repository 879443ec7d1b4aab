using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.Nodes;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.LateLm
{
    /// <summary>
    /// IEC 61131-3 language model provider for PLCopen module with OPC UA susignal exchange.
    /// This part is responsible for parts of the <see cref="IecVarAccessLib"/> that are specific for this protocol implementation
    /// </summary>
    internal class LmIecVarAccessPLCopenModelDecorator : AbstractLmIecVarAccessDecorator
    {
        /// <summary>
        /// Decorator for the PLCopen variant, which uses the application name as root and only the
        /// simple metadata feature.
        /// </summary>
        internal LmIecVarAccessPLCopenModelDecorator(ILmIecVarAccess lmIecVarAccess) : base(lmIecVarAccess)
        {
        }

        /// <summary>
        /// The root is a plain branch node named after the application, with no OPC UA metadata
        /// attached, unlike the information model variant.
        /// </summary>
        internal IBranchTreeNode SetRoot(ILmIecVarAccess lmIecVarAccess, string applicationName)
        {
            var rootNode = APEnvironment.IecVarAccessLanguageModelCreationService.CreateBranchTreeNode(applicationName, null);
            lmIecVarAccess.SetRoot(rootNode);
            return rootNode;
        }

        public void AddInitCodeStatement(string stSnippet)
        {
            _lmIecVarAccess.AddInitCodeStatement(stSnippet);
        }

        internal override void InitTypesAndNodes()
        {
            _lmIecVarAccess.InitTypesAndNodes(new[] { IecVarAccessFeatureFlag.SimpleOpcUaMetaData });
        }
    }
}
