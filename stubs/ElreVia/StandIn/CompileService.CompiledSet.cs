// Stand-in for the host: the compiled view of an application: its precompile signatures and the structures of its
// language models, with the data locations of structure and function block members.
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.LanguageModelManager.InternalInterfaces;

namespace _3S.ElreVia.StandIn
{
    /// <summary>
    /// Builds a compiled view over a copy of a precompile set. The constructor copies the given
    /// signatures and adds one STRUCT signature for each structure declared in the interface of a
    /// language model data type. The new signatures are numbered on from the highest existing id
    /// and have their user-defined types resolved. Each lookup wraps the found signature once in a
    /// cached CompiledSignature, where struct and function block members carry their offsets as
    /// data locations.
    /// </summary>
    internal class CompiledApplicationSet : ILMCompiledApplicationSet, ILMCompiledApplicationTypification, _ICompileContext
    {
        private readonly PrecompileSet _set;
        private readonly Dictionary<PrecompileSignature, CompiledSignature> _compiled = new Dictionary<PrecompileSignature, CompiledSignature>();

        public CompiledApplicationSet(PrecompileSet precompileSet, IEnumerable<LanguageModel> languageModels)
        {
            Generation = precompileSet.Generation;
            _set = new PrecompileSet(precompileSet.ApplicationGuid, precompileSet.PointerSize);
            foreach (PrecompileSignature signature in precompileSet.Signatures)
            {
                _set.Add(signature);
            }
            int nId = precompileSet.Signatures.Select(signature => signature.Id).DefaultIfEmpty(0).Max();
            var added = new List<PrecompileSignature>();
            foreach (LanguageModelDataType dataType in languageModels.SelectMany(languageModel => languageModel.DataTypes))
            {
                foreach (StructDeclarationStatement structure in ((dataType.Interface as SequenceStatement)?.Statements ?? Enumerable.Empty<IStatement>()).OfType<StructDeclarationStatement>())
                {
                    var signature = new PrecompileSignature(_set, ++nId, structure.Name, dataType.DataTypeGuid, Operator.STRUCT, SignatureFlag.EXCEPTION);
                    foreach (VariableDeclarationStatement member in structure.Members.Where(member => member.Type != null))
                    {
                        signature.Add(new PrecompileVariable(member.Name, member.Type as LanguageModelType ?? TypeParser.Parse(member.Type.ToString()), VarFlag.VAR));
                    }
                    _set.Add(signature);
                    added.Add(signature);
                }
            }
            // The user-defined types the language models name (implicit structures, the project's DUTs).
            PrecompileModel.ResolveUserdefTypes(added, _set);
        }

        // The precompile set's generation this view was made of.
        public int Generation { get; }

        // The application's compiler defines (its "defines" in the project file).
        public bool IsDefined(string stDefine)
        {
            return (Host.Current.Objects.GetObjectToRead(Host.ProjectHandle, _set.ApplicationGuid)?.Object as ApplicationObject)?.Data.Defines.Contains(stDefine) == true;
        }

        public ISignature GetSignature(string stName)
        {
            return Compile(_set.FindSignature(stName));
        }

        public ISignature GetSignature(Guid objectGuid)
        {
            return Compile(_set.GetSignature(objectGuid) as PrecompileSignature);
        }

        public ISignature GetSignatureById(int nSignatureId)
        {
            return Compile(_set.Signatures.FirstOrDefault(signature => signature.Id == nSignatureId));
        }

        public IScope CreateGlobalScope()
        {
            return new CompiledScope(this);
        }

        private CompiledSignature Compile(PrecompileSignature signature)
        {
            if (signature == null)
            {
                return null;
            }
            if (!_compiled.TryGetValue(signature, out CompiledSignature compiled))
            {
                compiled = new CompiledSignature(signature);
                _compiled[signature] = compiled;
            }
            return compiled;
        }
    }

