// Stand-in for the host API namespace `_3S.ElreVia.Core.LanguageModel`, declared from the plug-in's calls.
using System;
using System.Collections.Generic;
using _3S.ElreVia.Core.LanguageModel.BasicLanguageModelElements;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.LanguageModelManager.InternalInterfaces;
using _3S.ElreVia.LanguageModelProvider.DataProvider;

namespace _3S.ElreVia.Core.LanguageModel
{
    // Types

    public interface IType
    {
        TypeClass Class { get; }
    }

    public interface ICompiledType : IType
    {
        ICompiledType DeRefType { get; }

        int Size(IScope5 scope);
    }

    public interface _IType : ICompiledType
    {
    }

    public interface IArrayDimension
    {
        IExpression LowerBorder { get; }

        IExpression UpperBorder { get; }
    }

    public interface _IArrayDimension : IArrayDimension
    {
        _IExpression _LowerBorder { get; }

        _IExpression _UpperBorder { get; }
    }

    public interface IArrayType : ICompiledType
    {
        IType Base { get; }

        IArrayDimension[] Dimensions { get; }
    }

    public interface IEnumType2 : ICompiledType
    {
        IType BaseType { get; }
    }

    public interface ISubrangeType2 : ICompiledType
    {
        IType BaseType { get; }
    }

    public interface IUserdefType : ICompiledType
    {
        int SignatureId { get; }
    }

    public interface IUserdefType2 : IUserdefType
    {
        IExpression NameExpression { get; }
    }

    public interface ITypeInfo
    {
        bool IsString(TypeClass typeClass);
    }

    public interface ITypeInfo4 : ITypeInfo
    {
    }

    // The class of a type. Differently spelled members that name the same class are aliases.
    public enum TypeClass
    {
        BOOL,
        BYTE,
        WORD,
        DWORD,
        LWORD,
        SINT,
        INT,
        DINT,
        LINT,
        USINT,
        UINT,
        UDINT,
        ULINT,
        REAL,
        LREAL,
        STRING,
        WSTRING,
        TIME,
        DATE,
        DT,
        TOD,
        LTIME,
        SUBRANGE,
        ENUM,
        ARRAY,
        USERDEF,
        POINTER,
        REFERENCE,
        LONG,
        UNSIGNED_LONG,
        UNSIGNED_INTEGER,
        UNSIGNED_SHORT,
        ULTIME,
        UTIME,
        TIME_ISO_C,
        DWord = DWORD,
        LWord = LWORD,
        T_INT = INT,
        LInt = LINT,
        USInt = USINT,
        UDInt = UDINT,
        ULInt = ULINT,
        String = STRING,
        cString = STRING,
        WString = WSTRING,
        Subrange = SUBRANGE,
        Enum = ENUM,
        Array = ARRAY,
        Userdef = USERDEF,
        cUserDef = USERDEF,
    }

    // Expressions

    public interface IExpression
    {
    }

    public interface IExpression2 : IExpression
    {
    }

    public interface IExpression6 : IExpression2
    {
        IIdentifierInfo2 IdentifierInfo { get; }
    }

    public interface _IExpression : IExpression2
    {
        ILiteralValue Literal(IPrecompileScope scope);
    }

    public interface IAssignmentExpression : IExpression
    {
    }

    public interface IArrayInitialization : IExpression
    {
    }

    public interface IIdentifierInfo
    {
        ISignature Signature { get; }

        IVariable Variable { get; }

        IType Type { get; }

        IPrecompileScope Scope { get; }
    }

    public interface IIdentifierInfo2 : IIdentifierInfo
    {
        ISignature ContainingSignature { get; }
    }

    public interface ISourcePosition
    {
        long Position { get; }

        short PositionOffset { get; }

        short Length { get; }
    }

    // Signatures and variables

    public interface ISignature
    {
        string Name { get; }

        string OrgName { get; }

        Guid ObjectGuid { get; }

        Guid MessageGuid { get; }

        string LibraryPath { get; }

        Operator POUType { get; }

        int Size { get; }

        IVariable[] All { get; }

        IVariable this[string name] { get; }

        bool GetFlag(SignatureFlag flag);
    }

