// Stand-in for `ELREVIA.OpcUaDataModel.Domain.IecTypeMapping`, declared from the plug-in's calls.
using _3S.ElreVia.Core.LanguageModel;

namespace ELREVIA.OpcUaDataModel.Domain.IecTypeMapping
{
    public interface IOpcUaAndIecTypeRelator
    {
        // uaTypeId: the node id text of the OPC UA data type, e.g. "i=1".
        bool MapIecTypeToUa(TypeClass iecType, out string uaTypeId);
    }
}
