// Stand-in for the host: the language model's types and a parser for IEC type text.
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.LanguageModelManager.InternalInterfaces;

namespace _3S.ElreVia.StandIn
{
    internal abstract class LanguageModelType : _IType
    {
        public abstract TypeClass Class { get; }

        public virtual ICompiledType DeRefType => this;

        public int Size(IScope5 scope)
        {
            return StorageSize.Of(this, null);
        }
    }

    internal class SimpleType : LanguageModelType
    {
        public SimpleType(TypeClass typeClass)
        {
            TypeClass = typeClass;
        }

        public TypeClass TypeClass { get; }

        public override TypeClass Class => TypeClass;

        public override string ToString()
        {
            return TypeParser.NameOf(TypeClass);
        }
    }

    // STRING(n) and WSTRING(n); without a length the IEC default of 80 characters.
    internal class StringType : LanguageModelType
    {
        public const int DefaultLength = 80;

        public StringType(bool bWide, LanguageModelExpression length)
        {
            IsWide = bWide;
            Length = length;
        }

        public bool IsWide { get; }

        public LanguageModelExpression Length { get; }

        public override TypeClass Class => IsWide ? TypeClass.WSTRING : TypeClass.STRING;

        public int Characters => Length == null ? DefaultLength : (int)(Length.Literal(null)?.SignedLong ?? DefaultLength);

        public override string ToString()
        {
            string stName = IsWide ? "WSTRING" : "STRING";
            return Length == null ? stName : stName + "(" + Length + ")";
        }
    }

    internal class ArrayDimension : _IArrayDimension
    {
        public ArrayDimension(_IExpression lowerBorder, _IExpression upperBorder)
        {
            _LowerBorder = lowerBorder;
            _UpperBorder = upperBorder;
        }

        public _IExpression _LowerBorder { get; }

        public _IExpression _UpperBorder { get; }

        public IExpression LowerBorder => _LowerBorder;

        public IExpression UpperBorder => _UpperBorder;

        public override string ToString()
        {
            return _LowerBorder + ".." + _UpperBorder;
        }
    }

    internal class ArrayType : LanguageModelType, _IArrayType
    {
        private readonly List<_IArrayDimension> _dimensions = new List<_IArrayDimension>();

        public override TypeClass Class => TypeClass.ARRAY;

        public _IType _Base { get; set; }

        public IType Base => _Base;

        public IEnumerable<_IArrayDimension> _Dimensions => _dimensions;

        public IArrayDimension[] Dimensions => _dimensions.ToArray<IArrayDimension>();

        public void AddDimension(_IExpression lowerBorder, _IExpression upperBorder)
        {
            _dimensions.Add(new ArrayDimension(lowerBorder, upperBorder));
        }

        public override string ToString()
        {
            return "ARRAY[" + string.Join(", ", _dimensions) + "] OF " + _Base;
        }
    }

    // INT(0..100): a range of an integer type.
    internal class SubrangeType : LanguageModelType, _ISubrangeType
    {
        public SubrangeType(ICompiledType baseType, LanguageModelExpression lowerBorder, LanguageModelExpression upperBorder)
        {
            _Base = baseType;
            LowerBorder = lowerBorder;
            UpperBorder = upperBorder;
        }

        public override TypeClass Class => TypeClass.SUBRANGE;

        public ICompiledType _Base { get; }

        public IType BaseType => _Base;

        public LanguageModelExpression LowerBorder { get; }

        public LanguageModelExpression UpperBorder { get; }

        public override string ToString()
        {
            return _Base + "(" + LowerBorder + ".." + UpperBorder + ")";
        }
    }

    // The type of an enumeration's values: named after the enumeration, stored as its base type.
    internal class EnumType : LanguageModelType, _IEnumType
    {
        public EnumType(string stName, ICompiledType baseType)
        {
            Name = stName;
            _Base = baseType;
        }

        public string Name { get; }

