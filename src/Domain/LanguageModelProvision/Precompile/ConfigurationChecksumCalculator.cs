/*
 * Computes a SHA-256 fingerprint of the publishing configuration, so that a relevant change yields
 * a different string. Checksum writes the symbols, the data types with their members, and two
 * flags through a BinaryWriter into an in-memory stream. HashAsHexString then hashes that stream
 * from its start into lowercase hex.
 */
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using _3S.ElreVia.Utilities;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ELREVIA.IecSymbolPublishing.Domain.LanguageModelProvision.Precompile
{
   static class ConfigurationChecksumCalculator
   {
      internal static string Checksum(PrecompileLmContext lmContext)
      {
         var symRepo = lmContext.IecSymbolSet;
         var dataTypeRep = lmContext.IecDataTypeSet;

         ChunkedMemoryStream chunkedMemoryStream = new();
         var bw = new BinaryWriter(chunkedMemoryStream);

         // Sorting by name without regard to case makes the bytes independent of the order the set
         // returns items in; the sort is stable for names equal except for case.
         foreach(var sym in symRepo.All().OrderBy(sym => sym.Name, StringComparer.OrdinalIgnoreCase))
         {
            bw.Write(sym.Name);
            bw.Write(sym.SymbolType);
            bw.Write((ulong)sym.AccessRights);
         }

         foreach(var dataType in dataTypeRep.AllDataTypes().OrderBy(dt => dt.SymbolType, StringComparer.OrdinalIgnoreCase))
         {
            bw.Write(dataType.SymbolType);
            foreach(var el in dataTypeRep.GetMemberEntriesFor(dataType).OrderBy(m => m.Name, StringComparer.OrdinalIgnoreCase))
            {
               bw.Write(el.Checked);
               bw.Write(el.NameExported);
               bw.Write(el.SymbolType);
               bw.Write((ulong)el.AccessRights);
            }
         }

         bw.Write(lmContext.UseUsermanagmentForAccessRights);
         bw.Write(lmContext.NodeIdAsString);

         bw.Flush();
         // ComputeHash reads from the current position, so without rewinding it would hash only
         // the empty remainder after the written data.
         chunkedMemoryStream.Seek(0, SeekOrigin.Begin);

         return HashAsHexString(chunkedMemoryStream);
      }

      private static string HashAsHexString(ChunkedMemoryStream stream)
      {
         using var mySHA256 = SHA256.Create();
         var hash = mySHA256.ComputeHash(stream);
         var sb = new StringBuilder();
         for(var i = 0; i < hash.Length; i++)
         {
            // Each byte becomes two lowercase hex digits, so 0x0A gives "0a" and the 32-byte hash
            // gives a 64-character string.
            sb.Append(hash[i].ToString("x2"));
         }
         return sb.ToString();
      }
   }
}
