// Stand-in for `ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.TypeDescription`, declared from the plug-in's calls.
using System.Collections.Generic;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.Nodes;

namespace ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.TypeDescription
{
    public interface IIecVarAccessTypeDesc
    {
        string Name { get; }
    }

    public interface ITypeDescMetadata
    {
        string TypeId { get; }

        string EncodingId { get; }
    }

    public interface ITypeDescEnum : IIecVarAccessTypeDesc
    {
        ITypeDescMetadata Metadata { get; set; }
    }

    public interface ITypeDescUserDef : IIecVarAccessTypeDesc
    {
        string ImplicitVariableName { get; }

        IEnumerable<ITypeDescMember> Members { get; }

        ITypeDescMetadata Metadata { get; set; }
    }

    public interface ITypeDescStruct : ITypeDescUserDef
    {
    }

    public interface ITypeDescPou : ITypeDescUserDef
    {
    }

    public interface ITypeDescMember
    {
        string Name { get; }

        IIecVarAccessTypeDesc TypeDesc { get; }

        INodeMetadata Metadata { get; set; }
    }
}
