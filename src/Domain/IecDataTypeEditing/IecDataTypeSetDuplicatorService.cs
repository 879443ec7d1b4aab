/*
 * Makes a deep copy of an IecDataTypeSet by round-tripping it through the framework's binary
 * archive. DuplicateIecDataTypeSet wraps a duplicate of the set in a holder object and writes the
 * holder into a memory stream. It then rewinds the stream, loads a new holder from it and returns
 * the set held by that reloaded holder.
 */
using System.IO;
using System.Text;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Objects;

namespace ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing
{
    /// <summary>
    /// Service for deep cloning the IecDataTypeSet.
    /// </summary>
    [TypeGuid("{8811B204-62F0-4764-96FB-CDE41D819DD4}")]
    [StorageVersion("4.1.0.0")]
    internal class IecDataTypeSetDuplicatorService : GenericObject2
    {
        /// <summary>
        /// This field is the only state the holder carries. Its serialization attributes are what
        /// make the archive writer store the set and the reader restore it.
        /// </summary>
        [DefaultSerialization("IecDataTypeSet")]
        [StorageVersion("4.1.0.0")]
        [DefaultDuplication(DuplicationMethod.Clone)]
        private IecDataTypeSet _iecDataTypeSet;

        public IecDataTypeSetDuplicatorService() { }

        private IecDataTypeSetDuplicatorService(IecDataTypeSet iecDataTypeSet)
        {
            _iecDataTypeSet = iecDataTypeSet;
        }

        internal static IecDataTypeSet DuplicateIecDataTypeSet(IecDataTypeSet iecDataTypeSet)
        {
            var memoryStream = new MemoryStream();
            var writer = APEnvironment.CreateBinaryArchiveWriter();
            writer.Initialize(memoryStream, Encoding.Unicode);
            var catalogDuplicator = new IecDataTypeSetDuplicatorService(iecDataTypeSet.Duplicate());
            writer.Save(catalogDuplicator);
            // The writer leaves the stream positioned at its end. Without rewinding, the reader
            // would start reading after the saved data.
            memoryStream.Seek(0, SeekOrigin.Begin);
            var reader = APEnvironment.CreateBinaryArchiveReader();
            reader.Initialize(memoryStream);
            // The loaded holder is a new object built from the archive bytes, so the returned set
            // is not the instance passed to the writer.
            catalogDuplicator = (IecDataTypeSetDuplicatorService)reader.Load();
            return catalogDuplicator._iecDataTypeSet;
        }
    }
}
