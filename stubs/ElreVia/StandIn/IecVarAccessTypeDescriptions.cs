// Stand-in for the OPC UA symbol publishing plug-in: type descriptions of published variables, built from the compiled
// types of the application as the plug-in's member providers decide.
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Compiler;
using _3S.ElreVia.Core.LanguageModel;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.Nodes;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.TypeDescription;

namespace _3S.ElreVia.StandIn
{
    // An elementary type (INT, STRING(80), POINTER TO ...), or a user-defined type the application does not know.
    internal class TypeDescBasic : IIecVarAccessTypeDesc
    {
        public TypeDescBasic(string stName)
        {
            Name = stName;
        }

        public string Name { get; }
    }

    internal class TypeDescArray : IIecVarAccessTypeDesc
    {
        public TypeDescArray(string stName, IIecVarAccessTypeDesc elementTypeDesc, List<KeyValuePair<long, long>> dimensions)
        {
            Name = stName;
            ElementTypeDesc = elementTypeDesc;
            Dimensions = dimensions;
        }

        public string Name { get; }

        public IIecVarAccessTypeDesc ElementTypeDesc { get; }

        // Lower and upper border of each dimension.
        public List<KeyValuePair<long, long>> Dimensions { get; }

        // The elements of all dimensions, through nested arrays down to the element that is no array.
        public int ElementCount => (int)Dimensions.Aggregate(1L, (count, dimension) => count * (dimension.Value - dimension.Key + 1))
            * ((ElementTypeDesc as TypeDescArray)?.ElementCount ?? 1);

        public IIecVarAccessTypeDesc BaseTypeDesc => (ElementTypeDesc as TypeDescArray)?.BaseTypeDesc ?? ElementTypeDesc;
    }

    internal class TypeDescEnum : ITypeDescEnum
    {
        public TypeDescEnum(string stName)
        {
            Name = stName;
        }

        public string Name { get; }

        public string ImplicitVariableName => "_type_" + IecVarAccessDeclarations.Identifier(Name);

        public ITypeDescMetadata Metadata { get; set; }

        public List<KeyValuePair<string, long>> Values { get; } = new List<KeyValuePair<string, long>>();
    }

    internal abstract class TypeDescUserDef : ITypeDescUserDef
    {
        protected TypeDescUserDef(string stName, int size)
        {
            Name = stName;
            Size = size;
        }

        public string Name { get; }

        // The size of the client-side layout, from the member provider.
        public int Size { get; }

        public string ImplicitVariableName => "_type_" + IecVarAccessDeclarations.Identifier(Name);

        public List<TypeDescMember> MemberList { get; } = new List<TypeDescMember>();

        public IEnumerable<ITypeDescMember> Members => MemberList;

        public ITypeDescMetadata Metadata { get; set; }
    }

    internal class TypeDescStruct : TypeDescUserDef, ITypeDescStruct
    {
        public TypeDescStruct(string stName, int size)
            : base(stName, size)
        {
        }
    }

    // A function block, program or GVL.
    internal class TypeDescPou : TypeDescUserDef, ITypeDescPou
    {
        public TypeDescPou(string stName, int size)
            : base(stName, size)
        {
        }
    }

    internal class TypeDescMember : ITypeDescMember
    {
        public string Name { get; set; }

        public IIecVarAccessTypeDesc TypeDesc { get; set; }

        public INodeMetadata Metadata { get; set; }

        public int Offset { get; set; }

        public SymbolAccess Access { get; set; }
    }

    internal class TypeDescFactory : ITypeDescFactory
    {
        private readonly Guid _applicationGuid;
        private readonly List<IIecVarAccessTypeDesc> _typeDescriptions = new List<IIecVarAccessTypeDesc>();
        private ILMCompiledApplicationSet _compiledSet;

        public TypeDescFactory(Guid applicationGuid)
        {
            _applicationGuid = applicationGuid;
        }

