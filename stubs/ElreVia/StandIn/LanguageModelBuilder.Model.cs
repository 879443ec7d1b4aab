// Stand-in for the host: the language models the builder records (POUs, data types, statements) and their IEC-like text.
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.LanguageModel.BasicLanguageModelElements;

namespace _3S.ElreVia.StandIn
{
    internal class LanguageModel : ILanguageModel
    {
        private readonly List<object> _elements = new List<object>();

        public LanguageModel(Guid applicationGuid, Guid objectGuid)
        {
            ApplicationGuid = applicationGuid;
            LanguageModelObject = objectGuid;
        }

        public Guid ApplicationGuid { get; }

        public Guid LanguageModelObject { get; }

        public IEnumerable<LanguageModelDataType> DataTypes => _elements.OfType<LanguageModelDataType>();

        public bool IsEmpty => _elements.Count == 0;

        public void AddPou(ILMPOU pou)
        {
            _elements.Add(pou);
        }

        public void AddDataType(ILMDataType dataType)
        {
            _elements.Add(dataType);
        }

        // The POUs and data types in the order they were added, a blank line between them.
        public override string ToString()
        {
            var lines = new List<string>();
            foreach (object element in _elements)
            {
                if (lines.Count > 0)
                {
                    lines.Add(string.Empty);
                }
                if (element is LanguageModelPou pou)
                {
                    pou.Write(lines);
                }
                else
                {
                    Statement.WriteAll(((ILMDataType)element).Interface, lines, string.Empty);
                }
            }
            return string.Join(Environment.NewLine, lines);
        }
    }

    internal class LanguageModelPou : ILMPOU
    {
        public LanguageModelPou(string stName, Guid pouGuid)
        {
            Name = stName;
            POUGuid = pouGuid;
        }

        public string Name { get; }

        public Guid POUGuid { get; }

        public Guid ParentObjectGuid { get; set; }

        public Guid MessageGuid { get; set; }

        public Guid TaskReference { get; set; }

        public int Slot { get; set; }

        public ISequenceStatement Interface { get; set; }

        public ISequenceStatement Body { get; set; }

        // The task that calls the POU (a comment), the interface (pragmas, the header with its declarations, more
        // declarations), the body, then the header's END_ keyword.
        public void Write(List<string> lines)
        {
            if (TaskReference != Guid.Empty)
            {
                string stTask = Host.Current.Objects.GetMetaObjectStub(Host.ProjectHandle, TaskReference)?.Name ?? TaskReference.ToString("B");
                lines.Add("(* called by task " + stTask + " in slot " + Slot + " *)");
            }
            Statement.WriteAll(Interface, lines, string.Empty);
            Statement.WriteAll(Body, lines, string.Empty);
            var declaration = (Interface as SequenceStatement)?.Statements.OfType<POUDeclarationStatement>().FirstOrDefault();
            if (declaration?.EndKeyword != null)
            {
                lines.Add(declaration.EndKeyword);
            }
        }
    }

    internal class LanguageModelDataType : ILMDataType
    {
        public LanguageModelDataType(Guid dataTypeGuid)
        {
            DataTypeGuid = dataTypeGuid;
        }

        public Guid DataTypeGuid { get; }

        public ISequenceStatement Interface { get; set; }
    }

    internal abstract class Statement : IStatement
    {
        public const string Indent = "    ";

        public abstract void Write(List<string> lines, string stIndent);

        // Nothing for a null statement.
        public static void WriteAll(IStatement statement, List<string> lines, string stIndent)
        {
            (statement as Statement)?.Write(lines, stIndent);
        }
    }

    internal class SequenceStatement : Statement, _ISequenceStatement
    {
        private readonly List<IStatement> _statements = new List<IStatement>();

        public IList<IStatement> _StatementList => _statements;

        public IEnumerable<IStatement> Statements => _statements;

        public void AddStatement(IStatement statement)
        {
            _statements.Add(statement);
        }

        public override void Write(List<string> lines, string stIndent)
        {
            foreach (IStatement statement in _statements)
            {
                WriteAll(statement, lines, stIndent);
            }
        }
    }