    public interface ISignature2 : ISignature
    {
        IExpression BaseExpression { get; }
    }

    public interface ISignature3 : ISignature2
    {
        uint ChecksumNoInit { get; }
    }

    public interface IVariable
    {
        string Name { get; }

        string OrgName { get; }

        IType Type { get; }

        ICompiledType CompiledType { get; }

        IExpression2 Initial { get; }

        IDirectAddress Address { get; }

        IDataLocation DataLocation { get; }

        ISourcePosition SourcePosition { get; }

        // True if the variable has any of the flags in the mask.
        bool HasFlag(VarFlag flag);

        bool HasAttribute(CompileAttributes attribute);
    }

    public interface IVariable5 : IVariable
    {
        string Comment { get; }
    }

    public interface _IVariable : IVariable5
    {
    }

    public interface IDirectAddress
    {
        bool Incomplete { get; }
    }

    public interface IDataLocation
    {
        int Offset { get; }
    }

    // Spellings that name the same POU kind are aliases.
    public enum Operator
    {
        PROGRAM,
        FUNCTION_BLOCK,
        tokFUNCTION,
        c_Method,
        STRUCT,
        pou_WStringLiteral,
        GVL,
        CLUTTER_GROUP,
        RESOURCE,
        CONFIGURATION,
        PRG = PROGRAM,
        Program = PROGRAM,
        c_Program = PROGRAM,
        pou_Program = PROGRAM,
        FuncBlock = FUNCTION_BLOCK,
        FunctionBlock = FUNCTION_BLOCK,
        c_FB = FUNCTION_BLOCK,
        pou_BitNegation = FUNCTION_BLOCK,
        cBOF = tokFUNCTION,
        Struct = STRUCT,
        Structure = STRUCT,
        DataUnit = STRUCT,
        pou_CalendarDates = STRUCT,
        GlobalVariableList = GVL,
        Runnable = GVL,
        pou_Mod = GVL,
    }

    // Spellings that name the same flag are aliases. EXCEPTION marks a structure (the plug-in expands
    // STRUCT signatures that carry it); the plug-in reads Struct through _ISignature.HasFlag as "is an
    // enumeration" (IecTypeInfo's bIsEnum), so Struct names the Enum flag.
    [Flags]
    public enum SignatureFlag
    {
        c_None = 0,
        EXCEPTION = 1,
        UNION = 2,
        Alias = 4,
        Enum = 8,
        c_Internal = 16,
        pou_Struct = EXCEPTION,
        pou_Union = UNION,
        pou_Alias = Alias,
        Type = Alias,
        pou_Enum = Enum,
        Struct = Enum,
    }

    [Flags]
    public enum VarFlag : long
    {
        none = 0,
        VAR = 1L << 0,
        VAR_INPUT = 1L << 1,
        VAR_OUTPUT = 1L << 2,
        VAR_IN_OUT = 1L << 3,
        VAR_GLOBAL = 1L << 4,
        VAR_EXTERNAL = 1L << 5,
        VAR_RETAIN = 1L << 6,
        VAR_PERSISTENT = 1L << 7,
        VAR_ACCESS = 1L << 8,
        VAR_HIDE = 1L << 9,
        VAR_TRANSLATE = 1L << 10,
        VAR_OPERATOR = 1L << 11,
        VAR_CONTROLPARAMETER = 1L << 12,
        VAR_LINK = 1L << 13,
        VAR_BACKUP = 1L << 14,
        VAR_IMPL_BACKUP = 1L << 15,
        VAR_DISABLE = 1L << 16,
        VAR_RETAIN_ROM = 1L << 17,
        VAR_CONTEXT_WRITE = 1L << 18,
        VAR_PROTOTYPE = 1L << 19,
        VAR_CONFIG_NOUSE = 1L << 20,
        VAR_FINAL = 1L << 21,
        VAR_NO_CO_NAME = 1L << 22,
        VAR_NOCYCLIC = 1L << 23,
        TABLE = 1L << 24,
        TABLECOLUMN = 1L << 25,
        STATICIO = 1L << 26,
        NODEOFFLINE = 1L << 27,
        NODEONLINE = 1L << 28,
        THISONLY = 1L << 29,
        UNCONVERTED = 1L << 30,
        COULD_BE_PROPERTY_ASSIGNMENT = 1L << 31,
        TEMPINIT = 1L << 32,
        VAR_STAT = 1L << 33,
        VAR_TEMP = 1L << 34,
        vfLocalVar = VAR,
        c_VarDecl_Local = VAR,
        c_VarInput = VAR_INPUT,
    }

