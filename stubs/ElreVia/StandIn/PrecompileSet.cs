// Stand-in for the host: a precompile set (an application's precompile context), its scopes and identifier paths.
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core.LanguageModel;

namespace _3S.ElreVia.StandIn
{
    internal class PrecompileSet : ILMPreCompileSet, _IPreCompileContext
    {
        private readonly List<PrecompileSignature> _signatures = new List<PrecompileSignature>();

        public PrecompileSet(Guid applicationGuid, int pointerSize)
        {
            ApplicationGuid = applicationGuid;
            PointerSize = pointerSize;
        }

        public Guid ApplicationGuid { get; }

        // The project file references no libraries: every set is an application's (or the global one).
        public string LibraryPath => null;

        // Bytes of a pointer on the application's target.
        public int PointerSize { get; }

        public IEnumerable<ISignature> SignatureSet => _signatures;

        public IEnumerable<PrecompileSignature> Signatures => _signatures;

        public void Add(PrecompileSignature signature)
        {
            _signatures.Add(signature);
        }

        // Counts the reloads, so that a view made of the signatures knows when it is out of date.
        public int Generation { get; private set; }

        public void Clear()
        {
            _signatures.Clear();
            Generation++;
        }

        // By name, case-insensitive; a qualified name (Namespace.Name) is also found by its last part.
        public ISignature GetSignature(string stName)
        {
            return FindSignature(stName);
        }

        public PrecompileSignature FindSignature(string stName)
        {
            if (string.IsNullOrEmpty(stName))
            {
                return null;
            }
            PrecompileSignature signature = _signatures.FirstOrDefault(candidate => string.Equals(candidate.OrgName, stName, StringComparison.OrdinalIgnoreCase));
            int dot = stName.LastIndexOf('.');
            return signature ?? (dot >= 0 ? FindSignature(stName.Substring(dot + 1)) : null);
        }

        public ISignature GetSignature(Guid objectGuid)
        {
            return _signatures.FirstOrDefault(signature => signature.ObjectGuid == objectGuid);
        }

        public IPrecompileScope CreatePrecompileScope(Guid objectGuid)
        {
            return new PrecompileScope(this);
        }

        public IEnumerable<IIdentifierInfo> GetIdentifierInfo(Guid applicationGuid, string stExpression)
        {
            IdentifierInfo info = Resolve(stExpression ?? string.Empty);
            return info == null ? Enumerable.Empty<IIdentifierInfo>() : new IIdentifierInfo[] { info };
        }

        public _ILibraryTable _GetLibraryTable(Guid applicationGuid)
        {
            return new LibraryTable();
        }

        // The signature a type names (through its user-defined name), or null; a type that does not know its
        // signature (types the plug-in builds itself) is looked up in the set, if there is one.
        public static PrecompileSignature SignatureOfType(IType type, PrecompileSet set)
        {
            return (type as UserdefType)?.Signature ?? set?.FindSignature((type as IUserdefType2)?.NameExpression?.ToString());
        }

        // The signature and those it EXTENDS (found in this set), the base first; a cycle ends the chain.
        public List<PrecompileSignature> WithBases(PrecompileSignature signature)
        {
            var chain = new List<PrecompileSignature>();
            for (PrecompileSignature current = signature; current != null && !chain.Contains(current); current = FindSignature(current._BaseSignature?.ToString()))
            {
                chain.Insert(0, current);
            }
            return chain;
        }

        // The variable of the signature or of one of its bases (EXTENDS), with the signature declaring it.
        public PrecompileVariable FindVariable(PrecompileSignature signature, string stName, out PrecompileSignature declaring)
        {
            declaring = WithBases(signature).LastOrDefault(candidate => candidate[stName] != null);
            return (PrecompileVariable)declaring?[stName];
        }

        // A path of names separated by dots, each name with optional array indices ("a[1, 2]"): a POU,
        // GVL or DUT name first (or a global variable), then the variables below it.
        private IdentifierInfo Resolve(string stExpression)
        {
            string[] parts = stExpression.Split('.').Select(part => part.Trim()).ToArray();
            PrecompileSignature signature = FindSignature(parts[0]);
            int first = 1;
            if (signature == null)
            {
                signature = _signatures.FirstOrDefault(candidate => candidate.POUType == Operator.GVL && !candidate.GetFlag(SignatureFlag.Enum)
                    && candidate[NameOf(parts[0])] != null);
                first = 0;
            }
            if (signature == null)
            {
                return null;
            }
            if (first == parts.Length)
            {
                return new IdentifierInfo(signature, null, null, new PrecompileScope(this), null);
            }
            PrecompileSignature owner = signature;
            PrecompileSignature declaring = null;
            PrecompileVariable variable = null;
            IType type = null;
            for (int i = first; i < parts.Length; i++)
            {
                if (owner == null)
                {
                    return null;
                }
                variable = FindVariable(owner, NameOf(parts[i]), out declaring);
                if (variable == null)
                {
                    return null;
                }
                type = variable.Type;
                for (int index = 0; index < parts[i].Count(c => c == '['); index++)
                {
                    if (!(type is IArrayType arrayType))
                    {
                        return null;
                    }
                    type = arrayType.Base;
                }
                owner = SignatureOfType(type, this);
            }
            return new IdentifierInfo(declaring, variable, type, new PrecompileScope(this), declaring);
        }

        private static string NameOf(string stPart)
        {
            int bracket = stPart.IndexOf('[');
            return (bracket >= 0 ? stPart.Substring(0, bracket) : stPart).Trim();
        }

        public override string ToString()
        {
            return ApplicationGuid.ToString();
        }
    }

    internal class PrecompileScope : IPrecompileScope2
    {
        public PrecompileScope(PrecompileSet set)
        {
            Set = set;
        }

        public PrecompileSet Set { get; }

        // The stand-in has no local names: a local scope finds what the global scope of the signature's set finds.
        public IPrecompileScope NewLocalScope(ISignature signature)
        {
            return new PrecompileScope((signature as PrecompileSignature)?.Set ?? Set);
        }

        public ISignature FindSignatureGlobal(IExpression name)
        {
            return Set.FindSignature(name?.ToString());
        }
    }

    internal class IdentifierInfo : IIdentifierInfo2
    {
        public IdentifierInfo(ISignature signature, IVariable variable, IType type, IPrecompileScope scope, ISignature containingSignature)
        {
            Signature = signature;
            Variable = variable;
            Type = type;
            Scope = scope;
            ContainingSignature = containingSignature;
        }

        // The signature the path names, or, for a variable, the signature declaring it.
        public ISignature Signature { get; }

        public IVariable Variable { get; }

        public IType Type { get; }

        public IPrecompileScope Scope { get; }

        public ISignature ContainingSignature { get; }
    }

    // The application's table of referenced libraries: the project file has no libraries.
    internal class LibraryTable : _ILibraryTable
    {
        public string GetLocalLibraryNamespaceRecursive(_IPreCompileContext libraryContext, _IPreCompileContext applicationContext, Dictionary<_IPreCompileContext, _IPreCompileContext> visited)
        {
            throw new NotSupportedException();
        }
    }
}
