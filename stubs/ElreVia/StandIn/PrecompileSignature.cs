// Stand-in for the host: the signatures (POUs, GVLs, DUTs) and variables of the precompile model.
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Compression.Checksums;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.LanguageModelManager.InternalInterfaces;

namespace _3S.ElreVia.StandIn
{
    internal class PrecompileSignature : _ISignature
    {
        private readonly List<_IVariable> _variables = new List<_IVariable>();

        public PrecompileSignature(PrecompileSet set, int id, string stName, Guid objectGuid, Operator pouType, SignatureFlag flags)
        {
            Set = set;
            Id = id;
            OrgName = stName;
            ObjectGuid = objectGuid;
            POUType = pouType;
            Flags = flags;
            NameExpression = new IdentifierExpression(stName);
        }

        public PrecompileSet Set { get; }

        public int Id { get; }

        // IEC names are case-insensitive: Name is the upper-case form, OrgName the declared one.
        public string Name => OrgName.ToUpperInvariant();

        public string OrgName { get; }

        public Guid ObjectGuid { get; }

        public Guid MessageGuid => ObjectGuid;

        public string LibraryPath => Set.LibraryPath;

        public Operator POUType { get; }

        public SignatureFlag Flags { get; }

        // FUNCTION: the return type.
        public ICompiledType ReturnType { get; set; }

        public IDictionary<string, string> Attributes { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public int Size => StorageSize.OfSignature(this);

        public IVariable[] All => _variables.ToArray<IVariable>();

        public IList<_IVariable> AllVariables => _variables;

        public IVariable this[string stName] => _variables.FirstOrDefault(variable => string.Equals(variable.OrgName, stName, StringComparison.OrdinalIgnoreCase));

        public IExpression NameExpression { get; }

        // EXTENDS.
        public _IExpression _BaseSignature { get; set; }

        public IExpression BaseExpression => _BaseSignature;

        public string Comment { get; set; }

        // A CRC over the declaration without initial values: name, kind, base, and each variable's name,
        // scope and type.
        public uint ChecksumNoInit
        {
            get
            {
                var text = new List<string> { OrgName, ((int)POUType).ToString(), ((int)Flags).ToString(), _BaseSignature?.ToString(), ReturnType?.ToString() };
                text.AddRange(_variables.Cast<PrecompileVariable>().Select(variable => variable.OrgName + ":" + (long)variable.Flags + ":" + variable.Type));
                var crc = new Crc32();
                foreach (char c in string.Join("\n", text))
                {
                    crc.Update(c);
                    crc.Update(c >> 8);
                }
                return (uint)crc.Value;
            }
        }

        public void Add(PrecompileVariable variable)
        {
            _variables.Add(variable);
        }

        public bool GetFlag(SignatureFlag flag)
        {
            return (Flags & flag) != 0;
        }

        public bool HasFlag(SignatureFlag flag)
        {
            return GetFlag(flag);
        }

        public string GetSearchName(_ICompileContext context)
        {
            return OrgName;
        }

        public override string ToString()
        {
            return OrgName;
        }
    }

    internal class PrecompileVariable : _IVariable
    {
        public PrecompileVariable(string stName, LanguageModelType type, VarFlag flags)
        {
            OrgName = stName;
            CompiledType = type;
            Flags = flags;
        }

        public string Name => OrgName.ToUpperInvariant();

        public string OrgName { get; }

        public VarFlag Flags { get; }

        public IType Type => CompiledType;

        public ICompiledType CompiledType { get; }

        public IExpression2 Initial { get; set; }

        public string Comment { get; set; }

        public IDictionary<string, string> Attributes { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        // The project file has no direct addresses (AT %I...).
        public IDirectAddress Address => null;

        // Data locations come with compiling; the precompile model has none.
        public IDataLocation DataLocation => null;

        public ISourcePosition SourcePosition => null;

        public bool HasFlag(VarFlag flag)
        {
            return (Flags & flag) != 0;
        }

        // ATTRIBUTE_LINK_ALWAYS matches the attribute 'link_always' or 'linkalways'.
        public bool HasAttribute(CompileAttributes attribute)
        {
            return HasAttribute(Attributes, attribute.ToString().Substring("ATTRIBUTE_".Length));
        }

        public static bool HasAttribute(IDictionary<string, string> attributes, string stName)
        {
            string stKey = stName.Replace("_", string.Empty);
            return attributes.Keys.Any(key => string.Equals(key.Replace("_", string.Empty), stKey, StringComparison.OrdinalIgnoreCase));
        }

        public override string ToString()
        {
            return OrgName + " : " + Type;
        }
    }
}
