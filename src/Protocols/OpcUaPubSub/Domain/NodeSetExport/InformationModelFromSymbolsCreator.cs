/*
 * Turns IEC variable descriptions into OPC UA nodes for one data set. It creates an object-type
 * container with one variable per description, and a data type node for each structured or
 * enumerated type it meets. Everything is appended to the node list the caller supplies. Node ids
 * come from the shared counter in the settings, so the order of creation fixes the ids. Variables
 * reach the list only as children of the container, while the container and every data type node
 * are added to it directly.
 */
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Domain.LanguageModelProvision.Precompile;

using _3S.ElreVia.Utilities;
using Opc.Ua;
using System;
using System.Collections.Generic;
using System.Linq;

using ELREVIA.OpcUaDataModel.Domain.IecTypeMapping;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Domain.NodeSetExport
{
    internal class InformationModelFromSymbolsCreator
    {
        private readonly NodeSetSettings _settings;
        /// <summary>
        /// Caller-owned list that this class only appends to. The container is added first, then
        /// data types in the order DataTypeFor meets them.
        /// </summary>
        private readonly IList<NodeState> _nodes;
        private readonly IEnumerable<VarDescription> _varDescriptions;
        private readonly IOpcUaAndIecTypeRelator _typeRelator;

        internal InformationModelFromSymbolsCreator(IEnumerable<VarDescription> varDescriptions,
            NodeSetSettings settings, IList<NodeState> nodesToExport)
        {
            this._settings = settings;
            this._nodes = nodesToExport;
            this._varDescriptions = varDescriptions;
            // Used only in DataTypeFor, for types that are neither structured nor enumerated.
            this._typeRelator = APEnvironment.CreateOpcUaAndIecTypeRelator();
        }

        /// <summary>
        /// Returns the variables in the order of the descriptions. Each call adds another container
        /// with the same browse name but fresh node ids.
        /// </summary>
        internal IEnumerable<BaseDataVariableState> CreateTypesAndVariables()
        {
            // For example, a DataSetName of "Line1" gives "Line1_VarContainer".
            string containerName = $"{this._settings.DataSetName}_VarContainer";
            BaseObjectTypeState container = new() {
                NodeId = this._settings.NextNodeId(),
                BrowseName = new QualifiedName(containerName, this._settings.NamespaceIdx),
                DisplayName = containerName,
                SuperTypeId = ObjectTypeIds.BaseObjectType
            };
            this._nodes.Add(container);
            LList<BaseDataVariableState> variables = new();
            foreach (VarDescription varDescription in this._varDescriptions) {
                // Calling this can append new data type nodes to the list before the variable
                // itself is created.
                var varType = DataTypeFor(varDescription, out int valueRank, out var dims);
                string varName = varDescription.Name;
                BaseDataVariableState newVar = new(container) {
                    NodeId = this._settings.NextNodeId(),
                    BrowseName = new QualifiedName(varName, this._settings.NamespaceIdx),
                    DisplayName = varName,
                    DataType = varType,
                    ValueRank = valueRank,
                    ArrayDimensions = new ReadOnlyList<uint>(dims)
                };
                // The variable becomes a child of the container, which is how it reaches the
                // exported list.
                container.AddChild(newVar);
                variables.Add(newVar);
            }

            return variables;
        }

        /// <summary>
        /// The type's NodeId is taken before its fields are resolved, but the node is appended
        /// after them. For struct A holding struct B, A gets id n, B gets n+1, and B is added to
        /// the list before A. All fields are non-optional.
        /// </summary>
        private NodeId CreateDataType(UserDefVarDescription branchDesc)
        {
            DataTypeState dt = new() {
                SymbolicName = branchDesc.TypeName,
                BrowseName = new QualifiedName(branchDesc.TypeName, this._settings.NamespaceIdx),
                NodeId = this._settings.NextNodeId(),
                DataTypeDefinition = new ExtensionObject()
            };
            StructureFieldCollection structureFields = new();
            foreach (VarDescription elem in branchDesc.ElementAccesses) {
                var elemType = DataTypeFor(elem, out int valueRank, out var dims);
                StructureField structField = new() {
                    Name = elem.Name,
                    DataType = elemType,
                    ValueRank = valueRank,
                    ArrayDimensions = new UInt32Collection(dims),
                    IsOptional = false
                };
                structureFields.Add(structField);
            }

            // The body is filled only after the field loop, so nested types already exist when
            // their ids are referenced here.
            dt.DataTypeDefinition.Body = new StructureDefinition()
            {
                BaseDataType = DataTypeIds.Structure,
                StructureType = StructureType.Structure,
                Fields = structureFields
            };
            dt.SuperTypeId = DataTypeIds.Structure;
            this._nodes.Add(dt);
            return dt.NodeId;
        }

        /// <summary>
        /// Each field keeps its int64 value exactly as given, including gaps and negatives. Field
        /// order follows the enumeration order of EnumValues.
        /// </summary>
        private NodeId CreateEnumType(EnumVarDescription enumDesc)
        {
            DataTypeState dt = new() {
                SymbolicName = enumDesc.TypeName,
                BrowseName = new QualifiedName(enumDesc.TypeName, this._settings.NamespaceIdx),
                NodeId = this._settings.NextNodeId(),
                DataTypeDefinition = new ExtensionObject()
            };
            EnumFieldCollection enumFields = new();
            foreach (KeyValuePair<string, long> pair in enumDesc.EnumValues) {
                EnumField enumField = new EnumField() {
                    Name = pair.Key,
                    Value = pair.Value
                };
                enumFields.Add(enumField);
            }

            dt.DataTypeDefinition.Body = new EnumDefinition() {
                Fields = enumFields
            };
            dt.SuperTypeId = DataTypeIds.Enumeration;
            this._nodes.Add(dt);
            return dt.NodeId;
        }

        /// <summary>
        /// Arrays report their element type, a rank equal to the number of dimensions, and the
        /// dimensions themselves. Scalars report rank -1 and an empty dimension list.
        /// </summary>
        private NodeId DataTypeFor(VarDescription varDescr, out int valueRank,
            out IList<uint> arrayDimensions)
        {
            NodeId varType;
            if (varDescr.IecTypeClass == _3S.ElreVia.Core.LanguageModel.TypeClass.Array) {
                var arrDescr = (ArrayVarDescription)varDescr;
                VarDescription elemDesc = arrDescr.ElementAccesses.FirstOrDefault();
                // Only the first element access decides the element type. If there are no
                // elements, the type is NodeId.Null.
                varType = elemDesc != null ? DataTypeFor(elemDesc) : NodeId.Null;
                // For example, a two-dimensional array with dimensions [3, 4] gives valueRank 2
                // and arrayDimensions {3, 4}.
                valueRank = arrDescr.ArrayDimensions.Count;
                arrayDimensions = arrDescr.ArrayDimensions;
            }
            else {
                varType = DataTypeFor(varDescr);
                valueRank = -1;
                arrayDimensions = Array.Empty<uint>();
            }

            return varType;
        }

        /// <summary>
        /// The checks run in order: user-defined, then enum, then the relator mapping. If none
        /// applies, the result stays NodeId.Null. Every call for a structured or enum type creates
        /// and appends a new node, so two variables of the same type produce two data type nodes.
        /// </summary>
        private NodeId DataTypeFor(VarDescription varDescr)
        {
            NodeId varType = NodeId.Null;
            if (varDescr is UserDefVarDescription userDefVarObj) {
                varType = this.CreateDataType(userDefVarObj);
            }
            else if (varDescr is EnumVarDescription enumType) {
                varType = this.CreateEnumType(enumType);
            }
            else if (this._typeRelator.MapIecTypeToUa(varDescr.IecTypeClass, out string uaTypeId)) {
                // The relator returns the id as a string, which is parsed into a NodeId here.
                varType = NodeId.Parse(uaTypeId);
            }

            return varType;
        }
    }
}
