/*
 * Builds, through the language-model builder, a function block that describes the published
 * variables of one data set, plus two methods whose parent is that block. The variable
 * descriptions are flattened depth-first, with branch entries expanded into their element
 * accesses, into a local array of index structures. An Init method marked to run after
 * initialisation stores the array's address, its element count and a version taken from the
 * constructor's timestamp, then calls the base Init. A PrepareValues method sets each element's
 * pValue to the address of its variable. Both walks must visit the leaves in the same order so
 * that array positions and variables line up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.LanguageModelManager.InternalInterfaces;
using GuidHelper = _3S.ElreVia.Utilities.GuidHelper;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Domain.LanguageModelProvision.Precompile
{
    class DataSetCreator
    {
        private readonly ILanguageModel _lm;
        private readonly ILanguageModelBuilder3 _lmb;
        private readonly string _dataSetName;
        private readonly DateTime _version;

        /// <summary>
        /// Name of the index array that is shared by the declaration, the Init snippet and the
        /// PrepareValues snippets, so all three stay consistent only through this constant.
        /// </summary>
        private const string c_DataSetDescrVarName = "_aIndex";


        public DataSetCreator(ILanguageModel lm, ILanguageModelBuilder3 lmb, string dataSetName, DateTime version)
        {
            _lm = lm;
            _lmb = lmb;
            _dataSetName = dataSetName;
            _version = version;
        }

        /// <summary>
        /// Creates a new LM POU which describes the data set of published variables
        /// </summary>
        /// <param name="variableDescriptions"></param>
        internal ILMPOU CreateDataSetPOU(IEnumerable<VarDescription> variableDescriptions)
        {
            // The declaration has to exist before the function block is built from it, and both
            // methods need the block's Guid as their parent.
            var varDeclList = CreateDataSetDecl(variableDescriptions);

            var dataSetPou = CreateFunctionBlock(varDeclList);
            AddCallAfterInitMethod(dataSetPou.POUGuid);
            AddPrepareValuesMethod(dataSetPou.POUGuid, variableDescriptions);

            return dataSetPou;
        }

        private IVariableDeclarationListStatement CreateDataSetDecl(IEnumerable<VarDescription> variableDescriptions)
        {
            var dataSetElemInits = new List<IExpression>();
            // Fills the list depth-first, one element per leaf description.
            InitDataSetElements(variableDescriptions, dataSetElemInits);

            IArrayInitialization dataSetInit = _lmb.CreateArrayInitialisation(null, dataSetElemInits);
            // The upper bound is Count-1, so three leaf descriptions give ARRAY[0..2] OF
            // UADP.Index.
            IVariableDeclarationStatement varDecl = _lmb.CreateVariableDeclarationStatement(null, 
                c_DataSetDescrVarName, _lmb.ParseType(string.Format("ARRAY[0..{0}] OF UADP.Index", dataSetElemInits.Count-1)), dataSetInit, null);

            var descriptionList = _lmb.CreateSequenceStatement(null);
            descriptionList.AddStatement(varDecl);
            // Wrapped as a local declaration list so that CreateFunctionBlock can pass it into the
            // FB's POU declaration.
            return _lmb.CreateVariableDeclarationListStatement(null, VarFlag.c_VarDecl_Local, descriptionList);
        }


        private void InitDataSetElements(IEnumerable<VarDescription> variableDescriptions, IList<IExpression> dataSetElemInits)
        {
            foreach (var varDesc in variableDescriptions)
            {
                // A branch contributes no element of its own; its ElementAccesses are inlined at
                // this position, recursively.
                var branch = varDesc as BranchVarDescription;
                if (branch != null)
                {
                    InitDataSetElements(branch.ElementAccesses, dataSetElemInits);
                    continue;
                }

                List<IAssignmentExpression> elemInitMembers = new List<IAssignmentExpression>()
                {
                    Assign("eType", _lmb.CreateLiteralExpression(null, (int) varDesc.IecTypeClass))
                };

                // udiSize is written only for positive sizes; zero or negative sizes leave the
                // member at its declared default.
                if (varDesc.Size > 0)
                    elemInitMembers.Add(Assign("udiSize", _lmb.CreateLiteralExpression(null, varDesc.Size)));

                dataSetElemInits.Add(_lmb.CreateStructureInitialisation(null, elemInitMembers));
            }
        }

        private void AddPrepareValuesMethod(Guid parentGuid, IEnumerable<VarDescription> variableDescriptions)
        {
            var cName = "PrepareValues";
            // The Guid is name-based on the namespace base Guid, the language model object and the
            // method name, so equal inputs always give the same Guid.
            var pou = _lmb.CreatePou(cName, GuidHelper.CreateNameBasedGuid(LanguageModelProvisionService.LanguageModelNamespaceBaseGuid, _lm.LanguageModelObject, cName));
            pou.Interface = _lmb.CreateSequenceStatement(null);
            // Internal method returning UADP.ERROR, with no parameters and no local declarations.
            pou.Interface.AddStatement(_lmb.CreatePOUDeclarationStatement(null, Operator.c_Method, cName, _lmb.ParseType("UADP.ERROR"), null, null, null, SignatureFlag.c_Internal));
            pou.Body = _lmb.CreateSequenceStatement(null);
            // The cast requires the new body to implement _ISequenceStatement;
            // PrepareDataSetElements reads its statement list to compute indices.
            PrepareDataSetElements(variableDescriptions, (_ISequenceStatement)pou.Body);
            pou.ParentObjectGuid = parentGuid;
            _lm.AddPou(pou);
        }

        private void PrepareDataSetElements(IEnumerable<VarDescription> variableDescriptions, _ISequenceStatement seq)
        {
            foreach (var varDesc in variableDescriptions)
            {
                var branch = varDesc as BranchVarDescription;
                if (branch != null)
                {
                    PrepareDataSetElements(branch.ElementAccesses, seq);
                    continue;
                }

                // The index is the number of statements already in the body. The body starts empty
                // and each leaf adds exactly one statement, so the nth leaf gets index n, matching
                // InitDataSetElements. For example, a, branch{b, c} gives pValue := ADR(a) at 0,
                // ADR(b) at 1 and ADR(c) at 2.
                int iLastValue = seq._StatementList.Count;
                seq.AddStatement(_lmb.ParseSTSnippet($"{c_DataSetDescrVarName}[{iLastValue}].pValue := ADR({varDesc.VariablePath});"));
            }
        }

        private void AddCallAfterInitMethod(Guid parentGuid)
        {
            var cName = "Init";

            var pou = _lmb.CreatePou(cName, GuidHelper.CreateNameBasedGuid(LanguageModelProvisionService.LanguageModelNamespaceBaseGuid, _lm.LanguageModelObject, cName));
            pou.Interface = _lmb.CreateSequenceStatement(null);
            // The call-after-init attribute has the method run after the instance is initialised.
            pou.Interface.AddStatement(_lmb.CreatePragmaAttributeStatement(null, CompileAttributes.ATTRIBUTE_CALL_AFTER_INIT, string.Empty));
            var interfaceStatement = _lmb.CreatePOUDeclarationStatement(null, Operator.c_Method, cName);
            interfaceStatement.Access = SignatureFlag.c_Internal; // too avoid symbol publishing
            pou.Interface.AddStatement(interfaceStatement);
            pou.Body = _lmb.CreateSequenceStatement(null);

            // The element count is the total array size divided by the element size, for example 3
            // for ARRAY[0..2]. The version uses the timestamp down to the minute with seconds
            // fixed at 00, and both major and minor versions get the same value.
            pou.Body.AddStatement(_lmb.ParseSTSnippet(
                $@"
                    _pIndex := ADR({c_DataSetDescrVarName});
                    _udiIndexSize := SIZEOF({c_DataSetDescrVarName}) / SIZEOF(UADP.Index);

                    // the version of the data set
                    _Version.udiMajorVersion := UADP.DT_TO_UAVersionTime(DT#{_version.Year}-{_version.Month}-{_version.Day}-{_version.Hour}:{_version.Minute}:00);
                    _Version.udiMinorVersion := _Version.udiMajorVersion;
                    SUPER^.Init();
                    "));

            pou.ParentObjectGuid = parentGuid;
            _lm.AddPou(pou);
        }

        private ILMPOU CreateFunctionBlock(IVariableDeclarationListStatement varDeclList)
        {
            // The block is named after the data set name, which also seeds its name-based Guid.
            var cName = _dataSetName;

            var fb = _lmb.CreatePou(cName, GuidHelper.CreateNameBasedGuid(LanguageModelProvisionService.LanguageModelNamespaceBaseGuid, _lm.LanguageModelObject, cName));
            fb.Interface = _lmb.CreateSequenceStatement(null);
            fb.Interface.AddStatement(_lmb.CreatePragmaAttributeStatement(null, CompileAttributes.ATTRIBUTE_NOASSIGN, string.Empty));
            fb.Interface.AddStatement(_lmb.CreatePragmaAttributeStatement(null, CompileAttributes.ATTRIBUTE_CALL_AFTER_INIT, string.Empty));
            // Declares a function block whose only declared list is the index array and which
            // names UADP.DataSet as its base; the SUPER^ calls below depend on that base.
            var interfaceStatement = _lmb.CreatePOUDeclarationStatement(null, Operator.c_FB, fb.Name, null, new List<IVariableDeclarationListStatement> { varDeclList}, new List<IExpression> { _lmb.ParseExpression("UADP.DataSet") }, null, SignatureFlag.c_None);
            fb.Interface.AddStatement(interfaceStatement);
            fb.Body = _lmb.CreateSequenceStatement(null);
            // The body only forwards each call to the base body.
            fb.Body.AddStatement(_lmb.ParseSTSnippet("SUPER^();"));

            _lm.AddPou(fb);
            return fb;
        }

        private IAssignmentExpression Assign(string structMember, IExpression value)
        {
            // Builds a "member := value" pair as used inside structure initialisers.
            return _lmb.CreateAssignmentExpression(null, _lmb.CreateVariableExpression(null, structMember), value);
        }
    }
}