    public enum CompileAttributes
    {
        ATTRIBUTE_PROPERTY,
        ATTRIBUTE_IMPLICIT_ENUM_TYPE,
        ATTRIBUTE_LINK_ALWAYS,
        ATTRIBUTE_SIGNATURE_FLAG,
        ATTRIBUTE_CALL_AFTER_INIT,
        ATTRIBUTE_NOASSIGN,
    }

    // The plug-in passes a raw mask.
    [Flags]
    public enum GUIHidingFlags : long
    {
    }

    // Precompile and compile sets, contexts and scopes

    public interface ILMPreCompileSet
    {
        Guid ApplicationGuid { get; }

        string LibraryPath { get; }

        IEnumerable<ISignature> SignatureSet { get; }

        ISignature GetSignature(string name);
    }

    public interface IPreCompileContext
    {
        Guid ApplicationGuid { get; }

        string LibraryPath { get; }

        ISignature GetSignature(Guid objectGuid);

        IEnumerable<IIdentifierInfo> GetIdentifierInfo(Guid applicationGuid, string expression);

        IPrecompileScope CreatePrecompileScope(Guid objectGuid);
    }

    public interface IPreCompileContext3 : IPreCompileContext
    {
    }

    public interface _IPreCompileContext : IPreCompileContext3
    {
        _ILibraryTable _GetLibraryTable(Guid applicationGuid);
    }

    public interface _ILibraryTable
    {
        string GetLocalLibraryNamespaceRecursive(_IPreCompileContext libraryContext, _IPreCompileContext applicationContext, Dictionary<_IPreCompileContext, _IPreCompileContext> visited);
    }

    public interface IPrecompileScope
    {
        IPrecompileScope NewLocalScope(ISignature signature);
    }

    public interface IPrecompileScope2 : IPrecompileScope
    {
        ISignature FindSignatureGlobal(IExpression name);
    }

    public interface IScope
    {
    }

    public interface IScope5 : IScope
    {
        ILMCompiledApplicationSet ApplicationContext { get; }
    }

    public interface ILMCompiledApplicationSet
    {
        bool IsDefined(string define);

        ISignature GetSignature(string name);

        ISignature GetSignature(Guid objectGuid);

        ISignature GetSignatureById(int signatureId);
    }

    public interface ILMCompiledApplicationTypification
    {
        IScope CreateGlobalScope();
    }

    // Language models and their builders

    public interface ILanguageModel
    {
        Guid ApplicationGuid { get; }

        Guid LanguageModelObject { get; }

        void AddPou(ILMPOU pou);

        void AddDataType(ILMDataType dataType);
    }

    public interface ILMPOU
    {
        string Name { get; }

        Guid POUGuid { get; }

        Guid ParentObjectGuid { get; set; }

        Guid MessageGuid { get; set; }

        Guid TaskReference { get; set; }

        int Slot { get; set; }

        ISequenceStatement Interface { get; set; }

        ISequenceStatement Body { get; set; }
    }

    public interface ILMDataType
    {
        ISequenceStatement Interface { get; set; }
    }

    public interface IStatement
    {
    }

    public interface IVariableDeclarationStatement : IStatement
    {
    }

    public interface IVariableDeclarationListStatement : IStatement
    {
    }

    public interface IPOUDeclarationStatement : IStatement
    {
        SignatureFlag Access { get; set; }

        void AddVariableDeclaration(VarFlag flag, string name, ICompiledType type, IExpression initialValue);
    }

    public interface _ISequenceStatement : ISequenceStatement
    {
        IList<IStatement> _StatementList { get; }
    }

    public interface ILanguageModelBuilder
    {
        ILanguageModel CreateLanguageModel(Guid applicationGuid, Guid deviceGuid, Guid objectGuid, string name);

        ICompiledType ParseType(string type);

        ICompiledType CreateSimpleType(TypeClass typeClass);

