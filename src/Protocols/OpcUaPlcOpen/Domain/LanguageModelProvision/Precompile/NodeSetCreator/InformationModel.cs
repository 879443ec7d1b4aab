/*
 * Holds the OPC UA nodes generated for one symbol set namespace, together with an identification
 * for that namespace and the namespace URIs the nodes use. Nodes are appended through Add and read
 * back through NodeStates. The caller then passes NodeStates, Id and the sorted URIs on to create
 * the node set language model.
 */
using System.Collections.Generic;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.LanguageModel;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.LateLm.CoreOpcUaModel;
using ELREVIA.OpcUaInformationModelRepository;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.Precompile.NodeSetCreator
{
   public class InformationModel
   {
      private readonly ExpandedNodeIdConverter _namespaces;
      private readonly Opc.Ua.NodeStateCollection _nodeStates;

      public InformationModel(string namespaceUri)
      {
         Id = OpcUaInformationModelIdentification.CreateForSymbolSet(namespaceUri);
         _nodeStates = new Opc.Ua.NodeStateCollection();
         // The converter starts from the symbol set's own URI. NamespaceUrisSortedAsc reports
         // whatever URIs the converter holds at the time it is called.
         _namespaces = new ExpandedNodeIdConverter(namespaceUri);
      }
      public IOpcUaInformationModelIdentification Id { get; }
      internal Opc.Ua.NodeStateCollection NodeStates { get { return _nodeStates; } }

      internal void Add(Opc.Ua.NodeState ns)
      {
         _nodeStates.Add(ns);
      }
      public IEnumerable<string> NamespaceUrisSortedAsc()
      {
         return _namespaces.NamespaceUrisSortedAsc();
      }
   }
}