        public override TypeClass Class => TypeClass.ENUM;

        public ICompiledType _Base { get; }

        public IType BaseType => _Base;

        public override string ToString()
        {
            return Name;
        }
    }

    // A type named by a POU or DUT (structure, function block, enumeration); Signature is set once the
    // name is resolved in a precompile set.
    internal class UserdefType : LanguageModelType, IUserdefType2
    {
        public UserdefType(string stName)
        {
            NameExpression = new IdentifierExpression(stName);
        }

        public override TypeClass Class => TypeClass.USERDEF;

        public IExpression NameExpression { get; }

        public PrecompileSignature Signature { get; set; }

        public int SignatureId => Signature?.Id ?? -1;

        public override string ToString()
        {
            return NameExpression.ToString();
        }
    }

    // POINTER TO T and REFERENCE TO T.
    internal class PointerType : LanguageModelType
    {
        public PointerType(bool bReference, ICompiledType baseType)
        {
            IsReference = bReference;
            Base = baseType;
        }

        public bool IsReference { get; }

        public ICompiledType Base { get; }

        public override TypeClass Class => IsReference ? TypeClass.REFERENCE : TypeClass.POINTER;

        public override ICompiledType DeRefType => IsReference ? Base : this;

        public override string ToString()
        {
            return (IsReference ? "REFERENCE TO " : "POINTER TO ") + Base;
        }
    }

    // Parses IEC type text: INT, STRING(80), WSTRING, ARRAY[0..9, 1..2] OF REAL, INT(0..10), POINTER TO T,
    // REFERENCE TO T, and names of user-defined types.
    internal class TypeParser
    {
        private static readonly Dictionary<string, TypeClass> s_elementary = new Dictionary<string, TypeClass>(StringComparer.OrdinalIgnoreCase)
        {
            { "BOOL", TypeClass.BOOL }, { "BYTE", TypeClass.BYTE }, { "WORD", TypeClass.WORD }, { "DWORD", TypeClass.DWORD },
            { "LWORD", TypeClass.LWORD }, { "SINT", TypeClass.SINT }, { "INT", TypeClass.INT }, { "DINT", TypeClass.DINT },
            { "LINT", TypeClass.LINT }, { "USINT", TypeClass.USINT }, { "UINT", TypeClass.UINT }, { "UDINT", TypeClass.UDINT },
            { "ULINT", TypeClass.ULINT }, { "REAL", TypeClass.REAL }, { "LREAL", TypeClass.LREAL }, { "TIME", TypeClass.TIME },
            { "DATE", TypeClass.DATE }, { "DT", TypeClass.DT }, { "DATE_AND_TIME", TypeClass.DT }, { "TOD", TypeClass.TOD },
            { "TIME_OF_DAY", TypeClass.TOD }, { "LTIME", TypeClass.LTIME },
        };

        private readonly string _text;
        private int _position;

        private TypeParser(string stText)
        {
            _text = stText;
        }

        // The IEC name of an elementary type class (the enumeration's aliases would print other spellings).
        public static string NameOf(TypeClass typeClass)
        {
            return s_elementary.Where(pair => pair.Value == typeClass).Select(pair => pair.Key).FirstOrDefault() ?? typeClass.ToString();
        }

        public static bool IsElementary(string stName)
        {
            return s_elementary.ContainsKey(stName) || IsStringName(stName);
        }

        public static LanguageModelType Parse(string stText)
        {
            var parser = new TypeParser(stText ?? string.Empty);
            LanguageModelType type = parser.ParseType();
            parser.SkipBlanks();
            if (parser._position < parser._text.Length)
            {
                throw parser.Error();
            }
            return type;
        }

