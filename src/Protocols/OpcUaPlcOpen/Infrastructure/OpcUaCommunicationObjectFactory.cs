/*
 * Factory through which an OPC UA communication object is added to a project. It supplies the
 * name, icons and wizard page, accepts only parents allowed by the relationship checks, and
 * creates an empty OpcUaCommunicationObject. After creation, ObjectCreated adds a new symbol
 * publishing object as its child under the default symbol set name. It then stores a PLCopen
 * symbol set reference in the new object's configuration. That reference points to the child if
 * the owning application has no symbol configuration object, and is Empty otherwise. Without a
 * symbol publishing factory, ObjectCreated does nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ELREVIA.CommunicationManager;
using IObjectFactory = _3S.ElreVia.Core.Objects.IObjectFactory;
using IObject = _3S.ElreVia.Core.Objects.IObject;
using IMetaObject = _3S.ElreVia.Core.Objects.IMetaObject;
using IObjectManager = _3S.ElreVia.Core.Objects.IObjectManager;
using TypeGuidAttribute = _3S.ElreVia.Core.Components.TypeGuidAttribute;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Infrastructure
{
    [TypeGuidAttribute("{3DB2165F-AC88-4AFB-B1B7-16508FB94CA5}")]
    public class OpcUaCommunicationObjectFactory : IObjectFactory
    {
        internal static readonly Guid NAMESPACE = new Guid("{62976198-3B1E-4531-AB2C-263ADFB94EB1}");

        /// <summary>
        /// A single wizard page instance serves both as the wizard page and as the source of the
        /// name control.
        /// </summary>
        private readonly UI.View.OpcUaCommunicationObjectWizardPage _wizard = new UI.View.OpcUaCommunicationObjectWizardPage();


        public string Description { get { return string.Empty; } }
        public Type[] EmbeddedObjectTypes { get { return Array.Empty<Type>(); } }

        /// <summary>
        /// The large icon reuses the small icon.
        /// </summary>
        public Icon LargeIcon { get { return SmallIcon; } }
        public string Name { get { return StringsOpcUa.ProtocolObject_FactoryName; } }
        public Guid Namespace { get { return NAMESPACE; } }
        public string ObjectBaseName { get { return StringsOpcUa.ProtocolObject_BaseName; } }
        public Control ObjectNameControl { get { return _wizard.NameControl; } }
        public Control WizardPage { get { return _wizard; } }
        public Type ObjectType { get { return typeof(OpcUaCommunicationObject); } }
        public Icon SmallIcon { get { return Icons.PubSubComm; } }

        public bool AcceptsParentObject(IObject parentObject)
        {
            return OpcUaCommunicationObjectRelationshipChecks.AcceptsParentObject(parentObject);
        }

        public IObject Create()
        {
            return new OpcUaCommunicationObject();
        }

        /// <summary>
        /// Batch arguments are ignored, so batch creation matches interactive creation.
        /// </summary>
        public IObject Create(string[] stBatchArguments)
        {
            return new OpcUaCommunicationObject();
        }

        public void ObjectCreated(int nProjectHandle, Guid guidObject)
        {
            // A null factory means symbol publishing is unavailable, so no child is added and no
            // default reference is set.
            IObjectFactory factory = APEnvironment.TryCreateIecSymbolPublishingObjectFactory();
            if (factory == null)
            {
                return;
            }

            // The GUID is generated before adding the child so the same value can serve as the
            // child's id and as the default reference target.
            Guid newObjectGuid = Guid.NewGuid();
            IObject pubConfigObject = factory.Create();
            APEnvironment.ObjectMgr.AddObject(nProjectHandle, guidObject, newObjectGuid, pubConfigObject,
                StringsOpcUa.FirstSymbolSetDefaultName, -1);

            NameGuidObject defaultReference;
            // Relationship checks look for a symbol configuration object in the application that
            // owns the new communication object.
            if (OpcUaCommunicationObjectRelationshipChecks.ExistsSymbolConfigurationInOurApplication(nProjectHandle, guidObject))
            {
                defaultReference = NameGuidObject.Empty;
            }
            else
            {
                // we will only set default reference, if currently no symbol config object exists
                // in the same application
                defaultReference = new NameGuidObject(StringsOpcUa.FirstSymbolSetDefaultName, newObjectGuid);
            }


            SetDefaultPlcOpenSymbolSet(nProjectHandle, guidObject, defaultReference);
        }

        /// <summary>
        /// Opens the communication object for modification and assigns the reference, swallowing
        /// any exception. The finally block hands the meta object back through SetObject whenever
        /// one was obtained, even if it was not modifiable or held another type.
        /// </summary>
        private void SetDefaultPlcOpenSymbolSet(int nProjectHandle, Guid guidObject, NameGuidObject defaultReference)
        {
            IMetaObject modMetaobject = null;
            try
            {
                modMetaobject = APEnvironment.ObjectMgr.GetObjectToModify(nProjectHandle, guidObject);
                if (modMetaobject != null && modMetaobject.IsToModify)
                {
                    var oobj = modMetaobject.Object as OpcUaCommunicationObject;
                    if (oobj != null)
                    {
                        // The configuration setter keeps this value only while
                        // SymbolSetCompatibilityMode is on. Otherwise the assignment has no
                        // effect.
                        oobj.Configuration.PlcOpenSymbolSet = defaultReference;
                    }
                }
            }
            catch { }
            finally
            {
                if (modMetaobject != null)
                {
                    APEnvironment.ObjectMgr.SetObject(modMetaobject, true, null);
                }
            }
        }
    }
}
