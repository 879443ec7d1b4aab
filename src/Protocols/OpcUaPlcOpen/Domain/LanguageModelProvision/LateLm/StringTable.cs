/*
 * Collects distinct strings and returns expressions that address their slot in one STRING array
 * global variable. CreateLm then declares that array with the strings as initial values, in
 * first-use order.
 */
using System.Linq;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Utilities;
using System.Collections.Generic;
using System;
using ELREVIA.OpcUaDataModel.Domain.LanguageModelProvision;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.LateLm
{
    /// <summary>
    /// Creates a string table for several servers.
    /// </summary>
    public class StringTable : IStringTable
    {
        private readonly string _varName = "stringTable";
        private readonly LDictionary<string, int> _stringTableIndexLut = new LDictionary<string, int>();
        private readonly LList<string> _list = new LList<string>();
        private readonly IVariableDeclarationLm _lmGvl;
        private readonly ILanguageModelBuilder3 _lmb;


        public StringTable(ILanguageModelBuilder3 lmb, IVariableDeclarationLm lmGvl)
        {
            _lmGvl = lmGvl;
            _lmb = lmb;
        }

        public IExpression ReferenceToString(string value)
        {
            // A repeated string reuses its stored index, so each value occurs once in the table.
            if (!_stringTableIndexLut.TryGetValue(value, out var stringTableIndex))
            {
                _list.Add(value);
                // The value was not in the list, so IndexOf returns the slot just added, e.g. the
                // third distinct string gets 2.
                stringTableIndex = _list.IndexOf(value);
                _stringTableIndexLut[value] = stringTableIndex;
            }

            // Yields ADR(<gvl name>.stringTable[index]), pointing at the element that CreateLm
            // declares later.
            return _lmb.ParseExpression($"ADR({_lmGvl.Name}.{_varName}[{stringTableIndex}])");
        }

        /// <summary>
        /// Only strings referenced before this call are part of the declared array.
        /// </summary>
        internal void CreateLm()
        {
            List<IExpression> values = _list.Select(v =>
            {
                // Values are wrapped in single quotes, with '$' and quote characters escaped
                // so the literal keeps the original text.
                return _lmb.ParseExpression($"'{v.Replace("$", "$$").Replace("'", "$'")}'", false);
            }).ToList();

            _lmGvl.AddArrayTypeVariableWithInitialValues(_varName, "STRING", values);
        }
    }
}
