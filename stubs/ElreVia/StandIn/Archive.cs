// Stand-in for the host: the binary archive writer and reader of GenericObject2 objects ([DefaultSerialization] members), and deep copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Objects;

namespace _3S.ElreVia.StandIn
{
    internal static class Archive
    {
        // What follows in the archive for a value.
        internal enum Tag : byte
        {
            Null,
            Reference,
            Primitive,
            String,
            Guid,
            Enum,
            List,
            Dictionary,
            Object,
            Archivable,
        }

        private const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // A copy that shares nothing with the original; objects that are not GenericObject2 (the host's own
        // objects) are returned as they are.
        internal static object DeepCopy(object obj)
        {
            if (!(obj is GenericObject2 genericObject))
            {
                return obj;
            }
            using (var stream = new MemoryStream())
            {
                var writer = new ArchiveWriter();
                writer.Initialize(stream, Encoding.UTF8);
                writer.Save(genericObject);
                stream.Seek(0, SeekOrigin.Begin);
                var reader = new ArchiveReader();
                reader.Initialize(stream);
                return reader.Load();
            }
        }

        // The [DefaultSerialization] fields and properties of the type and its base types, by their archive names.
        internal static IEnumerable<KeyValuePair<string, MemberInfo>> SerializedMembers(Type type)
        {
            for (Type current = type; current != null && current != typeof(object); current = current.BaseType)
            {
                foreach (MemberInfo member in current.GetFields(MemberFlags).Cast<MemberInfo>().Concat(current.GetProperties(MemberFlags)))
                {
                    var attribute = member.GetCustomAttribute<DefaultSerializationAttribute>();
                    if (attribute != null)
                    {
                        yield return new KeyValuePair<string, MemberInfo>(attribute.Name, member);
                    }
                }
            }
        }

        internal static object GetValue(MemberInfo member, object target)
        {
            return member is FieldInfo field ? field.GetValue(target) : ((PropertyInfo)member).GetValue(target);
        }

        internal static void SetValue(MemberInfo member, object target, object value)
        {
            if (member is FieldInfo field)
            {
                field.SetValue(target, value);
                return;
            }
            ((PropertyInfo)member).SetValue(target, value);
        }

        internal static void WriteType(BinaryWriter writer, Type type)
        {
            if (type.IsGenericType)
            {
                writer.Write((byte)2);
                WriteTypeName(writer, type.GetGenericTypeDefinition());
                Type[] arguments = type.GetGenericArguments();
                writer.Write(arguments.Length);
                foreach (Type argument in arguments)
                {
                    WriteType(writer, argument);
                }
            }
            else
            {
                writer.Write((byte)0);
                WriteTypeName(writer, type);
            }
        }

        internal static Type ReadType(BinaryReader reader)
        {
            switch (reader.ReadByte())
            {
                case 2:
                    Type definition = ReadTypeName(reader);
                    var arguments = new Type[reader.ReadInt32()];
                    for (int nIndex = 0; nIndex < arguments.Length; nIndex++)
                    {
                        arguments[nIndex] = ReadType(reader);
                    }
                    return definition.MakeGenericType(arguments);
                default:
                    return ReadTypeName(reader);
            }
        }

        private static void WriteTypeName(BinaryWriter writer, Type type)
        {
            writer.Write(type.Assembly.GetName().Name);
            writer.Write(type.FullName);
        }

