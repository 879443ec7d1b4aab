/*
 * Undoable action that switches the PLCopen symbol set stored on an OPC UA communication object
 * between two values through a performer. Redo applies the new value, Undo restores the old one,
 * and both return the action itself.
 */
using System;

using ELREVIA.IecSymbolPublishing.UI.Actions;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Infrastructure;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.UI.Presenter;

using _3S.ElreVia.Core.Objects;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.UI.Actions {
	internal class ChangePlcOpenSymbolSetAction : AbstractAction, IUndoableAction {
	    #region fields
	    
	    private readonly NameGuidObject             _oldSymbolSet;
	    private readonly NameGuidObject             _newSymbolSet;
	    
	    private readonly IOpcUaCommunicationUndoRedoPerformer  _undoRedoPerformer;
	    
	    #endregion

		#region construction

        /// <summary>
        /// The performer is the presenter, which writes the value to the object and rebuilds the
        /// view's list.
        /// </summary>
        internal ChangePlcOpenSymbolSetAction(NameGuidObject oldSymbolSet, NameGuidObject newSymbolSet, IOpcUaCommunicationUndoRedoPerformer undoRedoPerformer) {
			_newSymbolSet = newSymbolSet;
			_oldSymbolSet = oldSymbolSet;
			
			_undoRedoPerformer = undoRedoPerformer;
		}

		#endregion
        
        #region IUndoableAction implementation

		/// <summary>
		/// The old set may be null, hence the null-conditional; the new set is dereferenced
		/// directly, so it must not be null.
		/// </summary>
		public string Description => String.Format(StringsOpcUa.ChangePlcOpenSymbolSetAction_Description, _oldSymbolSet?.Name, _newSymbolSet.Name);

		public object Redo() {
			_undoRedoPerformer.ChangePlcOpenSymbolSet(_newSymbolSet);
			return this;
		}

		public object Undo() {
			_undoRedoPerformer.ChangePlcOpenSymbolSet(_oldSymbolSet);
			return this;
		}

		#endregion
	}
}
