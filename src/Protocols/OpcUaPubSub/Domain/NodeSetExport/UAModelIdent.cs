/*
 * Identifies the OPC UA core information model by its URI and a fixed publication date. The
 * exporter uses it to look that model up in the repository, and its constants name the required
 * model in the export.
 */
using ELREVIA.OpcUaInformationModelRepository;
using System;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Domain.NodeSetExport
{
    internal class UAModelIdent : IOpcUaInformationModelIdentification
    {
        internal static readonly DateTime PUBLICATION_DATE = new DateTime(2018, 11, 15);
        internal const string OPC_UA_URI = "http://opcfoundation.org/UA/";

        public string ModelUri => OPC_UA_URI;

        public string Publisher
        {
            get
            {
                // The publisher is taken as the host part of ModelUri.
                var uri = new UriBuilder(ModelUri);
                return uri.Uri.Host;
            }
        }

        public DateTime PublicationDate => PUBLICATION_DATE;

        public string DisplayName => ModelUri;

        /// <summary>
        /// Alias always reads as an empty string, and any value assigned to it is discarded.
        /// </summary>
        public string Alias { get => string.Empty; set { } }
    }
}
