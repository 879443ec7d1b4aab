// Stand-in for the host: language model expressions (integer literals, identifiers, text) and literal values.
using System;
using System.Globalization;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.LanguageModelProvider.DataProvider;

namespace _3S.ElreVia.StandIn
{
    internal abstract class LanguageModelExpression : _IExpression
    {
        // The value of a constant integer expression; null when the expression is not one.
        public virtual ILiteralValue Literal(IPrecompileScope scope)
        {
            return null;
        }

        // An integer literal (5, -3, 16#FF, 2#1010_0101, INT#7) becomes a literal, a name an identifier,
        // everything else is kept as text.
        public static LanguageModelExpression Parse(string stText)
        {
            string stTrimmed = stText.Trim();
            if (TryParseInteger(stTrimmed, out long value))
            {
                return new LiteralExpression(value, stTrimmed);
            }
            if (IsName(stTrimmed))
            {
                return new IdentifierExpression(stTrimmed);
            }
            return new TextExpression(stTrimmed);
        }

        private static bool IsName(string stText)
        {
            if (stText.Length == 0 || !(char.IsLetter(stText[0]) || stText[0] == '_'))
            {
                return false;
            }
            foreach (char c in stText)
            {
                if (!(char.IsLetterOrDigit(c) || c == '_' || c == '.'))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool TryParseInteger(string stText, out long value)
        {
            value = 0;
            string stDigits = stText.Replace("_", string.Empty);
            bool bNegative = false;
            if (stDigits.StartsWith("-") || stDigits.StartsWith("+"))
            {
                bNegative = stDigits[0] == '-';
                stDigits = stDigits.Substring(1);
            }
            int numberBase = 10;
            int hash = stDigits.LastIndexOf('#');
            if (hash >= 0)
            {
                string stPrefix = stDigits.Substring(0, hash);
                stDigits = stDigits.Substring(hash + 1);
                // A type prefix (INT#5, or DINT#16#FF with a base) is skipped.
                int typeHash = stPrefix.IndexOf('#');
                string stBase = typeHash >= 0 ? stPrefix.Substring(typeHash + 1) : stPrefix;
                if (stBase == "2" || stBase == "8" || stBase == "16")
                {
                    numberBase = int.Parse(stBase, CultureInfo.InvariantCulture);
                }
                else if (typeHash >= 0 || !TypeParser.IsElementary(stBase))
                {
                    return false;
                }
                if (stDigits.StartsWith("-"))
                {
                    bNegative = !bNegative;
                    stDigits = stDigits.Substring(1);
                }
            }
            if (stDigits.Length == 0)
            {
                return false;
            }
            try
            {
                ulong magnitude = Convert.ToUInt64(stDigits, numberBase);
                value = bNegative ? -(long)magnitude : unchecked((long)magnitude);
                return numberBase != 10 || IsDecimal(stDigits);
            }
            catch (Exception exception) when (exception is FormatException || exception is OverflowException || exception is ArgumentException)
            {
                return false;
            }
        }

        private static bool IsDecimal(string stDigits)
        {
            foreach (char c in stDigits)
            {
                if (c < '0' || c > '9')
                {
                    return false;
                }
            }
            return true;
        }
    }

    internal class LiteralExpression : LanguageModelExpression
    {
        private readonly string _text;

        public LiteralExpression(long value, string stText = null)
        {
            Value = value;
            _text = stText ?? value.ToString(CultureInfo.InvariantCulture);
        }

        public long Value { get; }

        public override ILiteralValue Literal(IPrecompileScope scope)
        {
            return new LiteralValue(Value);
        }

        public override string ToString()
        {
            return _text;
        }
    }

    internal class IdentifierExpression : LanguageModelExpression
    {
        public IdentifierExpression(string stName)
        {
            Name = stName;
        }

        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }

    // Any other expression (a real or string literal, an initializer) as its text.
    internal class TextExpression : LanguageModelExpression
    {
        private readonly string _text;

        public TextExpression(string stText)
        {
            _text = stText;
        }

        public override string ToString()
        {
            return _text;
        }
    }

    internal class LiteralValue : ILiteralValue
    {
        public LiteralValue(long value)
        {
            SignedLong = value;
        }

        public long SignedLong { get; }
    }
}
