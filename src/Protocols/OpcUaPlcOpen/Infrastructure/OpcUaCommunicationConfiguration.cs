/*
 * Persisted configuration of the OPC UA communication object holding a reference to the PLCopen
 * symbol set. The reference is stored and returned only while SymbolSetCompatibilityMode is on.
 * Otherwise reads yield NameGuidObject.Empty and writes are dropped.
 */
using ELREVIA.IecSymbolPublishing.Infrastructure;
using GenericObject2 = _3S.ElreVia.Core.Objects.GenericObject2;
using TypeGuidAttribute = _3S.ElreVia.Core.Components.TypeGuidAttribute;
using StorageVersionAttribute = _3S.ElreVia.Core.Objects.StorageVersionAttribute;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Infrastructure
{
    [TypeGuidAttribute(TYPE_GUID)]
    [StorageVersionAttribute("4.1.0.0")]
    public class OpcUaCommunicationConfiguration : GenericObject2
    {
        private const string TYPE_GUID = "{fffffff9-82a0-4545-aae4-53e71acc2d35}";

        /// <summary>
        /// Backing store for PlcOpenSymbolSet. When the constructor runs with the mode off, the
        /// setter ignores the write and this value stays null.
        /// </summary>
        private NameGuidObject _plcOpenSymbolSet { get; set; }

        internal NameGuidObject PlcOpenSymbolSet
        {
            get
            {
                if (SupportedFeatures.Instance.SymbolSetCompatibilityMode)
                {
                    return _plcOpenSymbolSet;
                }

                // With compatibility mode off, callers always see Empty, whatever is stored.
                return NameGuidObject.Empty;
            }
            set
            {
                if (SupportedFeatures.Instance.SymbolSetCompatibilityMode)
                {
                    _plcOpenSymbolSet = value;
                }
            }
        }

        public OpcUaCommunicationConfiguration()
        {
            PlcOpenSymbolSet = NameGuidObject.Empty;
        }
    }
}
