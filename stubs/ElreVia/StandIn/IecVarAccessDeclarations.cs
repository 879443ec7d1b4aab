// Stand-in for the OPC UA symbol publishing and data model plug-ins: a GVL they generate into a language model through
// the language model builder, and the expressions its declarations are initialized with.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.LanguageModel.BasicLanguageModelElements;
using _3S.ElreVia.Utilities;
using ELREVIA.OpcUaDataModel.Domain.LanguageModelProvision;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess;

namespace _3S.ElreVia.StandIn
{
    internal class GeneratedGlobalVariableList : IVariableDeclarationLm
    {
        // Name-based GUIDs of the generated POUs are made in this namespace.
        public static readonly Guid PouNamespace = new Guid("{5B0E2C7A-3D41-4F1E-9A57-0C8E6D2B1F34}");

        private readonly ISequenceStatement _declarations;

        // The GVL is added to the language model; its messages are shown at the object of messageGuid.
        public GeneratedGlobalVariableList(ILanguageModel lm, ILanguageModelBuilder3 lmb, string stName, Guid messageGuid)
        {
            Name = stName;
            Builder = lmb;
            ILMPOU pou = CreatePou(lm, lmb, stName, messageGuid, messageGuid);
            pou.Interface.AddStatement(lmb.CreatePragmaAttributeStatement(null, "qualified_only", string.Empty));
            pou.Interface.AddStatement(lmb.CreatePragmaAttributeStatement(null, CompileAttributes.ATTRIBUTE_LINK_ALWAYS, string.Empty));
            pou.Interface.AddStatement(lmb.CreatePOUDeclarationStatement(null, Operator.GVL, stName));
            _declarations = lmb.CreateSequenceStatement(null);
            pou.Interface.AddStatement(lmb.CreateVariableDeclarationListStatement(null, VarFlag.VAR_GLOBAL, _declarations));
        }

        public string Name { get; }

        public ILanguageModelBuilder3 Builder { get; }

        // A POU added to the language model with an empty interface and body; its GUID is made from its name and ownerGuid.
        public static ILMPOU CreatePou(ILanguageModel lm, ILanguageModelBuilder3 lmb, string stName, Guid ownerGuid, Guid messageGuid)
        {
            ILMPOU pou = lmb.CreatePou(stName, GuidHelper.CreateNameBasedGuid(PouNamespace, ownerGuid, stName));
            pou.MessageGuid = messageGuid;
            lm.AddPou(pou);
            pou.Interface = lmb.CreateSequenceStatement(null);
            pou.Body = lmb.CreateSequenceStatement(null);
            return pou;
        }

        public void AddVariable(string stName, string stType)
        {
            AddVariableWithInitialValue(stName, stType, null);
        }

        public void AddVariableWithInitialValue(string stName, string stType, IExpression initialValue)
        {
            _declarations.AddStatement(Builder.CreateVariableDeclarationStatement(null, stName, Builder.ParseType(stType), initialValue, null));
        }

        // ARRAY[0..n-1] OF the element type, initialized with the values (ARRAY[0..0] without values when there are none).
        public void AddArrayTypeVariableWithInitialValues(string stName, string stElementType, List<IExpression> initialValues)
        {
            IExpression initialValue = initialValues.Count == 0 ? null : Builder.CreateArrayInitialisation(null, initialValues);
            AddVariableWithInitialValue(stName, "ARRAY[0.." + Math.Max(initialValues.Count - 1, 0) + "] OF " + stElementType, initialValue);
        }

        // A variable of this GVL, qualified with its name.
        public string Qualified(string stVariableName)
        {
            return Name + "." + stVariableName;
        }

        // An IEC identifier made from any text: each run of other characters becomes '_'.
        public static string Identifier(string stText)
        {
            return Regex.Replace(stText, "[^A-Za-z0-9]+", "_");
        }
    }

    // Expressions the generated declarations are initialized with.
    internal static class GeneratedExpressions
    {
        // (member := value, ...); members without a value are left out.
        public static IExpression Structure(this ILanguageModelBuilder lmb, params (string Member, IExpression Value)[] members)
        {
            return lmb.CreateStructureInitialisation(null, members
                .Where(member => member.Value != null)
                .Select(member => lmb.CreateAssignmentExpression(null, lmb.CreateVariableExpression(null, member.Member), member.Value))
                .ToList());
        }

        public static IExpression Number(this ILanguageModelBuilder lmb, long value)
        {
            return lmb.CreateLiteralExpression(null, value);
        }

        public static IExpression Text(this ILanguageModelBuilder3 lmb, string stValue)
        {
            return lmb.CreateLiteralExpression(null, stValue);
        }

        public static IExpression AddressOf(this ILanguageModelBuilder lmb, string stVariable)
        {
            return lmb.ParseExpression("ADR(" + stVariable + ")");
        }
    }

    // The GVL of a symbol set's variable access: the instance that serves the nodes, and what describes them.
    internal class IecVarAccessDeclarations : GeneratedGlobalVariableList, ILmIecVarAccessDeclarations
    {
        private int _anonymousCount;

        public IecVarAccessDeclarations(ILanguageModel lm, ILanguageModelBuilder3 lmb, string stName, Guid messageGuid)
            : base(lm, lmb, stName, messageGuid)
        {
        }

        public string IecVarAccessInstanceName => "_IecVarAccess";

        public string AddAnonVariableWithInitialValue(string stType, IExpression initialValue)
        {
            string stName = "_anonymous" + ++_anonymousCount;
            AddVariableWithInitialValue(stName, stType, initialValue);
            return stName;
        }
    }
}
