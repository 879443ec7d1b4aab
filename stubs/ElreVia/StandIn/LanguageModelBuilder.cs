// Stand-in for the host: the language model builder; it records what the plug-in creates (LanguageModelBuilder.Model.cs prints it).
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.LanguageModel.BasicLanguageModelElements;
using _3S.ElreVia.LanguageModelManager.InternalInterfaces;
using _3S.ElreVia.LanguageModelProvider.DataProvider;
using _3S.ElreVia.LanguageModelUtilities;

namespace _3S.ElreVia.StandIn
{
    internal class LanguageModelBuilder : ILanguageModelBuilder11, _ILanguageModelBuilder
    {
        public ILanguageModel CreateLanguageModel(Guid applicationGuid, Guid deviceGuid, Guid objectGuid, string stName)
        {
            return new LanguageModel(applicationGuid, objectGuid);
        }

        // Null for text that is no IEC type.
        public ICompiledType ParseType(string stType)
        {
            try
            {
                return TypeParser.Parse(stType);
            }
            catch (FormatException)
            {
                return null;
            }
        }

        public ICompiledType CreateSimpleType(TypeClass typeClass)
        {
            if (typeClass == TypeClass.STRING || typeClass == TypeClass.WSTRING)
            {
                return new StringType(typeClass == TypeClass.WSTRING, null);
            }
            return new SimpleType(typeClass);
        }

        public _IArrayType CreateArrayType()
        {
            return new ArrayType();
        }

        public IExpression ParseExpression(string stExpression)
        {
            return LanguageModelExpression.Parse(stExpression);
        }

        public IExpression ParseExpression(string stExpression, bool bResolve)
        {
            return LanguageModelExpression.Parse(stExpression);
        }

        public IExpression CreateLiteralExpression(ISourcePosition sp, long value)
        {
            return new LiteralExpression(value);
        }

        public IExpression CreateLiteralExpression(ISourcePosition sp, int value)
        {
            return new LiteralExpression(value);
        }

        public IExpression CreateLiteralExpression(ISourcePosition sp, uint value)
        {
            return new LiteralExpression(value);
        }

        // A STRING literal: quotes and dollars escaped with '$'.
        public IExpression CreateLiteralExpression(ISourcePosition sp, string value)
        {
            return new TextExpression("'" + (value ?? string.Empty).Replace("$", "$$").Replace("'", "$'") + "'");
        }

        public IExpression CreateVariableExpression(ISourcePosition sp, string stName)
        {
            return new IdentifierExpression(stName);
        }

        public IAssignmentExpression CreateAssignmentExpression(ISourcePosition sp, IExpression left, IExpression right)
        {
            return new AssignmentExpression(left, right);
        }

        public IExpression CreateStructureInitialisation(ISourcePosition sp, List<IAssignmentExpression> assignments)
        {
            return new InitialisationExpression("(", assignments, ")");
        }

        public IArrayInitialization CreateArrayInitialisation(ISourcePosition sp, List<IExpression> elements)
        {
            return new InitialisationExpression("[", elements, "]");
        }

        public ILMPOU CreatePou(string stName, Guid pouGuid)
        {
            return new LanguageModelPou(stName, pouGuid);
        }

        public ILMDataType CreateDataType(string stName, Guid dataTypeGuid)
        {
            return new LanguageModelDataType(dataTypeGuid);
        }

        public ISequenceStatement CreateSequenceStatement(ISourcePosition sp)
        {
            return new SequenceStatement();
        }

        public IPOUDeclarationStatement CreatePOUDeclarationStatement(ISourcePosition sp, Operator pouType, string stName)
        {
            return new POUDeclarationStatement(pouType, stName, null, null, null, null, SignatureFlag.c_None);
        }

        public IPOUDeclarationStatement CreatePOUDeclarationStatement(ISourcePosition sp, Operator pouType, string stName, ICompiledType returnType, List<IVariableDeclarationListStatement> declarations, List<IExpression> extends, List<IExpression> implements, SignatureFlag flags)
        {
            return new POUDeclarationStatement(pouType, stName, returnType, declarations, extends, implements, flags);
        }

        public IVariableDeclarationListStatement CreateVariableDeclarationListStatement(ISourcePosition sp, VarFlag flag, ISequenceStatement declarations)
        {
            return new VariableDeclarationListStatement(flag, declarations);
        }

        public IVariableDeclarationStatement CreateVariableDeclarationStatement(ISourcePosition sp, string stName, ICompiledType type, IExpression initialValue, IExpression address)
        {
            return new VariableDeclarationStatement(stName, type, initialValue, address);
        }

        public IVariableDeclarationStatement CreateSimpleVariableDeclarationStatement(ISourcePosition sp, string stName, ICompiledType type)
        {
            return new VariableDeclarationStatement(stName, type, null, null);
        }

        public IStatement CreateStructDeclaration(ISourcePosition sp, string stName, IExpression baseType, ISequenceStatement attributes, ISequenceStatement declarations)
        {
            return new StructDeclarationStatement(stName, baseType, attributes, declarations);
        }

        public IStatement CreatePragmaAttributeStatement(ISourcePosition sp, string stAttribute, string stValue)
        {
            return PragmaStatement.Attribute(stAttribute, stValue);
        }

        // ATTRIBUTE_LINK_ALWAYS is {attribute 'linkalways'}.
        public IStatement CreatePragmaAttributeStatement(ISourcePosition sp, CompileAttributes attribute, string stValue)
        {
            return PragmaStatement.Attribute(attribute.ToString().Substring("ATTRIBUTE_".Length).Replace("_", string.Empty).ToLowerInvariant(), stValue);
        }

        public IStatement CreatePragmaStatement2(ISourcePosition sp, string stPragma)
        {
            return new PragmaStatement(stPragma);
        }

        public IStatement ParseSTSnippet(string stCode)
        {
            return new CodeStatement(stCode);
        }

        public ISourcePosition CreateSourcePosition(int nProjectHandle, Guid objectGuid, long nPosition, int nPositionOffset, int nLength)
        {
            return new SourcePosition(nPosition, (short)nPositionOffset, (short)nLength);
        }
    }

    // A position in an object (the host's own cross references start at the object's beginning).
    internal class SourcePosition : ISourcePosition
    {
        public SourcePosition(long nPosition, short nPositionOffset, short nLength)
        {
            Position = nPosition;
            PositionOffset = nPositionOffset;
            Length = nLength;
        }

        public long Position { get; }

        public short PositionOffset { get; }

        public short Length { get; }
    }

    // left := right, as in a structure initialisation.
    internal class AssignmentExpression : LanguageModelExpression, IAssignmentExpression
    {
        public AssignmentExpression(IExpression left, IExpression right)
        {
            Left = left;
            Right = right;
        }

        public IExpression Left { get; }

        public IExpression Right { get; }

        public override string ToString()
        {
            return Left + " := " + Right;
        }
    }

    // (a := 1, b := 2) for a structure, [x, y] for an array.
    internal class InitialisationExpression : LanguageModelExpression, IArrayInitialization
    {
        private readonly string _stOpen;
        private readonly string _stClose;

        public InitialisationExpression(string stOpen, IEnumerable<IExpression> elements, string stClose)
        {
            _stOpen = stOpen;
            Elements = (elements ?? Enumerable.Empty<IExpression>()).ToList();
            _stClose = stClose;
        }

        public IList<IExpression> Elements { get; }

        public override string ToString()
        {
            return _stOpen + string.Join(", ", Elements) + _stClose;
        }
    }
}
