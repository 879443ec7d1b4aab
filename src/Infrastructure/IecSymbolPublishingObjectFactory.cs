namespace ELREVIA.IecSymbolPublishing.Infrastructure
{
    using System;
    using System.Windows.Forms;
    using _3S.ElreVia;
    using _3S.ElreVia.Core.Components;
    using _3S.ElreVia.Core.Objects;
    using ELREVIA.IecSymbolPublishing.UI.View;

    /// <summary>
    /// Default object factory for the IEC_Symbol_Publishing component.
    /// </summary>
    [TypeGuid("{40C5CEFF-4D88-4FC5-B539-848F65ABC5DC}")]
    public class IecSymbolPublishingObjectFactory : IObjectFactory
    {
        /// <summary>
        /// Namespace GUID shared with the created object's Namespace property; both must stay
        /// equal.
        /// </summary>
        internal static readonly Guid NAMESPACE = new Guid("{368CE342-A109-4EFA-ACD9-E9151BD02BCA}");

        /// <summary>
        /// One wizard page instance serves both the name control and the wizard page of this
        /// factory.
        /// </summary>
        private readonly IecSymbolPublishingEditorWizardPage _wizard = new IecSymbolPublishingEditorWizardPage();

        #region IObjectFactory Members

        /// <summary>
        /// Gets the description of this factory
        /// </summary>
        public string Description => string.Empty;

        /// <summary>
        /// Gets the embedded objects types this object can support (properties, ...)
        /// </summary>
        public Type[] EmbeddedObjectTypes => Array.Empty<Type>();

        /// <summary>
        /// Gets the 32x32 large icon representing the object type created by this factory
        /// </summary>
        public System.Drawing.Icon LargeIcon => SmallIcon;

        /// <summary>
        /// Gets the name of this factory (used in the object creation wizard)
        /// Please user Strings.resx to localize the name
        /// </summary>
        public string Name => Strings.IecSymbolPublishingObject_FactoryName;

        /// <summary>
        /// Gets the namespace of objects created by this factory
        /// </summary>
        public Guid Namespace => NAMESPACE;

        /// <summary>
        /// Gets the base name for all objects created by this factory.
        /// (works for example like the "PROGRAM" in PROGRAM1, PROGRAM2, ...)
        /// Please user Strings.resx to localize the object name
        /// </summary>
        public string ObjectBaseName => Strings.IecSymbolPublishingObject_BaseName;

        /// <summary>
        /// Gets a control with custom settings for specifying the name of the object created be this factory
        /// </summary>
        public Control ObjectNameControl => _wizard.NameControl;

        /// <summary>
        /// Gets the wizard control added to the object creation wizard
        /// </summary>
        public Control WizardPage => _wizard;

        /// <summary>
        /// Gets the type of objects created by this factory
        /// </summary>
        public Type ObjectType => typeof(IecSymbolPublishingObject);

        /// <summary>
        /// Gets the 16x16 small icon representing the object type created by this factory
        /// </summary>
        public System.Drawing.Icon SmallIcon => Icons.IecSymbolPublisher;

        /// <summary>
        /// Checks wheter this type of object is a valid child of the given parent object
        /// </summary>
        /// <param name="parentObject">the parent object</param>
        /// <returns>true if accepted by parent, otherwise false</returns>
        public bool AcceptsParentObject(IObject parentObject)
        {
            return IecSymbolPublishingObjectRelationshipChecks.AcceptsParentObject(parentObject);
        }

        /// <summary>
        /// Creates a new instance of the object created by this factory
        /// </summary>
        /// <returns>the newly created object</returns>
        public IObject Create()
        {
            // Objects are always created with default settings; access rights via user management
            // are switched on afterwards in ObjectCreated.
            return new IecSymbolPublishingObject();
        }

        /// <summary>
        /// Creates a new instance of the object created by this factory
        /// </summary>
        /// <param name="stBatchArguments">contains batch argument while using scripting engine.</param>
        /// <returns>the newly created object</returns>
        public IObject Create(string[] stBatchArguments)
        {
            // Batch arguments are ignored; the result is the same as calling Create without
            // arguments.
            return new IecSymbolPublishingObject();
        }

        /// <summary>
        /// Is called when an object has been created
        /// </summary>
        /// <param name="nProjectHandle">the projecthandle</param>
        /// <param name="guidObject">the object guid</param>
        public void ObjectCreated(int nProjectHandle, Guid guidObject)
        {
            // Runs only for objects created through this factory; objects loaded from storage keep
            // their stored value, which defaults to false before storage version 4.2.0.0.
            var imoDeviceCfgTest = APEnvironment.ObjectMgr.GetObjectToModify(nProjectHandle, guidObject);
            try 
            {
                ((IecSymbolPublishingObject)imoDeviceCfgTest.Object).UseUsermanagmentForAccessRights = true;
            } 
            finally
            {
                // The object is written back in finally, so the modify handle is released even if
                // the cast throws.
                APEnvironment.ObjectMgr.SetObject(imoDeviceCfgTest, true, null);
            }
        }
        #endregion

    
    }
}
