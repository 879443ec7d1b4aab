/*
 * Resolves OPC UA expanded node id strings against a fixed two-entry namespace table, with the
 * standard OPC UA namespace at index 0 and the model URI at index 1, and builds qualified names in
 * the model's namespace.
 */
using System.Collections.Generic;
using Opc.Ua;

using ELREVIA.OpcUaDataModel.Domain.OpcUaInformationModel;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.LateLm.CoreOpcUaModel
{
	internal class ExpandedNodeIdConverter : IExpandedNodeIdConverter
	{
		internal string ModelUri { get; }
		private readonly NamespaceTable _namespaceTable;

		/// <summary>
		/// Returns the URIs in table index order, so the OPC UA base namespace comes before the
		/// model URI.
		/// </summary>
		internal IEnumerable<string> NamespaceUrisSortedAsc()
		{
			var namespaceUris = new string[_namespaceTable.Count];
			for ( uint i = 0; i < _namespaceTable.Count; i++ )
			{
				namespaceUris[i] = _namespaceTable.GetString( i );
			}
			return namespaceUris;
		}

		internal ExpandedNodeIdConverter( string modelUri )
		{
			ModelUri = modelUri;
			_namespaceTable = new NamespaceTable( new List<string> { Namespaces.OpcUa, modelUri } );
		}

		public string ToNodeIdFormatted( string expandedNodeIdFormatted )
		{
			// Parse reads the namespace URI or index from the string, and ToNodeId maps it onto
			// this table; a null result becomes an empty string.
			var optNodeId = ExpandedNodeId.ToNodeId( ExpandedNodeId.Parse( expandedNodeIdFormatted ), _namespaceTable );
			return optNodeId?.ToString() ?? string.Empty;
		}

		public static QualifiedName GetAppQualifiedName( string name )
		{
			// Index 1 is the model URI that the constructor registers.
			return new QualifiedName( name, 1 );
		}

	}
}