        IExpression ParseExpression(string expression);

        IExpression CreateLiteralExpression(ISourcePosition sp, long value);

        IExpression CreateLiteralExpression(ISourcePosition sp, int value);

        IExpression CreateVariableExpression(ISourcePosition sp, string name);

        IAssignmentExpression CreateAssignmentExpression(ISourcePosition sp, IExpression left, IExpression right);

        IExpression CreateStructureInitialisation(ISourcePosition sp, List<IAssignmentExpression> assignments);
    }

    public interface ILanguageModelBuilder3 : ILanguageModelBuilder
    {
        ILMPOU CreatePou(string name, Guid pouGuid);

        ILMDataType CreateDataType(string name, Guid dataTypeGuid);

        ISequenceStatement CreateSequenceStatement(ISourcePosition sp);

        IPOUDeclarationStatement CreatePOUDeclarationStatement(ISourcePosition sp, Operator pouType, string name);

        IPOUDeclarationStatement CreatePOUDeclarationStatement(ISourcePosition sp, Operator pouType, string name, ICompiledType returnType, List<IVariableDeclarationListStatement> declarations, List<IExpression> extends, List<IExpression> implements, SignatureFlag flags);

        IVariableDeclarationListStatement CreateVariableDeclarationListStatement(ISourcePosition sp, VarFlag flag, ISequenceStatement declarations);

        IVariableDeclarationStatement CreateVariableDeclarationStatement(ISourcePosition sp, string name, ICompiledType type, IExpression initialValue, IExpression address);

        IVariableDeclarationStatement CreateSimpleVariableDeclarationStatement(ISourcePosition sp, string name, ICompiledType type);

        // The plug-in passes null for the base type and the attributes.
        IStatement CreateStructDeclaration(ISourcePosition sp, string name, IExpression baseType, ISequenceStatement attributes, ISequenceStatement declarations);

        IStatement CreatePragmaAttributeStatement(ISourcePosition sp, string attribute, string value);

        IStatement CreatePragmaAttributeStatement(ISourcePosition sp, CompileAttributes attribute, string value);

        IStatement CreatePragmaStatement2(ISourcePosition sp, string pragma);

        IStatement ParseSTSnippet(string code);

        IExpression ParseExpression(string expression, bool resolve);

        IExpression CreateLiteralExpression(ISourcePosition sp, uint value);

        IExpression CreateLiteralExpression(ISourcePosition sp, string value);

        IArrayInitialization CreateArrayInitialisation(ISourcePosition sp, List<IExpression> elements);
    }

    public interface _ILanguageModelBuilder
    {
        _IArrayType CreateArrayType();
    }

    public interface ILanguageModelProvider : IObject
    {
        string GetLanguageModel();
    }

    public interface IStructuredLanguageModelProvider
    {
        ILanguageModel GetStructuredLanguageModel(ILanguageModelBuilder lmbuilder);
    }

    public interface ILanguageModelProviderWithDependencies
    {
        Guid[] ObjectsToUpdate { get; }
    }

    public interface IUniqueIdGenerator
    {
    }

    // Compile events

    public class CompileEventArgs : EventArgs
    {
        public CompileEventArgs(Guid applicationGuid)
        {
            ApplicationGuid = applicationGuid;
        }

        public Guid ApplicationGuid { get; }
    }

    public class AddLanguageModelEventArgs : EventArgs
    {
        public AddLanguageModelEventArgs(Guid applicationGuid)
        {
            ApplicationGuid = applicationGuid;
        }

        public Guid ApplicationGuid { get; }
    }

    public class AddLanguageModelEventArgs3 : AddLanguageModelEventArgs
    {
        public AddLanguageModelEventArgs3(Guid applicationGuid, ILanguageModelBuilder languageModelBuilder)
            : base(applicationGuid)
        {
            LanguageModelBuilder = languageModelBuilder;
        }

        public ILanguageModelBuilder LanguageModelBuilder { get; }

        public List<ILanguageModel> StructuredLanguageModelList { get; } = new List<ILanguageModel>();
    }

    // Collections

    public class LDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }

    public class LStack<T> : Stack<T>
    {
    }

    public class IntegerUnion
    {
        public long m_long;
    }
}
