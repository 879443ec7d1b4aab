/*
 * Identifies the information model generated for a symbol set. CreateForSymbolSet fixes the
 * publisher and the publication date, so only the model URI differs between instances. The display
 * name repeats that URI.
 */
using                                                                                       System;
using                                                                                       ELREVIA.OpcUaInformationModelRepository;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.Precompile.NodeSetCreator;

internal class OpcUaInformationModelIdentification : IOpcUaInformationModelIdentification
    {
        internal const string OPC_UA_URI = "http://opcfoundation.org/UA/";

        internal static IOpcUaInformationModelIdentification CreateForSymbolSet(string modelUri) =>
            new OpcUaInformationModelIdentification(modelUri, "ELREVIA", new DateTime(2021,10,1));

        private OpcUaInformationModelIdentification(string modelUri, string publisher, DateTime publicationDt)
        {
            ModelUri = modelUri;
            Publisher = publisher;
            PublicationDate = publicationDt;
        }

        public string ModelUri { get; }

        public string Publisher { get; }

        public DateTime PublicationDate { get; }

        public string DisplayName => ModelUri;

        /// <summary>
        /// Alias always reads as an empty string, and any assigned value is discarded.
        /// </summary>
        public string Alias
        {
            get => string.Empty;
            set { }
        }
    }