        // Looks in the loaded assemblies: the plug-in is loaded from its file, where Type.GetType does not look.
        private static Type ReadTypeName(BinaryReader reader)
        {
            string stAssembly = reader.ReadString();
            string stType = reader.ReadString();
            Type type = AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => assembly.GetName().Name == stAssembly)
                .Select(assembly => assembly.GetType(stType))
                .FirstOrDefault(found => found != null);
            return type ?? throw new InvalidDataException("The archive names the unknown type " + stType + " of " + stAssembly + ".");
        }
    }

    internal class ArchiveWriter : IArchiveWriter
    {
        private BinaryWriter _writer;
        private Dictionary<object, int> _written;

        public void Initialize(Stream stream, Encoding encoding)
        {
            stream.Write(BitConverter.GetBytes(encoding.CodePage), 0, 4);
            _writer = new BinaryWriter(stream, encoding, true);
        }

        public void Save(GenericObject2 obj)
        {
            _written = new Dictionary<object, int>(ReferenceComparer.Instance);
            WriteValue(obj);
            _writer.Flush();
        }

        private void WriteValue(object value)
        {
            if (value == null)
            {
                WriteTag(Archive.Tag.Null);
                return;
            }
            Type type = value.GetType();
            if (!type.IsValueType && !(value is string))
            {
                // Each object once; later uses refer to it (shared objects stay shared, cycles end).
                if (_written.TryGetValue(value, out int nId))
                {
                    WriteTag(Archive.Tag.Reference);
                    _writer.Write(nId);
                    return;
                }
                _written.Add(value, _written.Count);
            }
            if (type.IsEnum)
            {
                WriteTag(Archive.Tag.Enum);
                Archive.WriteType(_writer, type);
                _writer.Write(Convert.ToInt64(value));
            }
            else if (type.IsPrimitive)
            {
                WriteTag(Archive.Tag.Primitive);
                Archive.WriteType(_writer, type);
                WritePrimitive(value);
            }
            else if (value is string text)
            {
                WriteTag(Archive.Tag.String);
                _writer.Write(text);
            }
            else if (value is Guid guid)
            {
                WriteTag(Archive.Tag.Guid);
                _writer.Write(guid.ToByteArray());
            }
            else if (value is GenericObject2)
            {
                WriteTag(Archive.Tag.Object);
                Archive.WriteType(_writer, type);
                var members = Archive.SerializedMembers(type).ToList();
                _writer.Write(members.Count);
                foreach (KeyValuePair<string, MemberInfo> member in members)
                {
                    _writer.Write(member.Key);
                    WriteValue(Archive.GetValue(member.Value, value));
                }
            }
            else if (value is IArchivable3 archivable)
            {
                WriteTag(Archive.Tag.Archivable);
                Archive.WriteType(_writer, type);
                archivable.BeforeSerialize();
                string[] names = archivable.SerializableValueNames;
                _writer.Write(names.Length);
                foreach (string stName in names)
                {
                    _writer.Write(stName);
                    WriteValue(archivable.GetSerializableValue(stName));
                }
            }
            else if (value is IDictionary dictionary)
            {
                WriteTag(Archive.Tag.Dictionary);
                Archive.WriteType(_writer, type);
                _writer.Write(dictionary.Count);
                foreach (DictionaryEntry entry in dictionary)
                {
                    WriteValue(entry.Key);
                    WriteValue(entry.Value);
                }
            }
            else if (value is IList list)
            {
                WriteTag(Archive.Tag.List);
                Archive.WriteType(_writer, type);
                _writer.Write(list.Count);
                foreach (object element in list)
                {
                    WriteValue(element);
                }
            }
            else
            {
                throw new NotSupportedException("The archive cannot store a " + type.FullName + ".");
            }
        }

        private void WriteTag(Archive.Tag tag)
        {
            _writer.Write((byte)tag);
        }

        private void WritePrimitive(object value)
        {
            switch (value)
            {
                case bool b: _writer.Write(b); break;
                case byte b: _writer.Write(b); break;
                case sbyte b: _writer.Write(b); break;
                case short n: _writer.Write(n); break;
                case ushort n: _writer.Write(n); break;
                case int n: _writer.Write(n); break;
                case uint n: _writer.Write(n); break;
                case long n: _writer.Write(n); break;
                case ulong n: _writer.Write(n); break;
                case float f: _writer.Write(f); break;
                case double f: _writer.Write(f); break;
                default: throw new NotSupportedException("The archive cannot store a " + value.GetType().FullName + ".");
            }
        }
    }

    internal class ArchiveReader : IArchiveReader
    {
        private BinaryReader _reader;
        private List<object> _read;

        public void Initialize(Stream stream)
        {
            var codePage = new byte[4];
            if (stream.Read(codePage, 0, 4) != 4)
            {
                throw new InvalidDataException("The stream holds no archive.");
            }
            _reader = new BinaryReader(stream, Encoding.GetEncoding(BitConverter.ToInt32(codePage, 0)), true);
        }

        public GenericObject2 Load()
        {
            _read = new List<object>();
            return (GenericObject2)ReadValue();
        }

        private object ReadValue()
        {
            var tag = (Archive.Tag)_reader.ReadByte();
            switch (tag)
            {
                case Archive.Tag.Null:
                    return null;
                case Archive.Tag.Reference:
                    return _read[_reader.ReadInt32()];
                case Archive.Tag.Primitive:
                    return ReadPrimitive(Archive.ReadType(_reader));
                case Archive.Tag.String:
                    return _reader.ReadString();
                case Archive.Tag.Guid:
                    return new Guid(_reader.ReadBytes(16));
                case Archive.Tag.Enum:
                    return Enum.ToObject(Archive.ReadType(_reader), _reader.ReadInt64());
                case Archive.Tag.List:
                    return ReadList(Archive.ReadType(_reader));
                case Archive.Tag.Dictionary:
                    return ReadDictionary(Archive.ReadType(_reader));
                case Archive.Tag.Object:
                    return ReadObject(Archive.ReadType(_reader));
                case Archive.Tag.Archivable:
                    return ReadArchivable(Archive.ReadType(_reader));
                default:
                    throw new InvalidDataException("Unknown value in the archive: " + tag + ".");
            }
        }

        private object ReadPrimitive(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return _reader.ReadBoolean();
                case TypeCode.Byte: return _reader.ReadByte();
                case TypeCode.SByte: return _reader.ReadSByte();
                case TypeCode.Int16: return _reader.ReadInt16();
                case TypeCode.UInt16: return _reader.ReadUInt16();
                case TypeCode.Int32: return _reader.ReadInt32();
                case TypeCode.UInt32: return _reader.ReadUInt32();
                case TypeCode.Int64: return _reader.ReadInt64();
                case TypeCode.UInt64: return _reader.ReadUInt64();
                case TypeCode.Single: return _reader.ReadSingle();
                case TypeCode.Double: return _reader.ReadDouble();
                default: throw new InvalidDataException("The archive holds the unknown primitive " + type.FullName + ".");
            }
        }

        private object ReadList(Type type)
        {
            var list = (IList)Activator.CreateInstance(type, true);
            _read.Add(list);
            int nCount = _reader.ReadInt32();
            for (int nIndex = 0; nIndex < nCount; nIndex++)
            {
                list.Add(ReadValue());
            }
            return list;
        }

        private object ReadDictionary(Type type)
        {
            var dictionary = (IDictionary)Activator.CreateInstance(type, true);
            _read.Add(dictionary);
            int nCount = _reader.ReadInt32();
            for (int nIndex = 0; nIndex < nCount; nIndex++)
            {
                object key = ReadValue();
                dictionary.Add(key, ReadValue());
            }
            return dictionary;
        }

        private object ReadObject(Type type)
        {
            var obj = (GenericObject2)Activator.CreateInstance(type, true);
            _read.Add(obj);
            var members = Archive.SerializedMembers(type).ToDictionary(member => member.Key, member => member.Value);
            int nCount = _reader.ReadInt32();
            for (int nIndex = 0; nIndex < nCount; nIndex++)
            {
                string stName = _reader.ReadString();
                object value = ReadValue();
                if (members.TryGetValue(stName, out MemberInfo member))
                {
                    Archive.SetValue(member, obj, value);
                }
            }
            obj.AfterDeserialize();
            return obj;
        }

        private object ReadArchivable(Type type)
        {
            // Boxed, so that a struct keeps the values set on it.
            var archivable = (IArchivable3)Activator.CreateInstance(type, true);
            if (!type.IsValueType)
            {
                _read.Add(archivable);
            }
            int nCount = _reader.ReadInt32();
            for (int nIndex = 0; nIndex < nCount; nIndex++)
            {
                string stName = _reader.ReadString();
                archivable.SetSerializableValue(stName, ReadValue());
            }
            archivable.AfterDeserialize();
            return archivable;
        }
    }
}
