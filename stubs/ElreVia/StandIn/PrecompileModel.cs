// Stand-in for the host: the precompile model built from the project file (one precompile set per application).
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core.LanguageModel;

namespace _3S.ElreVia.StandIn
{
    internal class PrecompileModel
    {
        private readonly List<PrecompileSet> _applicationSets = new List<PrecompileSet>();

        public PrecompileModel(ProjectFile project)
        {
            Load(project);
        }

        // The global scope: the pool of types created outside any application; the project file has none.
        public PrecompileSet GlobalSet { get; } = new PrecompileSet(Guid.Empty, 4);

        // The project file references no libraries.
        public IEnumerable<PrecompileSet> LibrarySets => Enumerable.Empty<PrecompileSet>();

        // (Re)builds the sets from the project; the same project gives the same signature ids.
        public void Load(ProjectFile project)
        {
            List<PrecompileSet> previousSets = _applicationSets.ToList();
            _applicationSets.Clear();
            int id = 1;
            foreach (DeviceData device in project.Devices)
            {
                int pointerSize = (device.Target?.Processor ?? string.Empty).Contains("64") ? 8 : 4;
                foreach (ApplicationData application in device.Applications)
                {
                    string stApplicationPath = device.Name + "/" + application.Name;
                    // A rebuild refills the application's set: the plug-in keeps the set it got (one precompile context
                    // per application, as in the host).
                    Guid applicationGuid = Host.GuidOf(stApplicationPath);
                    PrecompileSet set = previousSets.FirstOrDefault(previous => previous.ApplicationGuid == applicationGuid) ?? new PrecompileSet(applicationGuid, pointerSize);
                    set.Clear();
                    foreach (PouData pou in application.Declarations)
                    {
                        set.Add(CreateSignature(set, id++, pou, Host.ObjectGuidOf(pou, stApplicationPath + "/" + pou.Name)));
                    }
                    ResolveUserdefTypes(set.Signatures, set);
                    _applicationSets.Add(set);
                }
            }
        }

        public PrecompileSet GetApplicationSet(Guid applicationGuid)
        {
            return applicationGuid == Guid.Empty ? GlobalSet : _applicationSets.FirstOrDefault(set => set.ApplicationGuid == applicationGuid);
        }

        // The application object's name (its GUID is the set's).
        public string GetApplicationName(Guid applicationGuid)
        {
            return Host.Current.Objects.GetMetaObjectStub(Host.ProjectHandle, applicationGuid)?.Name;
        }

        // The global set and the library sets are empty.
        public PrecompileSignature GetSignature(int id)
        {
            return _applicationSets.SelectMany(set => set.Signatures).FirstOrDefault(signature => signature.Id == id);
        }

        private static PrecompileSignature CreateSignature(PrecompileSet set, int id, PouData pou, Guid objectGuid)
        {
            string stKind = (pou.Kind ?? string.Empty).ToUpperInvariant();
            Operator pouType;
            SignatureFlag flags = SignatureFlag.c_None;
            VarFlag defaultScope = VarFlag.VAR;
            switch (stKind)
            {
                case "PROGRAM":
                    pouType = Operator.PROGRAM;
                    break;
                case "FUNCTION_BLOCK":
                    pouType = Operator.FUNCTION_BLOCK;
                    break;
                case "FUNCTION":
                    pouType = Operator.tokFUNCTION;
                    break;
                case "GVL":
                    pouType = Operator.GVL;
                    defaultScope = VarFlag.VAR_GLOBAL;
                    break;
                case "STRUCT":
                    pouType = Operator.STRUCT;
                    flags = SignatureFlag.EXCEPTION;
                    break;
                case "ENUM":
                    // An enumeration is a namespace of constants.
                    pouType = Operator.GVL;
                    flags = SignatureFlag.Enum;
                    break;
                default:
                    throw new FormatException("Unknown kind '" + pou.Kind + "' of " + pou.Name);
            }
            var signature = new PrecompileSignature(set, id, pou.Name, objectGuid, pouType, flags)
            {
                Attributes = new Dictionary<string, string>(pou.Attributes ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase),
            };
            if (!string.IsNullOrEmpty(pou.Extends))
            {
                signature._BaseSignature = new IdentifierExpression(pou.Extends);
            }
            if (pouType == Operator.tokFUNCTION && !string.IsNullOrEmpty(pou.ReturnType))
            {
                signature.ReturnType = TypeParser.Parse(pou.ReturnType);
            }
            if (stKind == "ENUM")
            {
                var valueType = new EnumType(pou.Name, TypeParser.Parse(string.IsNullOrEmpty(pou.BaseType) ? "INT" : pou.BaseType));
                foreach (EnumValueData value in pou.Values)
                {
                    signature.Add(new PrecompileVariable(value.Name, valueType, VarFlag.VAR_GLOBAL) { Initial = value.Value.HasValue ? new LiteralExpression(value.Value.Value) : null });
                }
            }
            foreach (VariableData data in pou.Variables)
            {
                var variable = new PrecompileVariable(data.Name, TypeParser.Parse(data.Type), ParseScope(data.Scope, defaultScope))
                {
                    Comment = data.Comment,
                    Attributes = new Dictionary<string, string>(data.Attributes ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase),
                };
                if (!string.IsNullOrEmpty(data.Initial))
                {
                    variable.Initial = LanguageModelExpression.Parse(data.Initial);
                }
                signature.Add(variable);
            }
            return signature;
        }

        // "VAR_INPUT", "VAR_GLOBAL RETAIN", ...: each word a flag (RETAIN stands for VAR_RETAIN); CONSTANT
        // has no flag.
        private static VarFlag ParseScope(string stScope, VarFlag defaultScope)
        {
            if (string.IsNullOrWhiteSpace(stScope))
            {
                return defaultScope;
            }
            VarFlag flags = VarFlag.none;
            foreach (string stWord in stScope.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (stWord.Equals("CONSTANT", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                if (!Enum.TryParse(stWord, true, out VarFlag flag) && !Enum.TryParse("VAR_" + stWord, true, out flag))
                {
                    throw new FormatException("Unknown variable scope '" + stScope + "'");
                }
                flags |= flag;
            }
            return flags;
        }

        // Lets the user-defined types the signatures' variables name know their signature in the set.
        internal static void ResolveUserdefTypes(IEnumerable<PrecompileSignature> signatures, PrecompileSet set)
        {
            foreach (PrecompileVariable variable in signatures.SelectMany(signature => signature.AllVariables).Cast<PrecompileVariable>())
            {
                Resolve(variable.CompiledType, set);
            }
        }

        private static void Resolve(ICompiledType type, PrecompileSet set)
        {
            switch (type)
            {
                case UserdefType userdefType:
                    userdefType.Signature = set.FindSignature(userdefType.ToString());
                    break;
                case ArrayType arrayType:
                    Resolve(arrayType._Base, set);
                    break;
                case PointerType pointerType:
                    Resolve(pointerType.Base, set);
                    break;
            }
        }
    }
}
