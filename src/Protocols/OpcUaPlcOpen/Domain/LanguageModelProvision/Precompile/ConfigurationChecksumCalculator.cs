/*
 * Computes a SHA-256 checksum of an OPC UA server configuration from its PLCopen symbol set guid
 * and returns it as a lowercase hex string, so any change of that guid gives a different value.
 */
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Infrastructure;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using _3S.ElreVia.Utilities;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.Precompile
{
   internal static class ConfigurationChecksumCalculator
   {
      /// <summary>
      /// BinaryWriter writes the guid string with a length prefix before its text. The stream is
      /// rewound to the start so the hash covers everything that was written.
      /// </summary>
      internal static string Checksum(OpcUaCommunicationObject config)
      {
         var stream = new ChunkedMemoryStream();
         var writer = new BinaryWriter(stream);
         writer.Write((config.Configuration.PlcOpenSymbolSet.Guid.ToString()));
         writer.Flush();
         stream.Seek(0, SeekOrigin.Begin);
         return HashAsHexString(stream);
      }
      private static string HashAsHexString(ChunkedMemoryStream stream)
      {
         using (var hash = SHA256.Create())
         {
            var bits = hash.ComputeHash(stream);

            var b = new StringBuilder();
            for (var i = 0; i < bits.Length; i++)
            {
               // Each byte becomes two lowercase hex digits, so the 32-byte SHA-256 result gives a
               // 64-character string.
               b.Append(bits[i].ToString("x2"));
            }
            return b.ToString();
         }
      }
   }
}