        private LanguageModelType ParseType()
        {
            string stWord = ReadName();
            if (stWord.Equals("ARRAY", StringComparison.OrdinalIgnoreCase))
            {
                return ParseArray();
            }
            if (stWord.Equals("POINTER", StringComparison.OrdinalIgnoreCase) || stWord.Equals("REFERENCE", StringComparison.OrdinalIgnoreCase))
            {
                Expect("TO");
                return new PointerType(stWord.Equals("REFERENCE", StringComparison.OrdinalIgnoreCase), ParseType());
            }
            if (IsStringName(stWord))
            {
                return new StringType(stWord.Equals("WSTRING", StringComparison.OrdinalIgnoreCase), ReadStringLength());
            }
            if (s_elementary.TryGetValue(stWord, out TypeClass typeClass))
            {
                var simple = new SimpleType(typeClass);
                if (TryRead("("))
                {
                    LanguageModelExpression lower = ReadExpression("..");
                    Expect("..");
                    LanguageModelExpression upper = ReadExpression(")");
                    Expect(")");
                    return new SubrangeType(simple, lower, upper);
                }
                return simple;
            }
            return new UserdefType(stWord);
        }

        private LanguageModelType ParseArray()
        {
            var array = new ArrayType();
            Expect("[");
            do
            {
                LanguageModelExpression lower = ReadExpression("..");
                Expect("..");
                LanguageModelExpression upper = ReadExpression(",]");
                array.AddDimension(lower, upper);
            }
            while (TryRead(","));
            Expect("]");
            Expect("OF");
            array._Base = ParseType();
            return array;
        }

        private static bool IsStringName(string stName)
        {
            return stName.Equals("STRING", StringComparison.OrdinalIgnoreCase) || stName.Equals("WSTRING", StringComparison.OrdinalIgnoreCase);
        }

        private LanguageModelExpression ReadStringLength()
        {
            SkipBlanks();
            if (TryRead("("))
            {
                LanguageModelExpression length = ReadExpression(")");
                Expect(")");
                return length;
            }
            if (TryRead("["))
            {
                LanguageModelExpression length = ReadExpression("]");
                Expect("]");
                return length;
            }
            return null;
        }

        // Reads the text up to one of the stop characters (or up to ".." when the stop is "..").
        private LanguageModelExpression ReadExpression(string stStop)
        {
            SkipBlanks();
            int start = _position;
            while (_position < _text.Length)
            {
                if (stStop == ".." ? string.CompareOrdinal(_text, _position, "..", 0, 2) == 0 : stStop.IndexOf(_text[_position]) >= 0)
                {
                    break;
                }
                _position++;
            }
            string stExpression = _text.Substring(start, _position - start).Trim();
            if (stExpression.Length == 0)
            {
                throw Error();
            }
            return LanguageModelExpression.Parse(stExpression);
        }

        // A name, possibly qualified with namespaces (Lib.T).
        private string ReadName()
        {
            SkipBlanks();
            int start = _position;
            while (_position < _text.Length && (char.IsLetterOrDigit(_text[_position]) || _text[_position] == '_'
                || (_text[_position] == '.' && _position + 1 < _text.Length && _text[_position + 1] != '.')))
            {
                _position++;
            }
            if (_position == start)
            {
                throw Error();
            }
            return _text.Substring(start, _position - start);
        }

        private bool TryRead(string stToken)
        {
            SkipBlanks();
            if (string.Compare(_text, _position, stToken, 0, stToken.Length, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return false;
            }
            // A word must not run on into a longer name.
            int end = _position + stToken.Length;
            if (char.IsLetter(stToken[0]) && end < _text.Length && (char.IsLetterOrDigit(_text[end]) || _text[end] == '_'))
            {
                return false;
            }
            _position = end;
            return true;
        }

        private void Expect(string stToken)
        {
            if (!TryRead(stToken))
            {
                throw Error();
            }
        }

        private void SkipBlanks()
        {
            while (_position < _text.Length && char.IsWhiteSpace(_text[_position]))
            {
                _position++;
            }
        }

        private FormatException Error()
        {
            return new FormatException("Invalid IEC type '" + _text + "' at position " + _position);
        }
    }
}
