/*
 * Holds the values for one node set export. These are the namespace index (fixed at 1), a node id
 * counter, the minute-precise publication date, and the data set and namespace names. The network
 * values are read through from PubSubSettings.
 */
using System;
using Opc.Ua;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Domain.NodeSetExport
{
    internal class NodeSetSettings
    {
        private readonly PubSubSettings _pubSubSettings;
        public ushort NamespaceIdx { get; } = 1;
        /// <summary>
        /// Starts at 0 and is pre-incremented, so the first id handed out is 1 in namespace 1.
        /// </summary>
        private uint _nextNodeId;

        internal NodeSetSettings(PubSubSettings pubSettings, DateTime date, string dataSetName,
            string namespaceUri)
        {
            this._pubSubSettings = pubSettings;
            // Seconds and sub-seconds are dropped while Kind is kept. For example, 10:42:37.5
            // becomes 10:42:00.
            this.PublicationDate =
                new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0, date.Kind);
            this.DataSetName = dataSetName;
            this.NamespaceUri = namespaceUri;
        }

        internal NodeId NextNodeId()
        {
            return new NodeId(++this._nextNodeId, this.NamespaceIdx);
        }

        public uint GroupId => this._pubSubSettings.GroupId;
        public uint PublisherId => this._pubSubSettings.PublisherId;

        // ReSharper disable once InconsistentNaming
        public string IPAddressMulticastReceiver => this._pubSubSettings.IPAddressMulticastReceiver;
        public uint Port => this._pubSubSettings.Port;
        public string DataSetName { get; }
        public string NamespaceUri { get; }
        public DateTime PublicationDate { get; }
    }
}