        // The descriptions of the user-defined types (enumerations, structures, POUs), each once.
        public IEnumerable<IIecVarAccessTypeDesc> TypeDescriptions => _typeDescriptions;

        public IIecVarAccessTypeDesc CreateTypeDescriptionsFromRoot(ICompiledType type, IExportedTypeMemberProvider memberProvider)
        {
            if (type == null)
            {
                return null;
            }
            type = type.DeRefType;
            if (type is IArrayType arrayType)
            {
                var dimensions = arrayType.Dimensions.Select(dimension => new KeyValuePair<long, long>(Border(dimension.LowerBorder), Border(dimension.UpperBorder))).ToList();
                return new TypeDescArray(type.ToString(), CreateTypeDescriptionsFromRoot(arrayType.Base as ICompiledType, memberProvider), dimensions);
            }
            ISignature signature = type is IUserdefType2 userdefType ? CompiledSet.GetSignature(userdefType.NameExpression.ToString()) : null;
            if (signature == null)
            {
                return new TypeDescBasic(type.ToString());
            }
            string stName = string.IsNullOrEmpty(memberProvider?.ExportedTypeName) ? signature.OrgName : memberProvider.ExportedTypeName;
            IIecVarAccessTypeDesc known = _typeDescriptions.FirstOrDefault(typeDesc => typeDesc.Name == stName);
            if (known != null)
            {
                return known;
            }
            IIecVarAccessTypeDesc created = signature.GetFlag(SignatureFlag.Enum) ? CreateEnum(stName, signature) : CreateUserDef(stName, signature, memberProvider);
            _typeDescriptions.Add(created);
            return created;
        }

        private static TypeDescEnum CreateEnum(string stName, ISignature signature)
        {
            var typeDesc = new TypeDescEnum(stName);
            long value = -1;
            foreach (IVariable enumValue in signature.All)
            {
                // A value without an initial value follows the one before.
                value = (enumValue.Initial as _IExpression)?.Literal(null)?.SignedLong ?? value + 1;
                typeDesc.Values.Add(new KeyValuePair<string, long>(enumValue.OrgName, value));
            }
            return typeDesc;
        }

        // Only the members the provider exports, under their exported names; a null provider exports none.
        private TypeDescUserDef CreateUserDef(string stName, ISignature signature, IExportedTypeMemberProvider memberProvider)
        {
            int size = memberProvider?.ExportedTypeSize ?? signature.Size;
            TypeDescUserDef typeDesc = signature.POUType == Operator.STRUCT ? (TypeDescUserDef)new TypeDescStruct(stName, size) : new TypeDescPou(stName, size);
            if (memberProvider == null)
            {
                return typeDesc;
            }
            // The compiled signatures of the signature and its bases, the base first.
            PrecompileSignature precompiled = ((CompiledSignature)signature).Precompiled;
            foreach (IVariable variable in precompiled.Set.WithBases(precompiled).SelectMany(declaring => CompiledSet.GetSignatureById(declaring.Id).All))
            {
                // The stand-in has no local scopes: the providers get none.
                if (memberProvider.IsExported(variable, null, out IExportedTypeMemberProvider variableProvider))
                {
                    typeDesc.MemberList.Add(new TypeDescMember
                    {
                        Name = memberProvider.ExportedNameFor(variable),
                        TypeDesc = CreateTypeDescriptionsFromRoot(variable.CompiledType, variableProvider),
                        Offset = memberProvider.GetClientMemoryOffset(variable),
                        Access = memberProvider.GetSymbolAccessOf(variable),
                    });
                }
            }
            return typeDesc;
        }

        private ILMCompiledApplicationSet CompiledSet => _compiledSet ?? (_compiledSet = Host.SharedService<ILMServiceProvider>(typeof(ILMServiceProvider)).CompileService.GetCompiledApplicationSet(_applicationGuid));

        // A border that is no constant number (a name of a constant) counts as 0.
        private static long Border(IExpression border)
        {
            return (border as _IExpression)?.Literal(null)?.SignedLong ?? 0;
        }
    }
}