    // The header of a POU: PROGRAM, FUNCTION_BLOCK, FUNCTION, METHOD, a GVL; with its own declaration lists.
    internal class POUDeclarationStatement : Statement, IPOUDeclarationStatement
    {
        private readonly List<IVariableDeclarationListStatement> _declarations;
        private readonly List<IExpression> _extends;
        private readonly List<IExpression> _implements;

        public POUDeclarationStatement(Operator pouType, string stName, ICompiledType returnType, List<IVariableDeclarationListStatement> declarations,
            List<IExpression> extends, List<IExpression> implements, SignatureFlag flags)
        {
            PouType = pouType;
            Name = stName;
            ReturnType = returnType;
            _declarations = declarations ?? new List<IVariableDeclarationListStatement>();
            _extends = extends ?? new List<IExpression>();
            _implements = implements ?? new List<IExpression>();
            Access = flags;
        }

        public Operator PouType { get; }

        public string Name { get; }

        public ICompiledType ReturnType { get; }

        public SignatureFlag Access { get; set; }

        // A GVL has no END_ line.
        public string EndKeyword => PouType == Operator.GVL ? null : "END_" + Keyword;

        private string Keyword
        {
            get
            {
                switch (PouType)
                {
                    case Operator.PROGRAM:
                        return "PROGRAM";
                    case Operator.FUNCTION_BLOCK:
                        return "FUNCTION_BLOCK";
                    case Operator.tokFUNCTION:
                        return "FUNCTION";
                    case Operator.c_Method:
                        return "METHOD";
                    case Operator.STRUCT:
                        return "STRUCT";
                    default:
                        return PouType.ToString().ToUpperInvariant();
                }
            }
        }

        // Adds to the last declaration list of that kind, or to a new one.
        public void AddVariableDeclaration(VarFlag flag, string stName, ICompiledType type, IExpression initialValue)
        {
            var list = _declarations.OfType<VariableDeclarationListStatement>().LastOrDefault(candidate => candidate.Flag == flag);
            if (list == null)
            {
                list = new VariableDeclarationListStatement(flag, new SequenceStatement());
                _declarations.Add(list);
            }
            list.Declarations.AddStatement(new VariableDeclarationStatement(stName, type, initialValue, null));
        }

        public override void Write(List<string> lines, string stIndent)
        {
            if (PouType == Operator.GVL)
            {
                lines.Add(stIndent + "(* GVL " + Name + " *)");
            }
            else
            {
                string stHeader = Keyword + ((Access & SignatureFlag.c_Internal) != 0 ? " INTERNAL " : " ") + Name;
                if (_extends.Count > 0)
                {
                    stHeader += " EXTENDS " + string.Join(", ", _extends);
                }
                if (_implements.Count > 0)
                {
                    stHeader += " IMPLEMENTS " + string.Join(", ", _implements);
                }
                lines.Add(stIndent + stHeader + (ReturnType == null ? string.Empty : " : " + ReturnType));
            }
            foreach (IVariableDeclarationListStatement list in _declarations)
            {
                WriteAll(list, lines, stIndent);
            }
        }
    }

    // VAR_INPUT ... END_VAR; flags besides the kind follow the keyword (VAR RETAIN, VAR NOCYCLIC).
    internal class VariableDeclarationListStatement : Statement, IVariableDeclarationListStatement
    {
        private static readonly Dictionary<VarFlag, string> s_kinds = new Dictionary<VarFlag, string>
        {
            { VarFlag.VAR_INPUT, "VAR_INPUT" }, { VarFlag.VAR_OUTPUT, "VAR_OUTPUT" }, { VarFlag.VAR_IN_OUT, "VAR_IN_OUT" },
            { VarFlag.VAR_GLOBAL, "VAR_GLOBAL" }, { VarFlag.VAR_EXTERNAL, "VAR_EXTERNAL" }, { VarFlag.VAR_TEMP, "VAR_TEMP" },
            { VarFlag.VAR_STAT, "VAR_STAT" }, { VarFlag.VAR_ACCESS, "VAR_ACCESS" },
        };

        public VariableDeclarationListStatement(VarFlag flag, ISequenceStatement declarations)
        {
            Flag = flag;
            Declarations = declarations ?? new SequenceStatement();
        }

        public VarFlag Flag { get; }

