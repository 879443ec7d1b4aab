namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.Precompile.NodeSetCreator
{
    using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
    using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
    using ELREVIA.IecSymbolPublishing.Domain.IecLanguageModel;
    using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
    using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
    using ELREVIA.OpcUaDataModel.Domain.IecTypeMapping;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using _3S.ElreVia.Core.LanguageModel;
    using _3S.ElreVia.Core.Messages;
    using _3S.ElreVia.Core.Objects;
    using _3S.ElreVia.LanguageModelManager.InternalInterfaces;
    using _3S.ElreVia.LanguageModelProvider.DataProvider;
    using Opc.Ua;

    /// <summary>
    /// This class can create an OPC/UA information model or parts of it  based on PLC data and type information.
    /// </summary>
    /// <remarks>The generated OPC/UA model can be used as
    /// - input for another creator,
    /// - serialized into an XML file (OPC/UA nodeset file),
    /// - serialized into a binary server configuration file, if all mandatory attributes are set.
    /// </remarks>
    internal class InformationModelCreator
    {
        private readonly IOpcUaAndIecTypeRelator _typeRelator;
        private readonly IecPrecompileLanguageModelProxy _iecLmProxy;
        private readonly InformationModel _infoModel;
        private readonly IecSymbolSet _symbolSet;
        private readonly IecDataTypeSet _typeSet;
        private readonly ILanguageModelBuilder _lmb;
        private readonly IMetaObject _owningObject;

        internal InformationModelCreator(string modelUri, IecSymbolSet iecSymbolSet, IecDataTypeSet typeSet, IMetaObject owningObject, ILanguageModelBuilder lmb, Guid appGuid)
        {
            _infoModel = new InformationModel(modelUri);
            _symbolSet = iecSymbolSet;
            _owningObject = owningObject;
            _typeSet = typeSet;
            _lmb = lmb;
            _typeRelator = APEnvironment.CreateOpcUaAndIecTypeRelator();
            _iecLmProxy = new IecPrecompileLanguageModelProxy(appGuid);
        }

        /// <summary>
        /// Builds enumeration types before structure types and returns the model even when a step
        /// throws, so a failure leaves a partial model and the error is only reported as messages
        /// against the owning object.
        /// </summary>
        internal InformationModel CreateOpcUaTypesForIecTypesFromSymbolSet()
        {
            try
            {
                //UA data types for PLC structures
                // Create all OPC/UA types for enumerations since they are self-contained
                CreateEnumerationTypes();
                CreateDataTypesForStructures();
            }
            catch (Exception ex)
            {
                // Two messages are stored: a readable summary first, then the full exception text
                // with its stack trace.
                var msgObj = new IecSymbolPublishingMessage(Strings.CreateOpcUaTypesForIecTypesFromSymbolSet_Error, _owningObject, Severity.Error);
                APEnvironment.MessageStorage.AddMessage(IecSymbolPublishingMessageCategory.Instance, msgObj);
                msgObj = new IecSymbolPublishingMessage(ex.ToString(), _owningObject, Severity.Error);
                APEnvironment.MessageStorage.AddMessage(IecSymbolPublishingMessageCategory.Instance, msgObj);
            }

            return _infoModel;
        }

        private void CreateDataTypesForStructures()
        {
            // Only user-defined types are considered here; the signature check below narrows them
            // further to structures.
            foreach (var dt in _typeSet.AllDataTypes().Where(dt => dt.IecType.IsUserdefType))
            {
                var typeSignature = IecLanguageModelService.Instance.SignatureForId(dt.PrecompileId);

                // The property pattern is false for a null signature, so types whose signature
                // cannot be found are skipped.
                if (typeSignature is { POUType: Operator.Structure })
                {
                    CreateDataType(dt);
                }
            }
        }

        private void CreateEnumerationTypes()
        {
            //enums defined in symbol set members used in structures
            IEnumerable<IecPrecompileSignatureId> userDefMemberEnumIds = _typeSet.AllMembersOfUserDefType()
                .Where(dt => dt.IecType.IsEnum).Select(enumType => enumType.IecType.OriginalIecTypeSignatureId);

            //enums defined in symbol set symbols used for direct access
            IEnumerable<IecPrecompileSignatureId> symNameEnumIds = _symbolSet.All().Where(sym => sym.IecType.IsEnum)
                .Select(enumTypeSym => enumTypeSym.IecType.OriginalIecTypeSignatureId);

            // Union removes duplicate IDs, so an enum used both as a structure member and as a
            // direct symbol is created only once.
            foreach (var enumTypeId in userDefMemberEnumIds.Union(symNameEnumIds))
            {
                CreateEnumType(enumTypeId);
            }
        }

        /// <summary>Creates a type definition based on a IEC structure description.</summary>
        /// <param name="dutTypeDesc">The type description.</param>
        private void CreateDataType(UserDefDataTypeEntry dutTypeDesc)
        {
            // The symbol type name becomes the node ID, browse name and encoding ID, so two types
            // with the same name would produce colliding nodes.
            var typeName = dutTypeDesc.SymbolType;
            var structureFieldCollection = CreateFieldsForDataType(dutTypeDesc);

            var dToInformationModel = new DataTypeState
            {
                NodeId = NodeIdGenerator.ForType(typeName),
                SymbolicName = typeName,
                BrowseName = new QualifiedName(typeName, NodeIdGenerator.NamespaceIndex),
                DisplayName = new LocalizedText(typeName),
                DataTypeDefinition = new ExtensionObject
                {
                    Body = new StructureDefinition
                    {
                        DefaultEncodingId = NodeIdGenerator.ForBinaryEncoding(typeName),
                        BaseDataType = DataTypeIds.Structure,
                        StructureType = StructureType.Structure,
                        Fields = structureFieldCollection
                    },
                },
                SuperTypeId = DataTypeIds.Structure,
            };

            //Here is an example for the required binary encoding reference:
            // BaseDataVariableState *exampleBaseDataVariableState*: NS=8;FT=76; *HasEncoding* -> BaseObjectState *DefaultBinary* NS=8;FT=76
            var defaultBinary = new BaseObjectState(null)
            {
                NodeId = NodeIdGenerator.ForBinaryEncoding(typeName),
                BrowseName = "Default Binary",
                DisplayName = "Default Binary",
                TypeDefinitionId = ObjectTypeIds.DataTypeEncodingType //FT=76
            };
            // The forward HasEncoding reference links the data type to its DefaultBinary encoding
            // object; the encoding ID must match DefaultEncodingId in the structure definition.
            dToInformationModel.AddReference(ReferenceTypeIds.HasEncoding, false, defaultBinary.NodeId);

            //for a structure both elements "StructureDefinition" and "BaseObjectState" are added to the output based on the example above
            //this is based on the D.1 example from CORE UA specification: Data Type binary encoding
            _infoModel.Add(defaultBinary);
            // Both the encoding object and the data type must be added for the binary encoding
            // reference to resolve.
            _infoModel.Add(dToInformationModel);
        }

        private StructureFieldCollection CreateFieldsForDataType(UserDefDataTypeEntry dutTypeDesc)
        {
            var dutFields = new StructureFieldCollection();
            // Unchecked members are left out, so the field order and count follow only the
            // selected members.
            var checkedMembers = _typeSet.GetMemberEntriesFor(dutTypeDesc).Where(m => m.Checked);
            foreach (var memberEntry in checkedMembers)
            {
                var nodeId = DataTypeFor(memberEntry, out int valueRank, out uint[] arrayDimensions,
                    out uint maxStringLength);

                var dtf = new StructureField()
                {
                    Name = memberEntry.Name,
                    DataType = nodeId,
                    ValueRank = valueRank,
                    ArrayDimensions = arrayDimensions,
                    IsOptional = false,
                    MaxStringLength = maxStringLength
                };

            // Fields are added in member order, which fixes the order of the binary encoding.
            dutFields.Add(dtf);
            }

            return dutFields;
        }

        private void CreateEnumType(IecPrecompileSignatureId enumTypeId)
        {
            var iecEnumSign = IecLanguageModelService.Instance.SignatureForId(enumTypeId);
            string enumName = iecEnumSign.OrgName;
            var enumValues = GetEnumerationValues(iecEnumSign);

            var enumType = new DataTypeState()
            {
                NodeId = NodeIdGenerator.ForType(enumName),
                SymbolicName = enumName, //namespace alone is not explicit enough as name
                BrowseName = new QualifiedName(enumName, NodeIdGenerator.NamespaceIndex),
                DisplayName = new LocalizedText(enumName),
                //According to unified architecture/binary spec UA enumerations are always int32,
                // so EnumStrings and normal DataTypeDefinition are exclusive for each enumeration.
                // Please check OPC UA Part 3/OPC UA Binary for more information.

                DataTypeDefinition = new ExtensionObject()
                {
                    Body = new EnumDefinition()
                    {
                        Fields = new EnumFieldCollection(enumValues)
                    },
                },

                SuperTypeId = DataTypeIds.Enumeration,
            };

            _infoModel.Add(enumType);
        }

        /// <summary>
        /// Enumeration values follow IEC rules: an explicit initial value sets the value, otherwise
        /// the previous value plus one is used, starting at 0. Example: A, B := 5, C gives 0, 5, 6.
        /// </summary>
        private static IEnumerable<EnumField> GetEnumerationValues(ISignature iecEnumSign)
        {
            var precompileSet = APEnvironment.LMServiceProvider.PreCompileService.GetPrecompileSetOfSignature(iecEnumSign);
            var scope = APEnvironment.LMServiceProvider.PreCompileService.CreatePrecompileScope(precompileSet, Guid.Empty);
            // Starts at -1 so that the first element without an initializer gets value 0.
            long nLastId = -1;

            // This is an iterator, so the precompile scope is created on first enumeration, not
            // when the method is called.
            foreach (IVariable enumElemVariable in iecEnumSign.All)
            {
                //get constant, if there is one set (not null).
                if (enumElemVariable.Initial is _IExpression expression)
                {
                    nLastId = (expression).Literal(scope).SignedLong;
                }
                else
                {
                    nLastId++;
                }

                yield return new EnumField
                {
                    Value = nLastId,
                    Name = enumElemVariable.OrgName
                };
            }
        }

        /// <summary>
        /// Leaves valueRank and arrayDimensions unchanged when the declaration or its array borders
        /// cannot be resolved, so callers keep their defaults.
        /// </summary>
        private void CalculateArrayDimensionSizes(MemberDataTypeEntry memberEntry, ref int valueRank, ref uint[] arrayDimensions)
        {
            var declParentSignature = IecLanguageModelService.Instance.SignatureForId(memberEntry.DeclaringPrecompileId);
            var variable = declParentSignature?[memberEntry.Name];

            if (variable?.Type == null) //required for local struct members that are not resolved in the symbol declaration
            {
                return;
            }

            var precompileSet = APEnvironment.LMServiceProvider.PreCompileService.GetPrecompileSetOfSignature(declParentSignature);
            var scope = APEnvironment.LMServiceProvider.PreCompileService.CreatePrecompileScope(precompileSet, Guid.Empty);
            // Every Push must be matched by the Pop below; an exception in between leaves the
            // scope on the proxy stack.
            _iecLmProxy.Push(scope, null, null);
            var variableType = _iecLmProxy.ResolveAlias(variable.Type);
            // Nested arrays of arrays are merged into one multi-dimensional type, so each level
            // becomes one dimension.
            var arrayType = _iecLmProxy.MergeArrayOfArrayToMultiDimensionalType(variableType as IArrayType);
            if (_iecLmProxy.ArrayBordersFor(arrayType, out var arrayLowBorders, out var arrayHighBorders))
            {
                valueRank = arrayLowBorders.Length;
                arrayDimensions = new uint[valueRank];
                for (int i = 0; i < valueRank; i++)
                {
                    // Each dimension is the inclusive count of elements. Example: ARRAY[2..5]
                    // gives 5 - 2 + 1 = 4.
                    arrayDimensions[i] = (uint)(arrayHighBorders[i] - arrayLowBorders[i] + 1);
                }
            }

            _iecLmProxy.Pop();
        }

        internal uint CalculateMaxStringLength(MemberDataTypeEntry memberEntry)
        {
            // 0 is the result for non-string types and for strings whose size is unknown.
            uint maxStringLength = 0;
            ICompiledType compiledType;
            // For arrays the element type is parsed, so an array of strings reports the length of
            // one element.
            if (memberEntry.IecType.IsArray)
            {
                compiledType = _lmb.ParseType(memberEntry.IecType.GetBaseTypeInfo().BaseIecTypeName);
            }
            else
            {
                compiledType = _lmb.ParseType(memberEntry.IecType.BaseIecTypeName);
            }

            if (compiledType.Class == TypeClass.String || compiledType.Class == TypeClass.WString)
            {
                var declParentSignature =
                    IecLanguageModelService.Instance.SignatureForId(memberEntry.DeclaringPrecompileId);
                var set =
                    APEnvironment.LMServiceProvider.PreCompileService.GetPrecompileSetOfSignature(declParentSignature);
                var length = APEnvironment.LMServiceProvider.PreCompileStorageSizeEstimatorService.CalculateTypeSize(
                    set, declParentSignature, compiledType);
                //Length of string types refers to size including terminating '\0' character.
                if (compiledType.Class == TypeClass.String && length > 0)
                {
                    // Example: a STRING(80) occupies 81 bytes, which gives 80.
                    maxStringLength = (uint) (length - 1);
                }
                //Length of WString types refers to size including terminating '\0' character.
                // For a UNICODE (UTF16) string this is represented in two bytes, therefore we need to 
                // div by 2 to get the correct string length.
                else if (compiledType.Class == TypeClass.WString && length > 2)
                {
                    // Example: a WSTRING(80) occupies 162 bytes, 162 / 2 - 1 gives 80; a size of 2
                    // or less leaves 0.
                    maxStringLength = (uint) ((length / 2) - 1);
                }
            }

            return maxStringLength;
        }

        /// <summary>
        /// Gets the ID of a data type for the given IEC type description.
        /// </summary>
        /// <param name="memberEntry">Type description of an IEC structure member.</param>
        internal NodeId DataTypeFor(MemberDataTypeEntry memberEntry, out int valueRank, out uint[] arrayDimensions,
            out uint maxStringLength)
        {
            // Defaults describe a scalar, and they are kept for arrays whose dimensions cannot be
            // resolved.
            valueRank = -1;
            arrayDimensions = Array.Empty<uint>();
            var dataTypeNodeId = NodeId.Null;

            if (memberEntry.IecType.IsArray)
            {
                // Arrays use the data type of their element; rank and dimensions carry the array
                // shape.
                dataTypeNodeId = DataTypeFor(memberEntry.IecType.GetBaseTypeInfo(), memberEntry.SymbolType);
                CalculateArrayDimensionSizes(memberEntry, ref valueRank, ref arrayDimensions);
            }
            else
            {
                dataTypeNodeId = DataTypeFor(memberEntry.IecType, memberEntry.SymbolType);
                //scalar value
                valueRank = -1;
                arrayDimensions = Array.Empty<uint>();
            }

            maxStringLength = CalculateMaxStringLength(memberEntry);

            return dataTypeNodeId;
        }

        /// <summary>
        /// Gets the ID of a data type for the given IEC type description.
        /// </summary>
        /// <param name="typeInfo">The IEC type description.</param>
        /// <param name="symbolTypeName">Required for user defined types, which can represent nested types (e.g. in a struct), too.</param>
        private NodeId DataTypeFor(IecTypeInfo typeInfo, string symbolTypeName)
        {
            // User-defined types are referenced by their generated ID, which must match the ID
            // given to them by CreateDataType or CreateEnumType.
            if (typeInfo.IsUserdefType)
            {
                return NodeIdGenerator.ForType(symbolTypeName);
            }

            var typeClass = _lmb.ParseType(typeInfo.OriginalIecTypeName)?.Class;
            if (typeClass == null)
            {
                // NodeId.Null is returned for types that cannot be parsed or mapped, so the field
                // gets no usable data type.
                return NodeId.Null;
            }

            if(_typeRelator.MapIecTypeToUa(typeClass.Value, out var uaNodeId))
            {
                return NodeId.Parse(uaNodeId);
            }

            return NodeId.Null;
        }


    }
}
