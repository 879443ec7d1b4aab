using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using System;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
    public partial class IecSymbolPublishingEditor
    {
        /// <summary>
        /// Sets the object this editor shows, and the application and device that own it; the view starts locked
        /// while that application is logged in.
        /// </summary>
        public void SetObject(int nProjectHandle, Guid objectGuid)
        {
            this.MetaObject = null;
            this.ProjectHandle = nProjectHandle;
            this.ObjectGuid = objectGuid;
            ((IecSymbolPublishingObject)this.GetObjectToRead().Object).GetParentGuids(out _plcObjectGuid, out _applObjectGuid);
            if (_owningIecSymbolPublishingEditorView != null)
                _owningIecSymbolPublishingEditorView.Enabled = !this.IsLoggedIn();
        }

        /// <summary>
        /// Shows the stored data again when the object was modified from outside this editor. The editor's own
        /// changes arrive while it still holds the object for modification and are skipped.
        /// </summary>
        private void ObjectModifiedEventHandler(object sender, ObjectEventArgs e)
        {
            if (e.ProjectHandle != this.ProjectHandle || e.ObjectGuid != this.ObjectGuid || (this.MetaObject != null && this.MetaObject.IsToModify))
                return;

            this.MetaObject = null;
            this.SymbolPublishingPresenter?.RefreshIecSymbolSetView();
            this.DataTypePresenter?.RefreshDataTypeSetView();
            this.AlarmGroupPresenter?.RefreshAlarmGroupSetView();
            this.ResultPresenter?.DetermineAllPublishedVariables();
            this.Reload();
        }
    }
}