        public ISequenceStatement Declarations { get; }

        public override void Write(List<string> lines, string stIndent)
        {
            var words = new List<string> { s_kinds.Where(kind => (Flag & kind.Key) != 0).Select(kind => kind.Value).FirstOrDefault() ?? "VAR" };
            for (int nBit = 1; nBit < 64; nBit++)
            {
                var flag = (VarFlag)(1L << nBit);
                if ((Flag & flag) != 0 && !s_kinds.ContainsKey(flag) && Enum.IsDefined(typeof(VarFlag), flag))
                {
                    string stFlag = flag.ToString();
                    words.Add(stFlag.StartsWith("VAR_") ? stFlag.Substring(4) : stFlag);
                }
            }
            lines.Add(stIndent + string.Join(" ", words));
            WriteAll(Declarations, lines, stIndent + Indent);
            lines.Add(stIndent + "END_VAR");
        }
    }

    internal class VariableDeclarationStatement : Statement, IVariableDeclarationStatement
    {
        public VariableDeclarationStatement(string stName, ICompiledType type, IExpression initialValue, IExpression address)
        {
            Name = stName;
            Type = type;
            InitialValue = initialValue;
            Address = address;
        }

        public string Name { get; }

        public ICompiledType Type { get; }

        public IExpression InitialValue { get; }

        public IExpression Address { get; }

        public override void Write(List<string> lines, string stIndent)
        {
            lines.Add(stIndent + Name + (Address == null ? string.Empty : " AT " + Address) + " : " + (Type?.ToString() ?? "?")
                + (InitialValue == null ? string.Empty : " := " + InitialValue) + ";");
        }
    }

    internal class StructDeclarationStatement : Statement
    {
        public StructDeclarationStatement(string stName, IExpression baseType, ISequenceStatement attributes, ISequenceStatement declarations)
        {
            Name = stName;
            BaseType = baseType;
            Attributes = attributes;
            Declarations = declarations ?? new SequenceStatement();
        }

        public string Name { get; }

        public IExpression BaseType { get; }

        public ISequenceStatement Attributes { get; }

        public ISequenceStatement Declarations { get; }

        public IEnumerable<VariableDeclarationStatement> Members => (Declarations as SequenceStatement)?.Statements.OfType<VariableDeclarationStatement>() ?? Enumerable.Empty<VariableDeclarationStatement>();

        public override void Write(List<string> lines, string stIndent)
        {
            WriteAll(Attributes, lines, stIndent);
            lines.Add(stIndent + "TYPE " + Name + (BaseType == null ? string.Empty : " EXTENDS " + BaseType) + " :");
            lines.Add(stIndent + "STRUCT");
            WriteAll(Declarations, lines, stIndent + Indent);
            lines.Add(stIndent + "END_STRUCT");
            lines.Add(stIndent + "END_TYPE");
        }
    }

    // {text}: {attribute 'name' := 'value'}, {warning disable C0139}.
    internal class PragmaStatement : Statement
    {
        public PragmaStatement(string stText)
        {
            Text = stText;
        }

        public string Text { get; }

        public static PragmaStatement Attribute(string stName, string stValue)
        {
            return new PragmaStatement("attribute '" + stName + "'" + (string.IsNullOrEmpty(stValue) ? string.Empty : " := '" + stValue + "'"));
        }

        public override void Write(List<string> lines, string stIndent)
        {
            lines.Add(stIndent + "{" + Text + "}");
        }
    }

    // ST code the plug-in hands over as text: kept as it is, without blank lines and the indentation all its lines share
    // (a tab counts as 4 blanks).
    internal class CodeStatement : Statement
    {
        public CodeStatement(string stCode)
        {
            Code = stCode ?? string.Empty;
        }

        public string Code { get; }

        public override void Write(List<string> lines, string stIndent)
        {
            List<string> code = Code.Replace("\t", Indent).Split('\n').Select(line => line.TrimEnd()).Where(line => line.Length > 0).ToList();
            int nShared = code.Select(line => line.Length - line.TrimStart().Length).DefaultIfEmpty(0).Min();
            lines.AddRange(code.Select(line => stIndent + line.Substring(nShared)));
        }
    }
}
