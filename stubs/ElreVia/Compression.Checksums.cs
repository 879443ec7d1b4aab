// Stand-in for the host API namespace `_3S.ElreVia.Compression.Checksums`, declared from the plug-in's calls.
namespace _3S.ElreVia.Compression.Checksums
{
    // CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320); Update(int) adds one byte, the low
    // 8 bits of its argument, like the zip libraries' Crc32.
    public class Crc32
    {
        private static readonly uint[] Table = CreateTable();

        private uint _crc;

        public long Value
        {
            get { return _crc; }
        }

        public void Update(int value)
        {
            uint c = ~_crc;
            c = Table[(c ^ (uint)value) & 0xFF] ^ (c >> 8);
            _crc = ~c;
        }

        private static uint[] CreateTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }
    }
}
