/*
 * Generates, in a language model, the program that drives an OPC UA PubSub publisher for one
 * communication object. The constructor creates and registers an empty program named after the
 * object. ProvideLm must then be called: it first builds the program's interface and body, which
 * sets _varDeclList, and every later step appends variable declarations to that interface.
 * Diagnostic variables are declared before the configuration, connection, writer group and writer
 * instances, whose initialisers refer to them by name. Last, a data set function block is
 * generated from the collected symbol descriptions and an instance of it is declared. The body
 * enables or disables the chain on application state edges and calls each stage with the previous
 * stage's interface.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.ObjectManagerUtilities;
using _3S.ElreVia.TaskConfig;
using _3S.ElreVia.Utilities;
using ELREVIA.IecSymbolPublishing.Domain.IecLanguageModel;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Infrastructure;
using GuidHelper = _3S.ElreVia.Utilities.GuidHelper;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Domain.LanguageModelProvision.Precompile
{
    class LanguageModelCreator
    {
        private readonly PubSubCommunicationObject _pubSubCommunicationObject;
        private readonly ILanguageModel _lm;
        private readonly ILanguageModelBuilder3 _lmb;
        private readonly ILMPOU _prg;
        /// <summary>
        /// Null until CreateCommunicationPrg runs; any AddVarDecl call before that dereferences
        /// null.
        /// </summary>
        private IPOUDeclarationStatement _varDeclList;

        /// <summary>
        /// These names must match the identifiers written literally in the ST body snippet, for
        /// example rootDiagnostic, configuration and writerDataSet.
        /// </summary>
        private const string c_RootDiagVarName = "rootDiagnostic";
        private const string c_ConnectionDiagVarName = "connectionDiagnostic";
        private const string c_WriterGroupDiagVarName = "writerGroupDiagnostic";
        private const string c_WriterDiagVarName = "writerDiagnostic";
        private const string c_ConfigVarName = "configuration";
        private const string c_ConnectionVarName = "connection";
        private const string c_WriterGroupVarName = "writerGroup";
        private const string c_WriterVarName = "writer";
        private const string c_DataSetVarName = "writerDataSet";
        private const string c_IPPublisherVarName = "ipAddressPublisher";
        private const string c_IPMulticastVarName = "ipAddressMulticast";


        #region Constructors


        public LanguageModelCreator(PubSubCommunicationObject pubSubCommunicationObject, ILanguageModel lm, ILanguageModelBuilder3 lmb)
        {
            _pubSubCommunicationObject = pubSubCommunicationObject;
            _lm = lm;
            _lmb = lmb;

            // For example, the object name "My Pub" gives "__My_Pub_Publisher".
            string cName = UniqueLmBaseName(_pubSubCommunicationObject.MetaObject.Name);
            // The Guid is name-based, so the same object name in the same language model object
            // gives the same Guid.
            _prg = _lmb.CreatePou(cName, GuidHelper.CreateNameBasedGuid(LanguageModelProvisionService.LanguageModelNamespaceBaseGuid, _lm.LanguageModelObject, cName));
            _lm.AddPou(_prg);
        }


        #endregion


        #region Methods


        /// <summary>
        /// Create and setup all relevant LanguageModels: the communication program (as PRG)
        /// and the data set (as FB)
        /// </summary>
        internal void ProvideLm()
        {
            // Must run first, because it creates the declaration list that every following step
            // writes into.
            CreateCommunicationPrg();

            DeclareInputsForApplicationState();
            DeclareTriggerToEnableCommunication();

            // The diagnostics are declared ahead of the setups whose initialisers reference them
            // as variable expressions.
            SetupDiagnostic();
            SetupConfiguration();
            SetupConnection();
            SetupWriterGroup();
            SetupWriter();
            
            // Runs last. If it fails with a language model error, the program keeps all other
            // declarations but gets no writerDataSet declaration, even though the body calls
            // writerDataSet.
            CreateAndSetupDataSet();
        }

        private void CreateAndSetupDataSet()
        {
            // Falls back to an empty IecSymbolSet when there is no symbol publishing object or it
            // has no set.
            var symSet = LanguageModelProvisionService.Instance.GetSymbolPublishingObject(_pubSubCommunicationObject)?.IecSymbolSet ?? new global::ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration.IecSymbolSet();
            // For example, "My Pub" gives "__My_Pub_PublisherDataSet" as the function block name.
            var cName = UniqueLmBaseName(_pubSubCommunicationObject.MetaObject.Name) + "DataSet";

            try
            {
                var varDescrCollector = new VariableDescriptionCollector(symSet, _lm.ApplicationGuid);
                varDescrCollector.CollectDescriptions();

                var dataSetCreator = new DataSetCreator(_lm, _lmb, cName, _pubSubCommunicationObject.Version);
                ILMPOU dataSetPou = dataSetCreator.CreateDataSetPOU(varDescrCollector.VariableDescriptions);
                // Declares the instance that the body calls as writerDataSet, typed by the
                // generated block's name.
                AddVarDecl(c_DataSetVarName, dataSetPou.Name);
            }
            catch (LanguageModelErrorException)
            {
            }
        }

        private void SetupWriter()
        {
            List<IAssignmentExpression> list = new List<IAssignmentExpression>
            {
                Assign("itfWriterDiagnostics", _lmb.CreateVariableExpression(null, c_WriterDiagVarName)),
            };

            var writerInit = _lmb.CreateStructureInitialisation(null, list);
            AddVarDecl(c_WriterVarName, "UADP.Writer", writerInit);
        }

        private void SetupWriterGroup()
        {
            var settings = _pubSubCommunicationObject.Settings;
            // Version is read directly here, while Settings is used without a null check even
            // though CreateCommunicationPrg guards it with ?.
            var ver = _pubSubCommunicationObject.Version;

            List<IAssignmentExpression> list = new List<IAssignmentExpression>{
                Assign("itfWriterGroupDiagnostics", _lmb.CreateVariableExpression(null, c_WriterGroupDiagVarName)),
                Assign("uiWriterGroupId", _lmb.CreateLiteralExpression(null, settings.GroupId)),
                Assign("udiGroupVersion", _lmb.ParseExpression($"UADP.DT_TO_UAVersionTime(DT#{ver.Year}-{ver.Month}-{ver.Day}-{ver.Hour}:{ver.Minute}:00)"))
            };

            var writerGroupInit = _lmb.CreateStructureInitialisation(null, list);
            AddVarDecl(c_WriterGroupVarName, "UADP.WriterGroup", writerGroupInit);
        }

        private void SetupConnection()
        {
            var settings = _pubSubCommunicationObject.Settings;

            // Both IP address variables must be declared before the connection initialiser, which
            // references them by name.
            DeclareIPAddress(c_IPPublisherVarName, settings.IPAddressPublisher);
            DeclareIPAddress(c_IPMulticastVarName, settings.IPAddressMulticastReceiver);

            List<IAssignmentExpression> list = new List<IAssignmentExpression>()
            {
                Assign("uiPublisherPort", _lmb.CreateLiteralExpression(null, settings.Port)),
                Assign("itfIPAddress", _lmb.CreateVariableExpression(null, c_IPPublisherVarName)),
                Assign("itfPublisherIP", _lmb.CreateVariableExpression(null, c_IPMulticastVarName)),
                Assign("itfConnectionDiagnostics", _lmb.CreateVariableExpression(null, c_ConnectionDiagVarName)),
                Assign("uiPublisherId", _lmb.CreateLiteralExpression(null, settings.PublisherId)),
            };

            var connectionInit = _lmb.CreateStructureInitialisation(null, list);
            AddVarDecl(c_ConnectionVarName, "UADP.Connection", connectionInit);
        }

        private void DeclareIPAddress(string varName, string ip)
        {
            List<IAssignmentExpression> list = new List<IAssignmentExpression>()
            {
                Assign("ipAddress", _lmb.CreateLiteralExpression(null, ip))
            };

            var ipAddress = _lmb.CreateStructureInitialisation(null, list);
            AddVarDecl(varName, "NBS.IPv4Address", ipAddress);
        }

        private void SetupConfiguration()
        {
            List<IAssignmentExpression> list = new List<IAssignmentExpression>();
            list.Add(Assign("itfRootDiagnostics", _lmb.CreateVariableExpression(null, c_RootDiagVarName)));

            var configInit = _lmb.CreateStructureInitialisation(null, list);
            AddVarDecl(c_ConfigVarName, "UADP.Configuration", configInit);
        }


        private void SetupDiagnostic()
        {
            AddVarDecl(c_RootDiagVarName, "UADP.RootDiagnostics");
            AddVarDecl(c_ConnectionDiagVarName, "UADP.ConnectionDiagnostics");
            AddVarDecl(c_WriterGroupDiagVarName, "UADP.WriterGroupDiagnostics");
            AddVarDecl(c_WriterDiagVarName, "UADP.WriterDiagnostics");
        }

        private void DeclareInputsForApplicationState()
        {
            // These pointers are VAR_INPUTs that the caller must set; the body dereferences
            // papplicationinfo on every call.
            AddVarDecl("ptaskinfo", "POINTER TO _IMPLICIT_TASK_INFO", null, VarFlag.c_VarInput);
            AddVarDecl("papplicationinfo", "POINTER TO _IMPLICIT_APPLICATION_INFO", null, VarFlag.c_VarInput);
        }

        private void DeclareTriggerToEnableCommunication()
        {
            // Edge detectors for the condition udState = 1, which the body uses to enable or
            // disable communication once per transition.
            AddVarDecl("rtrig", "R_TRIG");
            AddVarDecl("ftrig", "F_TRIG");
        }

        private void AddVarDecl(string varName, string typeName, IExpression initialVal = null, VarFlag flag = VarFlag.c_VarDecl_Local)
        {
            ICompiledType type = _lmb.ParseType(typeName);
            // Declarations default to local variables; only the application state pointers are
            // passed as VAR_INPUT.
            _varDeclList.AddVariableDeclaration(flag, varName, type, initialVal);
        }

        private void CreateCommunicationPrg()
        {
            PubSubSettings settings = _pubSubCommunicationObject.Settings;

            _prg.Interface = _lmb.CreateSequenceStatement(null);
            // The POU declaration statement also serves as the variable declaration list that
            // AddVarDecl appends to.
            _varDeclList = _lmb.CreatePOUDeclarationStatement(null, Operator.c_Program, _prg.Name);
            _prg.Interface.AddStatement(_varDeclList);
            _prg.Body = _lmb.CreateSequenceStatement(null);

            // app state handling part, setup the publishing with initial config
            _prg.Body.AddStatement(_lmb.ParseSTSnippet(@"
                    rtrig(CLK := papplicationinfo^.udState = 1);
                    ftrig(CLK := papplicationinfo^.udState = 1);
                    IF rtrig.Q THEN
	                    configuration.Enable();
	                    connection.Enable();
	                    writerGroup.Enable();
	                    writer.Enable();
                    ELSIF ftrig.Q THEN
	                    configuration.Disable();
	                    connection.Disable();
	                    writerGroup.Disable();
	                    writer.Disable();
                    END_IF

                    configuration(itfRootDiagnostics := rootDiagnostic);
                    connection(itfConfiguration := configuration.itfConfiguration);
                    writerGroup(itfConnection := connection.itfConnection);
                    writer(itfWriterGroup := writerGroup.itfWriterGroup);
                    writerDataSet(itfWriter := writer.itfWriter);
                "));

            // Slot and Task
            _prg.Slot = 80000;
            // A missing settings object or task name becomes an empty name, and an unmatched name
            // yields Guid.Empty as the task reference.
            _prg.TaskReference = FindTaskGuidForName(_pubSubCommunicationObject.MetaObject.ProjectHandle, settings?.CommunicationTaskName ?? string.Empty);
        }

        private Guid FindTaskGuidForName(int projectHandle, string taskName)
        {
            // Looks the task up by name among ITaskObject objects of the project.
            IMetaObject taskObject = APEnvironment.ObjectMgrUtilities.FindObject(projectHandle, typeof(ITaskObject), taskName);
            return taskObject == null ? Guid.Empty : taskObject.ObjectGuid;
        }

        /// <summary>
        /// Creates a unique LM POU base name for a specified publisher name
        /// </summary>
        internal static string UniqueLmBaseName(string objectName)
        {
            // Only spaces are replaced; other characters in the name are kept as they are.
            return "__" + objectName.Replace(" ", "_") + "_Publisher";
        }


        private IAssignmentExpression Assign(string structMember, IExpression value)
        {
            return _lmb.CreateAssignmentExpression(null, _lmb.CreateVariableExpression(null, structMember), value);
        }

        #endregion
    }
}