    internal class CompiledScope : IScope5
    {
        public CompiledScope(ILMCompiledApplicationSet applicationContext)
        {
            ApplicationContext = applicationContext;
        }

        public ILMCompiledApplicationSet ApplicationContext { get; }
    }

    // A signature as compiled: the members of structures and function blocks have their offset in the instance; the
    // variables of programs and GVLs have no data location (the project file gives no addresses).
    internal class CompiledSignature : _ISignature
    {
        private readonly List<_IVariable> _variables;

        public CompiledSignature(PrecompileSignature signature)
        {
            Precompiled = signature;
            bool bInstance = signature.POUType == Operator.STRUCT || signature.POUType == Operator.FUNCTION_BLOCK;
            Dictionary<PrecompileVariable, int> offsets = bInstance ? StorageSize.MemberOffsets(signature) : new Dictionary<PrecompileVariable, int>();
            _variables = signature.AllVariables.Cast<PrecompileVariable>()
                .Select(variable => (_IVariable)new CompiledVariable(variable, offsets.TryGetValue(variable, out int nOffset) ? new DataLocation(nOffset) : null))
                .ToList();
        }

        public PrecompileSignature Precompiled { get; }

        public string Name => Precompiled.Name;

        public string OrgName => Precompiled.OrgName;

        public Guid ObjectGuid => Precompiled.ObjectGuid;

        public Guid MessageGuid => Precompiled.MessageGuid;

        public string LibraryPath => Precompiled.LibraryPath;

        public Operator POUType => Precompiled.POUType;

        public int Size => Precompiled.Size;

        public IVariable[] All => _variables.ToArray<IVariable>();

        public IList<_IVariable> AllVariables => _variables;

        public IVariable this[string stName] => _variables.FirstOrDefault(variable => string.Equals(variable.OrgName, stName, StringComparison.OrdinalIgnoreCase));

        public IExpression BaseExpression => Precompiled.BaseExpression;

        public uint ChecksumNoInit => Precompiled.ChecksumNoInit;

        public string Comment => Precompiled.Comment;

        public IExpression NameExpression => Precompiled.NameExpression;

        public _IExpression _BaseSignature => Precompiled._BaseSignature;

        public bool GetFlag(SignatureFlag flag)
        {
            return Precompiled.GetFlag(flag);
        }

        public bool HasFlag(SignatureFlag flag)
        {
            return Precompiled.HasFlag(flag);
        }

        public string GetSearchName(_ICompileContext context)
        {
            return Precompiled.GetSearchName(context);
        }

        public override string ToString()
        {
            return OrgName;
        }
    }

    internal class CompiledVariable : _IVariable
    {
        public CompiledVariable(PrecompileVariable variable, IDataLocation dataLocation)
        {
            Precompiled = variable;
            DataLocation = dataLocation;
        }

        public PrecompileVariable Precompiled { get; }

        public string Name => Precompiled.Name;

        public string OrgName => Precompiled.OrgName;

        public IType Type => Precompiled.Type;

        public ICompiledType CompiledType => Precompiled.CompiledType;

        public IExpression2 Initial => Precompiled.Initial;

        public IDirectAddress Address => Precompiled.Address;

        public IDataLocation DataLocation { get; }

        public ISourcePosition SourcePosition => Precompiled.SourcePosition;

        public string Comment => Precompiled.Comment;

        public bool HasFlag(VarFlag flag)
        {
            return Precompiled.HasFlag(flag);
        }

        public bool HasAttribute(CompileAttributes attribute)
        {
            return Precompiled.HasAttribute(attribute);
        }

        public override string ToString()
        {
            return Precompiled.ToString() + (DataLocation == null ? string.Empty : " @" + DataLocation.Offset);
        }
    }

    internal class DataLocation : IDataLocation
    {
        public DataLocation(int nOffset)
        {
            Offset = nOffset;
        }

        public int Offset { get; }
    }
}
