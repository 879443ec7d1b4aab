/*
 * Editor presenter for an OPC UA communication object: it lists the IEC symbol publishing objects
 * below that object as candidate PLCopen symbol sets, shows them in the view, and writes the
 * user's choice back through undoable actions. SetObject picks the object, Reload fills the view,
 * and the meta object is cached in MetaObject, fetched lazily for reading or modifying, until Save
 * writes it back and drops the cache. Changes run in one compound undo step whose actions call
 * back into ChangePlcOpenSymbolSet and the related setters. Object tree events refresh the list,
 * or disable the selector while the owning application holds a symbol configuration.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using ELREVIA.IecSymbolPublishing.Infrastructure;
using ELREVIA.IecSymbolPublishing.UI.Actions;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Application;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Infrastructure;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.UI.Actions;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.UI.View;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

using _3S.ElreVia.Commands;
using _3S.ElreVia.ApplicationObject;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.SymbolConfigObject;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.UI.Presenter {
    internal class OpcUaCommunicationPresenter : IEditor, 
        IOpcUaCommunicationViewListener,
        IOpcUaCommunicationUndoRedoPerformer,
        IIecSymbolPublishingUndoRedoPerformer,
        IUndoRedoPerformer,
        IObjectTreeStructureChangeListener {
        
        #region delegates

		/// <summary>
		/// Receives the cast communication object inside ModifyOpcUaCommunicationObject while it is
		/// open for modification.
		/// </summary>
		internal delegate void GenericOpcUaCommunicationObjectModifyingAction(OpcUaCommunicationObject opcUaCommunicationObject);

	    #endregion
	    
        #region fields
        
        private readonly IOpcUaCommunicationModelListener   _modelListener;
        /// <summary>
        /// Last list shown to the view, starting with Empty; null until
        /// DetermineSymbolSetsAndSelectStoredEntry first gets past its early exits. It is a
        /// deferred LINQ chain, so each enumeration builds new NameGuidObject instances for the
        /// candidates.
        /// </summary>
        private IEnumerable<NameGuidObject>                 _symbolSets;
		
		private readonly IUndoManager                       _undoMgr;
		/// <summary>
		/// Lets the finalizer detach the handlers only when an undo manager existed.
		/// </summary>
		private readonly bool                               _bEventHandlerRegistered;

        #endregion
        
        #region construction
        
        internal OpcUaCommunicationPresenter(IOpcUaCommunicationModelListener view) {
			this._modelListener = view;
			// The undo manager may be null; undo-related methods then report nothing to do, and
			// ExecuteUndoableActions runs actions without history.
			this._undoMgr = APEnvironment.CreateUndoMgr();
			if (this._undoMgr != null) {
				this._undoMgr.ActionRedone += OnActionUndoneOrRedone;
				this._undoMgr.ActionUndone += OnActionUndoneOrRedone;
				this._bEventHandlerRegistered = true;
			}
			// Undone in PresentationLayerDestroyed, not in the finalizer.
			APEnvironment.EventObserver.RegisterObjectTreeStructureChangeListener(this);
        }
        
        ~OpcUaCommunicationPresenter() {
            if (this._bEventHandlerRegistered) {
	            this._undoMgr.ActionRedone -= OnActionUndoneOrRedone;
				this._undoMgr.ActionUndone -= OnActionUndoneOrRedone;
            }
        }
        
        #endregion
        
        #region properties

		public int     ProjectHandle { get; private set; }

		public Guid    ObjectGuid    { get; private set; }
		
		/// <summary>
		/// Returns the cache when it is already open for modification; otherwise requests a
		/// modifiable copy and replaces the cache with it. Any exception yields null.
		/// </summary>
		public IMetaObject GetObjectToModify() {
		    try {
			    if (this.MetaObject != null && this.MetaObject.IsToModify)
				    return this.MetaObject;
			    
			    this.MetaObject = APEnvironment.ObjectMgr.GetObjectToModify(this.ProjectHandle, this.ObjectGuid);
				return this.MetaObject;
			} catch {
				return null;
			}
		}
		
		/// <summary>
		/// Null when no object was set. Otherwise the cache is returned whatever its mode, so after
		/// GetObjectToModify reads see the modifiable instance until Save clears it.
		/// </summary>
		public IMetaObject GetObjectToRead() {
			if (this.ObjectGuid == Guid.Empty)
				return null;
			if (this.MetaObject != null)
			    return this.MetaObject;
			return this.MetaObject = APEnvironment.ObjectMgr.GetObjectToRead(this.ProjectHandle, this.ObjectGuid);
		}

        #endregion
        
        #region IEditor implementation
        
        public void Reload() {
			this.DetermineSymbolSetsAndSelectStoredEntry();
		}

		/// <summary>
		/// Only a meta object open for modification is written back; clearing the cache makes the
		/// next read fetch a fresh copy.
		/// </summary>
		public void Save(bool bCommit) {
			if (this.MetaObject != null && APEnvironment.ObjectMgr.IsObjectToModify(this.MetaObject)) {
				APEnvironment.ObjectMgr.SetObject(this.MetaObject, bCommit, this);
				this.MetaObject = null;
			}
		}

		/// <summary>
		/// Clears the cache before switching identity so the previous object's meta object is never
		/// returned, then reads eagerly.
		/// </summary>
		public void SetObject(int nProjectHandle, Guid objectGuid) {
			this.MetaObject = null;
			this.ProjectHandle = nProjectHandle;
			this.ObjectGuid = objectGuid;
			this.GetObjectToRead();
		}

		/// <summary>
		/// Presenters are equal when they edit the same object in the same project, whatever their
		/// view.
		/// </summary>
		public override bool Equals(object obj) {
			var b = obj as OpcUaCommunicationPresenter;
			return b != null && this.ProjectHandle == b.ProjectHandle && this.ObjectGuid.Equals(b.ObjectGuid);
		}

		public override int GetHashCode() {
			return (unchecked(-378101773*-1521134295) + this.ProjectHandle.GetHashCode())*-1521134295 + this.ObjectGuid.GetHashCode();
		}
		
		#endregion

		#region private properties

		private IMetaObject MetaObject { get; set; }
	    
	    private OpcUaCommunicationObject GetOpcUaCommunicationObjectToRead() {
			IMetaObject mo = this.GetObjectToRead();
	        if (mo == null)
	            return null;
		    return mo.Object as OpcUaCommunicationObject;
		}
		
		#endregion
		
		#region private methods
		
        /// <summary>
        /// Each action is applied through Redo and then recorded, all inside one compound action so
        /// a single Undo reverts them together; finally closes the compound action even if a Redo
        /// throws. An empty sequence returns before one is opened.
        /// </summary>
        public void ExecuteUndoableActions(IEnumerable<IUndoableAction> undoableActions) {
			if (!undoableActions.Any())
	            return;

			if (this._undoMgr == null) {
				foreach (IUndoableAction undoableAction in undoableActions)
					undoableAction.Redo();
				return;
			}
			try {
				this._undoMgr.BeginCompoundAction(string.Empty);
				foreach (IUndoableAction undoableAction in undoableActions) {
					undoableAction.Redo();
					this._undoMgr.AddAction(undoableAction);
				}
			} finally {
				this._undoMgr.EndCompoundAction();
			}
		}

		public void ExecuteUndoableAction(IUndoableAction undoableAction) {
		    if (undoableAction == null)
		        return;
			ExecuteUndoableActions(new[] {undoableAction});
		}

		/// <summary>
		/// Only undo and redo are handled; any other command, or a missing undo manager, reports
		/// false.
		/// </summary>
		public bool CanExecuteStandardCommand(Guid commandGuid) {
			if (this._undoMgr == null)
				return false;

			if (Guids.EDIT_UNDO == commandGuid)
				return this._undoMgr.CanUndo;

			if (Guids.EDIT_REDO == commandGuid)
				return this._undoMgr.CanRedo;

			return false;
		}

		public void ExecuteStandardCommand(Guid commandGuid) {
			if (this._undoMgr == null)
				return;

			if (Guids.EDIT_UNDO == commandGuid) {
				this._undoMgr.Undo();
				return;
			} 
			
			if (Guids.EDIT_REDO == commandGuid)
				this._undoMgr.Redo();
		}

        private void OnActionUndoneOrRedone(object sender, UndoEventArgs e) { }
		
		/// <summary>
		/// No object gives an empty list; a non-communication object leaves the view untouched;
		/// outside compatibility mode the selector is hidden and no list is built.
		/// </summary>
		private void DetermineSymbolSetsAndSelectStoredEntry() {
		    IMetaObject objectToRead = this.GetObjectToRead();
			if (objectToRead == null) {
				this._modelListener.ShowSymbolSets(Array.Empty<NameGuidObject>());
				return;
			}
		    
			OpcUaCommunicationObject obj = this.GetOpcUaCommunicationObjectToRead();
			if (obj == null)
				return;

			if (!SupportedFeatures.Instance.SymbolSetCompatibilityMode) {
				this._modelListener.SetVisible(EEditorPosition.PlcOpenSymbolSet, false);
				return;
			}

			// Collects the publishing objects GetAllObjects finds for this object's GUID, skipping
			// any without a meta object.
			IEnumerable<NameGuidObject> objColl = 
				from spo in APEnvironment.ObjectMgrUtilities.GetAllObjects(this.MetaObject.ProjectHandle, typeof (IecSymbolPublishingObject), this.MetaObject.ObjectGuid)
										 .OfType<IecSymbolPublishingObject>()
										 .Where(spo => spo.MetaObject != null)
		        select new NameGuidObject(spo.MetaObject);

			OpcUaCommunicationConfiguration config = obj.Configuration;
			// A stored set that is neither Empty nor null and matches no candidate stays listed as
			// an invalid entry, so the user still sees it; stored "Set1" becomes "Set1" followed
			// by the not-available text. Its GUID is copied unchanged, so SelectSymbolSet still
			// matches it.
			if (NameGuidObject.Empty != config.PlcOpenSymbolSet
			&& config.PlcOpenSymbolSet != null 
			&& !objColl.Any(spo => spo != null && spo.Equals(config.PlcOpenSymbolSet))) {
				var ngoDevice = new NameGuidObject(config.PlcOpenSymbolSet) {Invalid = true, Name = $"{config.PlcOpenSymbolSet} {StringsOpcUa.SymbolSet_NotAvailable}"};
				objColl = objColl.Concat(new[] { ngoDevice });
			}
			// Sorted by name, then Empty is put first as the no-selection entry.
			this._symbolSets = objColl.OrderBy(ngo => ngo.Name);
			this._symbolSets = (new [] { NameGuidObject.Empty }).Concat(this._symbolSets);
			this._modelListener.ShowSymbolSets(this._symbolSets);
			this.SelectSymbolSet(config.PlcOpenSymbolSet);

			// A symbol configuration in the owning application disables the selector; only
			// ObjectRemoved enables it again.
			IMetaObjectStub mos = APEnvironment.ObjectMgrUtilities.FindOwningObject(obj.MetaObject.ProjectHandle, obj.MetaObject.ObjectGuid, typeof (IApplicationObject));
			if (mos != null && this.ExistsSymbolConfigurationInOurApplication(mos.ObjectGuid))
				this._modelListener.SetEnabled(EEditorPosition.PlcOpenSymbolSet, false);
		}

        /// <summary>
        /// Hands the view the list's own instance that equals the stored value, or null when none
        /// does, e.g. when the stored value is null.
        /// </summary>
        private void SelectSymbolSet(NameGuidObject symbolSet) {
	        NameGuidObject ngo = this._symbolSets.FirstOrDefault(ga => ga.Equals(symbolSet));
		    this._modelListener.SelectSymbolSet(ngo);
		}

		/// <summary>
		/// An exception from the cast or the action is swallowed, and only then is the meta object
		/// handed back with commit false. On success nothing is written here; the change stays in
		/// the cached modifiable object until Save.
		/// </summary>
		private void ModifyOpcUaCommunicationObject(GenericOpcUaCommunicationObjectModifyingAction action) {
			IMetaObject moTemp = this.GetObjectToModify();
		    bool bSetObject = false;
		    try {
		        var bit = (OpcUaCommunicationObject)moTemp.Object;
		        action(bit);
		    } catch {
		        bSetObject = true;
		    } finally {
		        if (bSetObject)
		            APEnvironment.ObjectMgr.SetObject(moTemp, false, this);
		    }
		}
        
        /// <summary>
        /// Matches added or renamed publishing objects whose parent is this object.
        /// </summary>
        private bool IsChildOfOurObject(IMetaObjectStub mos) {
		    if (!typeof(IecSymbolPublishingObject).IsAssignableFrom(mos.ObjectType))
		        return false;

		    if (this.GetObjectToRead() == null)
		        return false;
			return this.MetaObject.ObjectGuid == mos.ParentObjectGuid;
		}
		
		/// <summary>
		/// A removal gives only GUIDs, so the removed GUID is looked up among the listed symbol
		/// sets; this relies on the list being built.
		/// </summary>
		private bool IsChildOfOurObject(Guid gdChild, Guid gdParent) {
		    if (this.GetObjectToRead() == null)
		        return false;
		    if (this.MetaObject.ObjectGuid != gdParent)
		        return false;
		    return this._symbolSets.Where(ngo => ngo != null).Select(ngo => ngo.Guid).Any(gd => gd == gdChild);
		}
		
		/// <summary>
		/// True for a symbol configuration that shares this object's owning application.
		/// </summary>
		private bool IsSymbolConfigurationOfOurApplication(IMetaObjectStub mos) {
		    if (!typeof(ISymbolConfigObject).IsAssignableFrom(mos.ObjectType))
		        return false;

		    IMetaObjectStub moSelf = APEnvironment.ObjectMgr.GetMetaObjectStub(this.ProjectHandle, this.ObjectGuid);
			return APEnvironment.ObjectMgrUtilities.HaveSameParent(moSelf, mos, typeof (IApplicationObject));
		}

		/// <summary>
		/// False unless the GUID is an application; then true if any symbol configuration lies
		/// below it.
		/// </summary>
		private bool ExistsSymbolConfigurationInOurApplication(Guid gdParent) {
		    IMetaObjectStub moSelf = APEnvironment.ObjectMgr.GetMetaObjectStub(this.ProjectHandle, gdParent);
			if (!typeof(IApplicationObject).IsAssignableFrom(moSelf.ObjectType))
				return false;
			return APEnvironment.ObjectMgrUtilities.GetAllMetaObjectStubs(this.ProjectHandle, typeof (ISymbolConfigObject), gdParent).Any();
		}

		private IecSymbolPublishingObject GetIecSymbolPublishingObject(NameGuidObject ngo) {
			IMetaObject mo = this.GetIecSymbolPublishingObject(ngo.Guid, bToModify: false);
			return mo?.Object as IecSymbolPublishingObject;
		}

		/// <summary>
		/// Null for a GUID unknown in the project, so callers get no object to change.
		/// </summary>
		private IMetaObject GetIecSymbolPublishingObject(Guid gdObject, bool bToModify) {
			if (!APEnvironment.ObjectMgr.ExistsObject(this.ProjectHandle, gdObject))
                return null;

			if (bToModify)
				return APEnvironment.ObjectMgr.GetObjectToModify(this.ProjectHandle, gdObject);

			return APEnvironment.ObjectMgr.GetObjectToRead(this.ProjectHandle, gdObject);
		}

		#endregion
		
	    #region IOpcUaCommunicationViewListener implementation
    
	    /// <summary>
	    /// The view must call this, or tree events keep reaching this presenter.
	    /// </summary>
	    public void PresentationLayerDestroyed() {
			APEnvironment.EventObserver.UnregisterObjectTreeStructureChangeListener(this);
		}
		
		/// <summary>
		/// A choice equal to the stored value by AreEqual does nothing. Otherwise one undo step
		/// changes the set and, if the chosen publishing object has user management for access
		/// rights or string node IDs on, switches those off.
		/// </summary>
		public void SymbolSetChanged(NameGuidObject symbolSet) {
			OpcUaCommunicationObject obj = this.GetOpcUaCommunicationObjectToRead();
			if (obj == null)
				return;

			if (!NameGuidObject.AreEqual(symbolSet, obj.Configuration.PlcOpenSymbolSet)) {
				var liuas = new List<IUndoableAction>();
				liuas.Add(new ChangePlcOpenSymbolSetAction(obj.Configuration.PlcOpenSymbolSet, symbolSet, this));

				IecSymbolPublishingObject spo = this.GetIecSymbolPublishingObject(symbolSet);
				if (spo != null) {
					if (spo.UseUsermanagmentForAccessRights)
						liuas.Add(new ChangeUseUserMgmtForAccessRightsAction(symbolSet.Guid, false, this));

				    if (spo.NodeIdAsString)
				        liuas.Add(new ChangeNodeIdAsStringAction(symbolSet.Guid, false, this));
				}

				this.ExecuteUndoableActions(liuas);
			}
		}

		/// <summary>
		/// Called by ChangePlcOpenSymbolSetAction on redo and undo; rebuilding the list afterwards
		/// makes the view's selection follow the value.
		/// </summary>
		public void ChangePlcOpenSymbolSet(NameGuidObject symbolSet) {
			this.ModifyOpcUaCommunicationObject(
				co => {
                    co.Configuration.PlcOpenSymbolSet = symbolSet;
                }
			);
		    this.DetermineSymbolSetsAndSelectStoredEntry();
		}

		/// <summary>
		/// Opens the publishing object for modification; the finally block always hands it back,
		/// committing only when it was a publishing object and the flag was set.
		/// </summary>
		public void ChangeUseUserMgmtForAccessRights(Guid gdObject, bool bUseUserMgmtForAccessRights) {
			IMetaObject moTemp = null;
			bool bValidChange = false;
		    try {
				moTemp = this.GetIecSymbolPublishingObject(gdObject, bToModify: true);
				var icpObj = moTemp?.Object as IecSymbolPublishingObject;
				if (icpObj != null) {
					icpObj.UseUsermanagmentForAccessRights = bUseUserMgmtForAccessRights;
					bValidChange = true;
				}
		    } finally {
		        if (moTemp != null)
					APEnvironment.ObjectMgr.SetObject(moTemp, bValidChange, this);
			}
		}
		
        /// <summary>
        /// Same pattern as ChangeUseUserMgmtForAccessRights, for the node ID flag.
        /// </summary>
        public void ChangeNodeIdAsString(Guid gdObject, bool nodeIdAsString) {
			IMetaObject moTemp = null;
			bool bValidChange = false;
		    try {
				moTemp = this.GetIecSymbolPublishingObject(gdObject, bToModify: true);
				var icpObj = moTemp?.Object as IecSymbolPublishingObject;
				if (icpObj != null) {
					icpObj.NodeIdAsString = nodeIdAsString;
					bValidChange = true;
				}
		    } finally {
		        if (moTemp != null)
					APEnvironment.ObjectMgr.SetObject(moTemp, bValidChange, this);
			}
		}
		
	    #endregion

	    #region IObjectTreeStructureChangeListener implementation

	    /// <summary>
	    /// A new child publishing object refreshes the list. A new symbol configuration in the same
	    /// application disables the selector and resets the stored set to Empty outside the undo
	    /// manager, skipped when no list was built.
	    /// </summary>
	    public void ObjectAdded(IMetaObjectStub mos) {
		    if (this.IsChildOfOurObject(mos))
				this.DetermineSymbolSetsAndSelectStoredEntry();
			else if (this.IsSymbolConfigurationOfOurApplication(mos)) {
				this._modelListener.SetEnabled(EEditorPosition.PlcOpenSymbolSet, false);
				
				if (this._symbolSets == null)
					return;
				
				// The first entry is the shared Empty instance, so this reference comparison finds
				// it.
				NameGuidObject ngo = this._symbolSets.FirstOrDefault(candidate => NameGuidObject.Empty == candidate);
				this.ModifyOpcUaCommunicationObject(
					co => {
						co.Configuration.PlcOpenSymbolSet = ngo;
						this._modelListener.SelectSymbolSet(ngo);
					}
				);
		    }
		}

		public void ObjectRenamed(IMetaObjectStub mos, string stOldName) {
		    if (this.IsChildOfOurObject(mos))
				this.DetermineSymbolSetsAndSelectStoredEntry();
		}

		/// <summary>
		/// Outside compatibility mode removals are ignored. Removing a listed symbol set refreshes
		/// the list; any other removal re-enables the selector when no owning application is found
		/// or it has no symbol configuration left.
		/// </summary>
		public void ObjectRemoved(Guid gdRemovedObject, Guid gdParent) {
			if (!SupportedFeatures.Instance.SymbolSetCompatibilityMode)
				return;
			if (this.IsChildOfOurObject(gdRemovedObject, gdParent))
				this.DetermineSymbolSetsAndSelectStoredEntry();
		    else {
		        IMetaObjectStub mosApp = APEnvironment.ObjectMgrUtilities.FindOwningObject(this.ProjectHandle, this.ObjectGuid, typeof (IApplicationObject));
		        if (mosApp == null || !this.ExistsSymbolConfigurationInOurApplication(mosApp.ObjectGuid))
                    this._modelListener.SetEnabled(EEditorPosition.PlcOpenSymbolSet, true);
		    }
        }
        
	    #endregion
	}
}
