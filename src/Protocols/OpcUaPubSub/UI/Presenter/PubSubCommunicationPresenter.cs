/*
 * Presenter that connects the editor view to one PubSub object in the project. SetObject records
 * the project handle and guid and opens the object for reading. Reload then pushes the object's
 * settings and the owning application's task names into the view. Each ConfigurationChanged from
 * the view opens the object for modification and writes the view's fields into its settings. Save
 * hands the modified object back to the object manager. A single cached MetaObject serves both the
 * read path and the modify path.
 */
using System;
using System.Collections.Generic;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Domain;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Infrastructure;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.UI.View;
using _3S.ElreVia.TaskConfig;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.ApplicationObject;
using _3S.ElreVia.ObjectManagerUtilities;
using System.Linq;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Domain.NodeSetExport;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.UI.Presenter
{
    internal class PubSubCommunicationPresenter : IEditor
    {
        internal PubSubCommunicationPresenter(PubSubCommunicationEditorView view)
        {
            View = view;
            // Subscribed for the presenter's lifetime. ViewClosing removes it when the view's
            // handle is destroyed, and ViewReopened adds it again when the handle is made again.
            View.ConfigurationChanged += ViewOnConfigurationChanged;
        }

        internal void ViewClosing()
        {
            View.ConfigurationChanged -= ViewOnConfigurationChanged;
        }

        internal void ViewReopened()
        {
            View.ConfigurationChanged += ViewOnConfigurationChanged;
        }

        /// <summary>
        /// Nothing is written when the object can't be opened for modification, because
        /// GetObjectToModify turns any failure into null. The settings instance is changed in place
        /// rather than replaced.
        /// </summary>
        private void ViewOnConfigurationChanged(object sender, EventArgs e)
        {
            // When this function is called the object that is to be modified needs to be obtained with GetObjectToModify
            var obj = GetObjectToModify()?.Object as PubSubCommunicationObject;
            if(obj != null)
                View.WriteSettingsTo(obj.Settings);
        }

        /// <summary>
        /// GetObjectToRead returns the cached object, so the export uses a copy opened for
        /// modification if one is cached. A false result and a missing core model both end in an
        /// error message; any other exception propagates to the caller.
        /// </summary>
        internal void GenerateNodeSetXML(string filePath)
        {
            try
            {
                if (!PubSubService.Instance.CreateNodeSetXML(GetObjectToRead().Object as PubSubCommunicationObject, filePath))
                    APEnvironment.MessageService.Error(
                        StringsPubSub.Error_NodeSetCreation, "Error_NodeSetCreation");
            }
            catch (MissingUaCoreModelException exc)
            {
                APEnvironment.MessageService.Error(exc.Message, "UaCoreModelMissingError");
            }
        }

        #region PropertyEditor related properties

        internal PubSubCommunicationEditorView View { get; }
        public int ProjectHandle { get; private set; }
        public Guid ObjectGuid { get; private set; }

        #endregion
        
        #region PropertyEditor related methods

        /// <summary>
        /// The cached object is reused only when it is already open for modification; a read-only
        /// cached object is replaced by a modifiable one. Any exception from the object manager
        /// yields null instead of propagating.
        /// </summary>
        public IMetaObject GetObjectToModify()
        {
            try
            {
                if (MetaObject != null && MetaObject.IsToModify)
                {
                    return MetaObject;
                }

                MetaObject = APEnvironment.ObjectMgr.GetObjectToModify(ProjectHandle, ObjectGuid);
                return MetaObject;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The open-for-read getter; it opens the object if it is not open yet.
        /// </summary>
        public IMetaObject GetObjectToRead()
        {
            // Until SetObject supplies a guid there is nothing to open, so callers such as Reload
            // do nothing.
            if (ObjectGuid == Guid.Empty)
            {
                return null;
            }

            // Whatever is cached is returned, including an object opened for modification.
            return MetaObject ?? (MetaObject = APEnvironment.ObjectMgr.GetObjectToRead(ProjectHandle, ObjectGuid));
        }

        /// <summary>
        /// From the model to the view
        /// </summary>
        public void Reload()
        {
            var obj = GetObjectToRead()?.Object as PubSubCommunicationObject;
            if (obj == null)
            {
                return;
            }

            View.SetCurrentConfiguration(obj.Settings, GetTaskNames());
        }

        /// <summary>
        /// Only a cached object still open for modification is handed back, with bCommit passed
        /// through. Clearing the cache afterwards makes the next read or modify call open the
        /// object again.
        /// </summary>
        public void Save(bool bCommit)
        {
            if (MetaObject != null && APEnvironment.ObjectMgr.IsObjectToModify(MetaObject))
            {
                APEnvironment.ObjectMgr.SetObject(MetaObject, bCommit, this);
                MetaObject = null;
            }
        }

        public void SetObject(int nProjectHandle, Guid objectGuid)
        {
            // The cache is cleared first; otherwise GetObjectToRead would return the previous
            // object instead of opening the new one.
            MetaObject = null;
            ProjectHandle = nProjectHandle;
            ObjectGuid = objectGuid;
            // open the current IMetaObject so that it can be used with the GetObjectToRead()
            GetObjectToRead();
        }
        #endregion

        #region Private helper methods

        private IMetaObject MetaObject { get; set; }
        
        /// <summary>
        /// Takes the first task configuration below the owning application and lists its task names
        /// in their stored order. If there is no task configuration, the list is empty. MetaObject
        /// must already be set, which Reload ensures by calling GetObjectToRead before this.
        /// </summary>
        private IEnumerable<string> GetTaskNames()
        {
            var application = APEnvironment.ObjectMgrUtilities.FindOwningObject(
                MetaObject.ProjectHandle, MetaObject.ObjectGuid, typeof(IApplicationObject));
            var result = new List<string>();
            var taskConfig = APEnvironment.ObjectMgrUtilities.GetAllMetaObjectStubs(MetaObject.ProjectHandle,
                typeof(ITaskConfigObject), application.ObjectGuid).FirstOrDefault();
            if (taskConfig == null)
            {
                return Array.Empty<string>();
            }

            var taskConfigMeta = APEnvironment.ObjectMgr.GetObjectToRead(taskConfig.ProjectHandle, taskConfig.ObjectGuid);
            var tasks = ((ITaskConfigObject) taskConfigMeta.Object).Tasks;
            foreach (ITaskObject task in tasks)
            {
                result.Add(task.Name);
            }
            return result;
        }

        #endregion

        #region IEditor

        /// <summary>
        /// Two presenters are equal when they address the same object in the same project.
        /// GetHashCode mixes the same two fields, so equal presenters hash alike.
        /// </summary>
        public override bool Equals(object obj)
        {
            var editor = obj as PubSubCommunicationPresenter;
            return editor != null &&
                   ProjectHandle == editor.ProjectHandle &&
                   ObjectGuid.Equals(editor.ObjectGuid);
        }

        public override int GetHashCode()
        {
            var hashCode = -378101773;
            hashCode = hashCode * -1521134295 + ProjectHandle.GetHashCode();
            hashCode = hashCode * -1521134295 + ObjectGuid.GetHashCode();
            return hashCode;
        }

        #endregion
    }
}
