using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Objects;

using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Domain;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.UI.View;

using System;
using System.Drawing;
using System.Windows.Forms;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Infrastructure
{
    /// <summary>
    /// A <see cref="IObjectFactory"/> implementation for creating instance of <see cref="PubSubCommunicationObject"/>.
    /// </summary>
    /// <seealso cref="_3S.ElreVia.Core.Objects.IObjectFactory" />
    [TypeGuid("{E4C83938-5ECB-4D6D-A8CF-50D0D81682DE}")]
    public class PubSubCommunicationObjectFactory : IObjectFactory
    {
        private readonly PubSubCommunicationObjectWizardPage _wizard =
            new PubSubCommunicationObjectWizardPage();
        internal static readonly Guid NAMESPACE = new Guid("{62976198-3B1E-4531-AB2C-263ADFB94EB1}");

        #region IObjectFactory interface methods

        public string Description => string.Empty;
        public Type[] EmbeddedObjectTypes => Array.Empty<Type>();
        public Icon LargeIcon => this.SmallIcon;
        public string Name => StringsPubSub.PubSubCommunicationObject_FactoryName;
        public Guid Namespace => NAMESPACE;
        public string ObjectBaseName => StringsPubSub.PubSubCommunicationObject_BaseName;
        public Control ObjectNameControl => this._wizard.NameControl;
        public Control WizardPage => this._wizard;
        public Type ObjectType { get { return typeof(PubSubCommunicationObject); } }
        public Icon SmallIcon => ELREVIA.IecSymbolPublishing.Icons.PubSubComm;

        /// <summary>
        /// Determines if this instance of <see cref="T:IecSymbolPublishing.PubSubCommunicationObject" /> is meant to be added to
        /// a given instance of <see cref="_3S.ElreVia.Core.Objects.IObject" />
        /// </summary>
        /// <param name="parentObject">The parent object.</param>
        /// <returns>
        ///   <c>true</c> if [accepts parent object] [the specified parent object]; otherwise, <c>false</c>.
        /// </returns>
        public bool AcceptsParentObject(IObject parentObject)
        {
            // The object is offered only when the environment was started with the "debug"
            // command-line switch; without it this always returns false, whatever the parent.
            return DebugMode && PubSubCommunicationObjectRelationshipChecks.AcceptsParentObject(parentObject);
        }

        /// <summary>
        /// Creates a new instance of the <see cref="IObject" /> class.
        /// </summary>
        /// <returns>
        /// The newly created object.
        /// </returns>
        public IObject Create()
        {
            return new PubSubCommunicationObject(new PubSubSettings());
        }

        /// <summary>
        /// Creates a new instance of the <see cref="IObject" /> class for
        /// cmdline invocation. Exceptions shall not be thrown if given
        /// batch argument textlines are not supported.
        /// </summary>
        /// <param name="stBatchArguments">Args.</param>
        /// <returns>
        /// The newly created object.
        /// </returns>
        public IObject Create(string[] stBatchArguments)
        {
            // Batch arguments are ignored, so unsupported arguments never cause an exception; the
            // result matches the parameterless overload.
            return new PubSubCommunicationObject(new PubSubSettings());
        }

        /// <summary>
        /// After a PubSub object is added, a symbol publishing object is created beneath it when
        /// its factory is available.
        /// </summary>
        public void ObjectCreated(int nProjectHandle, Guid guidObject)
        {
            IObjectFactory smpFactory =
                APEnvironment.TryCreateIecSymbolPublishingObjectFactory();
            // A missing symbol publishing factory is not an error; the PubSub object then stays
            // without a child.
            if (smpFactory is null) return;
            IObject smpO = smpFactory.Create();
            // A fresh GUID is used for the child, and -1 is passed as the index argument.
            APEnvironment.ObjectMgr
                .AddObject(nProjectHandle, guidObject, Guid.NewGuid(), smpO, smpFactory.ObjectBaseName, -1);
        }

        private static bool DebugMode => APEnvironment.Engine.CommandLineManager.HasSwitch("debug");
        #endregion
    }
}
