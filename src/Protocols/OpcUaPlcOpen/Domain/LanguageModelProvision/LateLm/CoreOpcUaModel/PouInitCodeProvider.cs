/*
 * Emits structured text init code that attaches OPC UA metadata to generated IEC variables. For
 * each user-defined type description, struct member, branch or variable, it builds a structure
 * initialisation of metadata fields. It registers that initialisation through _lmGvl as an
 * anonymous variable with this initial value, then queues a REF= statement that binds the target's
 * _opcuaMetadata to the new variable. Generated names come back unqualified and are prefixed with
 * the declarations' Name. Statements reach the init code in the order the methods are called.
 */
using System.Collections.Generic;
using _3S.ElreVia.Core.LanguageModel;

using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.TypeDescription;
using ELREVIA.OpcUaDataModel.Domain.LanguageModelProvision;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.LateLm.CoreOpcUaModel
{
	/// <summary>
	/// Holds the type node id and the optional encoding id that ForUserDefTypeDescription expects
	/// in a type description's Metadata.
	/// </summary>
	public class TypeDescMetadata : ITypeDescMetadata
	{
		public string TypeId { get; set; }
		public string EncodingId { get; set; }
	}

	public class InformationModelInitCodeProvider : IIecVarAccessInitCodeProvider
	{
		public InformationModelInitCodeProvider( ILmIecVarAccessDeclarations lmGvl, ILanguageModelBuilder lmb, IOpcUaTypeToIecLmConverter opcUaTypeGen, IInitCodeStatementCreator initCode )
		{
			_lmb = lmb;
			_lmGvl = lmGvl;
			_initCode = initCode;
			_opcUaTypeGen = opcUaTypeGen;
		}

		public void ForUserDefTypeDescription( ITypeDescUserDef typeDesc )
		{
			var metadata = (TypeDescMetadata)typeDesc.Metadata;
			// A type without metadata gets no metadata variable and no init statement.
			if ( metadata == null )
			{
				return; 
			}

			// metaType is set to c_WellKnownDataTypeMeta, and data carries the matching wellKnown
			// union member.
			var stmts = new List<IAssignmentExpression> {
					Assign( @"metaType", _lmb.CreateLiteralExpression( null, c_WellKnownDataTypeMeta ) ),
					Assign( @"data", ForWellKnownUserDefTypeUnion( metadata ) )
			};
			var newUaMetaData = _lmGvl.AddAnonVariableWithInitialValue( @"SymbolicVarsBase.OpcUaTypeMetaData", _lmb.CreateStructureInitialisation( null, stmts ) );
			var fqUaMetaDataVar = $@"{_lmGvl.Name}.{newUaMetaData}";

			ST( $@"{_lmGvl.Name}.{typeDesc.ImplicitVariableName}._opcuaMetadata REF= {fqUaMetaDataVar};" );
		}

		/// <summary>
		/// Builds nested initialisations shaped as wellKnown := (nodeId := ..., encodingId := ...);
		/// encodingId is left out when the metadata's EncodingId is null or empty.
		/// </summary>
		private IExpression ForWellKnownUserDefTypeUnion( TypeDescMetadata typeMetadata )
		{
			var members = new List<IAssignmentExpression> { Assign( @"nodeId", _opcUaTypeGen.ForNodeId( typeMetadata.TypeId ) ) };
			if ( !string.IsNullOrEmpty( typeMetadata.EncodingId ) )
			{
				members.Add( Assign( @"encodingId", _opcUaTypeGen.ForNodeId( typeMetadata.EncodingId ) ) );
			}
			return _lmb.CreateStructureInitialisation( null, new List<IAssignmentExpression> { Assign( @"wellKnown", _lmb.CreateStructureInitialisation( null, members ) ) } );
		}

		/// <summary>
		/// Method type descriptions produce no init code.
		/// </summary>
		public void ForMethodTypeDescription( ITypeDescUserDef typeDesc )
		{
			
		}

		public void ForStructMemberTypeDescription( ITypeDescMember typeDescMember, string qualifiedTypeVarName, int memberIdx )
		{
			var nodeMetadata = (NodeMetadata)typeDescMember.Metadata;
			if ( nodeMetadata == null )
			{
				return;
			}
			var stmts = InitNodeMetadata( nodeMetadata );
			var newNodeMetaData = _lmGvl.AddAnonVariableWithInitialValue( @"SymbolicVarsBase.OpcUaNodeMetaData", _lmb.CreateStructureInitialisation( null, stmts ) );
			var fqNodeMetaDataVar = $@"{_lmGvl.Name}.{newNodeMetaData}";

			// Binds the member's entry in the <qualifiedTypeVarName>_Components array; for
			// example, qualifiedTypeVarName GVL.T and memberIdx 2 give
			// GVL.T_Components[2]._opcuaMetadata REF= followed by the metadata variable.
			ST( $"{qualifiedTypeVarName}_Components[{memberIdx}]._opcuaMetadata REF= {fqNodeMetaDataVar};" );
		}

		public void ForBranch( OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.Nodes.IBranchTreeNode branch )
		{
			var mappedVarName = $@"{_lmGvl.Name}.{branch.ImplicitLmVariableName}";
			var fqImplicitVarName = ForNode( (NodeMetadata)branch.Metadata );

			ST( $@"{mappedVarName}._opcuaMetadata REF= {_lmGvl.Name}.{fqImplicitVarName};" );
		}

		public void ForVariable( OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.Nodes.IVariableNode varNode, string qualifiedVarName )
		{
			var fqImplicitVarName = ForNode( (NodeMetadata)varNode.Metadata );

			ST( $@"{qualifiedVarName}._opcuaMetadata REF= {_lmGvl.Name}.{fqImplicitVarName};" );
		}



		/// <summary>
		/// With null metadata the initialisation is empty, but an anonymous variable is still
		/// added, so ForBranch and ForVariable always emit their REF= statement. Root nodes
		/// additionally get an entryPoint node id. Returns the unqualified variable name.
		/// </summary>
		private string ForNode( NodeMetadata nodeMetadata )
		{
			var stmts = InitNodeMetadata( nodeMetadata );

			var rootNode = nodeMetadata as RootNodeMetadata;
			if ( rootNode != null )
			{
				stmts.Add( Assign( "entryPoint", _opcUaTypeGen.ForNodeId( rootNode.NodeId ) ) );
			}

			var cmdMetaData = _lmb.CreateStructureInitialisation( null, stmts );
			return _lmGvl.AddAnonVariableWithInitialValue( @"SymbolicVarsBase.OpcUaNodeMetaData", cmdMetaData );
		}

		private List<IAssignmentExpression> InitNodeMetadata( NodeMetadata nodeMetadata )
		{
			if ( nodeMetadata == null )
			{
				return new List<IAssignmentExpression>( 0 );
			}

			// description is always empty text and eventNotifier is always 0; the formatted
			// display and browse names are passed to the converter in their string form.
			return new List<IAssignmentExpression> {
				Assign( @"displayName", _opcUaTypeGen.ForLocalizedText( nodeMetadata.DisplayNameFormatted.ToString() ) ),
				Assign( @"browseName", _opcUaTypeGen.ForQualifiedName( nodeMetadata.BrowseNameFormatted.ToString() ) ),
				Assign( @"nodeClass", _opcUaTypeGen.ForNodeClass( (int)nodeMetadata.NodeClass ) ),
				Assign( @"referenceParent", _opcUaTypeGen.ForNodeId( nodeMetadata.ReferenceIdToParent ) ),
				Assign( @"typedefinition", _opcUaTypeGen.ForNodeId( nodeMetadata.TypeDefinitionId ) ),
				Assign( @"description", _opcUaTypeGen.ForLocalizedText( string.Empty ) ),
				Assign( @"eventNotifier", _lmb.CreateLiteralExpression( null, 0 ) )
			};
		}
		
		private void ST( string stSnippet )
		{
			_initCode.AddInitCodeStatement( stSnippet );
		}

		/// <summary>
		/// Builds member := value, used as one element of a structure initialisation.
		/// </summary>
		internal IAssignmentExpression Assign( string structMember, IExpression value )
		{
			return _lmb.CreateAssignmentExpression( null, _lmb.CreateVariableExpression( null, structMember ), value );
		}

		private const int c_WellKnownDataTypeMeta = 0;
		private readonly ILanguageModelBuilder _lmb;
		private readonly ILmIecVarAccessDeclarations _lmGvl;
		private readonly IInitCodeStatementCreator _initCode;
		private readonly IOpcUaTypeToIecLmConverter _opcUaTypeGen;
	}
}
