// Stand-in for the host: the IEC 61131-3 scanner, as far as telling identifiers from keywords and the rest.
using System;
using System.Collections.Generic;
using _3S.ElreVia.Controls.Controls;

namespace _3S.ElreVia.StandIn
{
    internal class Scanner : IScanner3
    {
        // Reserved words of IEC 61131-3 (keywords and elementary type names) are no identifiers.
        private static readonly HashSet<string> s_keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "ABSTRACT", "ACTION", "AND", "AND_THEN", "ARRAY", "AT", "BOOL", "BY", "BYTE", "CASE", "CLASS", "CONFIGURATION",
            "CONSTANT", "DATE", "DATE_AND_TIME", "DINT", "DO", "DT", "DWORD", "ELSE", "ELSIF", "END_ACTION", "END_CASE",
            "END_CLASS", "END_CONFIGURATION", "END_FOR", "END_FUNCTION", "END_FUNCTION_BLOCK", "END_IF", "END_INTERFACE",
            "END_METHOD", "END_PROGRAM", "END_PROPERTY", "END_REPEAT", "END_RESOURCE", "END_STRUCT", "END_TYPE", "END_UNION",
            "END_VAR", "END_WHILE", "EXIT", "EXTENDS", "FALSE", "FINAL", "FOR", "FUNCTION", "FUNCTION_BLOCK", "IF",
            "IMPLEMENTS", "INT", "INTERFACE", "INTERNAL", "JMP", "LDATE", "LDT", "LINT", "LREAL", "LTIME", "LTOD", "LWORD",
            "METHOD", "MOD", "NOT", "OF", "OR", "OR_ELSE", "OVERLAP", "POINTER", "PRIVATE", "PROGRAM", "PROPERTY",
            "PROTECTED", "PUBLIC", "REAL", "REFERENCE", "REPEAT", "RESOURCE", "RETAIN", "PERSISTENT", "RETURN", "SINT",
            "STRING", "STRUCT", "SUPER", "THEN", "THIS", "TIME", "TIME_OF_DAY", "TO", "TOD", "TRUE", "TYPE", "UDINT",
            "UINT", "ULINT", "UNION", "UNTIL", "USINT", "VAR", "VAR_ACCESS", "VAR_CONFIG", "VAR_EXTERNAL", "VAR_GLOBAL",
            "VAR_IN_OUT", "VAR_INPUT", "VAR_INST", "VAR_OUTPUT", "VAR_STAT", "VAR_TEMP", "WHILE", "WORD", "WSTRING", "XOR",
        };

        private string _text = string.Empty;
        private int _position;

        public bool SupportUnicodeIdentifiers { get; set; }

        public void Initialize(string stText)
        {
            _text = stText ?? string.Empty;
            _position = 0;
        }

        // Reads the next token; its Right is the position just after it.
        public TokenType GetNext(ref IToken token)
        {
            while (_position < _text.Length && char.IsWhiteSpace(_text[_position]))
            {
                _position++;
            }
            int start = _position;
            TokenType type;
            if (_position >= _text.Length)
            {
                type = TokenType.EndOfText;
            }
            else if (IsIdentifierStart(_text[_position]))
            {
                while (_position < _text.Length && IsIdentifierPart(_text[_position]))
                {
                    _position++;
                }
                type = s_keywords.Contains(_text.Substring(start, _position - start)) ? TokenType.Keyword : TokenType.pou_Identifier;
            }
            else if (char.IsDigit(_text[_position]))
            {
                while (_position < _text.Length && (char.IsLetterOrDigit(_text[_position]) || _text[_position] == '_' || _text[_position] == '#'))
                {
                    _position++;
                }
                type = TokenType.Number;
            }
            else
            {
                // Comments and strings are not recognised here: each of these characters is its
                // own Other token, so words inside (* ... *) come back as identifiers.
                _position++;
                type = TokenType.Other;
            }
            var result = token as Token ?? new Token();
            result.Right = _position;
            token = result;
            return type;
        }

        private bool IsIdentifierStart(char c)
        {
            return c == '_' || IsAsciiLetter(c) || (SupportUnicodeIdentifiers && char.IsLetter(c));
        }

        private bool IsIdentifierPart(char c)
        {
            return IsIdentifierStart(c) || (c >= '0' && c <= '9') || (SupportUnicodeIdentifiers && char.IsLetterOrDigit(c));
        }

        private static bool IsAsciiLetter(char c)
        {
            return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z');
        }
    }
}
