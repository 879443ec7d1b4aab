// Stand-in for the host API namespace `_3S.ElreVia.Utilities`, declared from the plug-in's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace _3S.ElreVia.Utilities
{
    // File access for exports; the stand-in performs no authorisation check.
    public static class AuthFile
    {
        public static AuthFileStream Create(string path)
        {
            return new AuthFileStream(path, FileMode.Create, FileAccess.ReadWrite);
        }

        // Unlike File.OpenWrite, an existing file is truncated, so shorter content leaves no tail.
        public static AuthFileStream OpenWrite(string path)
        {
            return new AuthFileStream(path, FileMode.Create, FileAccess.Write);
        }
    }

    public class AuthFileStream : FileStream
    {
        public AuthFileStream(string path, FileMode mode, FileAccess access)
            : base(path, mode, access, FileShare.None)
        {
        }
    }

    // The host's stream stores its data in chunks; a plain memory stream behaves the same for callers.
    public class ChunkedMemoryStream : MemoryStream
    {
    }

    public static class GuidHelper
    {
        public enum UUIDVersion
        {
            V5 = 5,
            VERSION_NAME_SHA1 = 5,
        }

        public static Guid CreateNameBasedGuid(Guid namespaceGuid, Guid objectGuid, string stName)
        {
            return CreateNameBasedGuid(namespaceGuid, objectGuid, stName, UUIDVersion.V5);
        }

        // Name-based UUID (RFC 4122) in the namespace, over the object guid and the name.
        public static Guid CreateNameBasedGuid(Guid namespaceGuid, Guid objectGuid, string stName, UUIDVersion version)
        {
            var input = new List<byte>();
            input.AddRange(ToNetworkOrder(namespaceGuid.ToByteArray()));
            input.AddRange(ToNetworkOrder(objectGuid.ToByteArray()));
            input.AddRange(Encoding.UTF8.GetBytes(stName ?? string.Empty));
            byte[] hash;
            using (SHA1 sha1 = SHA1.Create())
            {
                hash = sha1.ComputeHash(input.ToArray());
            }
            var bytes = new byte[16];
            Array.Copy(hash, bytes, 16);
            bytes[6] = (byte)((bytes[6] & 0x0F) | ((int)version << 4));
            bytes[8] = (byte)((bytes[8] & 0x3F) | 0x80);
            return new Guid(ToNetworkOrder(bytes));
        }

        // Swaps between Guid.ToByteArray's little-endian fields and RFC 4122 byte order (the swap is its own inverse).
        private static byte[] ToNetworkOrder(byte[] bytes)
        {
            var result = (byte[])bytes.Clone();
            Array.Reverse(result, 0, 4);
            Array.Reverse(result, 4, 2);
            Array.Reverse(result, 6, 2);
            return result;
        }
    }

    // The host's list type; List<T> gives the same behaviour.
    public class LList<T> : List<T>
    {
    }
}
