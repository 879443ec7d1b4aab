// Stand-in for the OPC UA data model plug-in: the relation of IEC types to OPC UA data types, and type texts qualified
// for the application.
using System.Collections.Generic;
using _3S.ElreVia.Core.LanguageModel;
using ELREVIA.OpcUaDataModel.Domain.IecTypeMapping;
using ELREVIA.OpcUaDataModel.Domain.OpcUaInformationModel;
using Opc.Ua;

namespace _3S.ElreVia.StandIn
{
    internal class OpcUaAndIecTypeRelator : IOpcUaAndIecTypeRelator
    {
        // The OPC UA built-in type of each elementary IEC type: bit strings as unsigned integers, durations in
        // milliseconds (LTIME in nanoseconds), dates as DateTime.
        private static readonly Dictionary<TypeClass, NodeId> s_uaTypes = new Dictionary<TypeClass, NodeId>
        {
            { TypeClass.BOOL, DataTypeIds.Boolean },
            { TypeClass.SINT, DataTypeIds.SByte },
            { TypeClass.USINT, DataTypeIds.Byte },
            { TypeClass.BYTE, DataTypeIds.Byte },
            { TypeClass.INT, DataTypeIds.Int16 },
            { TypeClass.UINT, DataTypeIds.UInt16 },
            { TypeClass.WORD, DataTypeIds.UInt16 },
            { TypeClass.DINT, DataTypeIds.Int32 },
            { TypeClass.UDINT, DataTypeIds.UInt32 },
            { TypeClass.DWORD, DataTypeIds.UInt32 },
            { TypeClass.LINT, DataTypeIds.Int64 },
            { TypeClass.ULINT, DataTypeIds.UInt64 },
            { TypeClass.LWORD, DataTypeIds.UInt64 },
            { TypeClass.REAL, DataTypeIds.Float },
            { TypeClass.LREAL, DataTypeIds.Double },
            { TypeClass.STRING, DataTypeIds.String },
            { TypeClass.WSTRING, DataTypeIds.String },
            { TypeClass.TIME, DataTypeIds.UInt32 },
            { TypeClass.TOD, DataTypeIds.UInt32 },
            { TypeClass.LTIME, DataTypeIds.UInt64 },
            { TypeClass.DATE, DataTypeIds.DateTime },
            { TypeClass.DT, DataTypeIds.DateTime },
        };

        // False for the types that have no OPC UA built-in type (arrays, user-defined types, pointers, ...).
        public bool MapIecTypeToUa(TypeClass iecType, out string uaTypeId)
        {
            uaTypeId = s_uaTypes.TryGetValue(iecType, out NodeId nodeId) ? nodeId.ToString() : null;
            return uaTypeId != null;
        }
    }

    internal class MethodImplementationService : IMethodImplementationService
    {
        // The project file references no libraries: no type needs a library's namespace.
        public string GetQualifiedTypeText(IType type, IPreCompileContext3 libraryContext, IPreCompileContext3 applicationContext)
        {
            return type.ToString();
        }
    }
}
