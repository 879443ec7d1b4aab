/*
 * Persisted settings object for pub/sub. The communication task name, multicast receiver address,
 * port and publisher id are each serialized under their own name and copied shallowly on
 * duplication. New instances start with the initializer defaults.
 */
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Components;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Domain
{
    [TypeGuid("{C6B38411-71B2-4D90-9DD9-713AB2DB4D08}")]
    [StorageVersion("4.1.0.0")]
    public class PubSubSettings : GenericObject2
    {
        [DefaultDuplication(DuplicationMethod.Shallow)]
        [DefaultSerialization(nameof(CommunicationTaskName)), StorageVersion("4.1.0.0"), StorageDefaultValue(null)]
        internal string CommunicationTaskName { get; set; } = string.Empty;

        // ReSharper disable once InconsistentNaming
        [DefaultDuplication(DuplicationMethod.Shallow)]
        [DefaultSerialization(nameof(IPAddressMulticastReceiver)), StorageVersion("4.1.0.0"), StorageDefaultValue(null)]
        internal string IPAddressMulticastReceiver { get; set; } = "127.0.0.1";

        /// <summary>
        /// A new object starts at port 5000.
        /// </summary>
        [DefaultDuplication(DuplicationMethod.Shallow)]
        [DefaultSerialization(nameof(Port)), StorageVersion("4.1.0.0"), StorageDefaultValue(null)]
        internal uint Port { get; set; } = 5000;

        [DefaultDuplication(DuplicationMethod.Shallow)]
        [DefaultSerialization(nameof(PublisherId)), StorageVersion("4.1.0.0"), StorageDefaultValue(null)]
        internal uint PublisherId { get; set; } = 1;

        // ReSharper disable once InconsistentNaming
        internal string IPAddressPublisher => "127.0.0.1";

        /// <summary>
        /// This property has no serialization attributes and no setter, so it is always 1, as is
        /// the fixed publisher address above.
        /// </summary>
        internal uint GroupId { get; } = 1;
    }
}
