/*
 * Runs editor actions through the editor's undo manager so that each batch becomes one compound
 * undo step. It also answers and performs the standard undo and redo commands, and forwards undo
 * and redo notifications to a callback. The constructor subscribes to the manager's ActionRedone
 * and ActionUndone events only when the editor has a manager, and the finalizer detaches them
 * under the same condition. Without a manager, actions are still applied through Redo but nothing
 * is recorded, and undo and redo report as unavailable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELREVIA.IecSymbolPublishing.UI.Actions;
using _3S.ElreVia.Core.Objects;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
    internal abstract class AbstractUndoRedoPerformer : IUndoRedoPerformer
    {
        protected IecSymbolPublishingEditor _iecSymbolPublishingEditor;
        private readonly IUndoManager _undoMgr;
        /// <summary>
        /// Set only when the constructor attached the handlers, so the finalizer detaches only
        /// handlers it attached.
        /// </summary>
        private readonly bool _bEventHandlerRegistered;
        private readonly OnActionUndoneOrRedoneEventHandler _eventHandler;

        protected AbstractUndoRedoPerformer(IecSymbolPublishingEditor editor, OnActionUndoneOrRedoneEventHandler eventHandler)
        {
            _iecSymbolPublishingEditor = editor;
            _eventHandler = eventHandler;
            _undoMgr = editor.UndoManager;
            if (null != _undoMgr)
            {
                _undoMgr.ActionRedone += OnActionUndoneOrRedone;
                _undoMgr.ActionUndone += OnActionUndoneOrRedone;
                _bEventHandlerRegistered = true;
            }
        }

        ~AbstractUndoRedoPerformer()
        {
            if (_bEventHandlerRegistered)
            {
                _undoMgr.ActionRedone -= OnActionUndoneOrRedone;
                _undoMgr.ActionUndone -= OnActionUndoneOrRedone;
            }
        }

        /// <summary>
        /// An empty sequence does nothing, so no empty compound action is opened. Each action is
        /// applied with Redo and then added to the manager. The finally block closes the compound
        /// action even when Redo or AddAction throws, so the manager is never left with an open
        /// compound action. Actions added before the throw stay in that compound action.
        /// </summary>
        public void ExecuteUndoableActions(IEnumerable<IUndoableAction> undoableActions)
        {
            if (undoableActions.Any())
            {
                if (null == _undoMgr) // no undo manager => work without
                {
                    foreach (IUndoableAction undoableAction in undoableActions)
                        undoableAction.Redo();
                }
                else
                {
                    try
                    {
                        _undoMgr.BeginCompoundAction(string.Empty);
                        foreach (IUndoableAction undoableAction in undoableActions)
                        {
                            undoableAction.Redo();
                            _undoMgr.AddAction(undoableAction);
                        }
                    }
                    finally
                    {
                        _undoMgr.EndCompoundAction();
                    }
                }
            }
        }
        /// <summary>
        /// A null action is ignored. Otherwise it runs as a one-element batch, which gives it its
        /// own compound undo step.
        /// </summary>
        public void ExecuteUndoableAction(IUndoableAction undoableAction)
        {
            if (undoableAction != null)
            {
                ExecuteUndoableActions(new [] { undoableAction });
            }
        }

        /// <summary>
        /// Only the undo and redo command GUIDs are answered. Any other GUID, or a missing manager
        /// or editor, yields false.
        /// </summary>
        public bool CanExecuteStandardCommand(Guid commandGuid)
        {
            if (null != _undoMgr && null != _iecSymbolPublishingEditor)
            {
                if (Guids.EDIT_UNDO == commandGuid)
                {
                    return _undoMgr.CanUndo;
                }
                if (Guids.EDIT_REDO == commandGuid)
                {
                    return _undoMgr.CanRedo;
                }
            }

            return false;
        }

        /// <summary>
        /// Other GUIDs are ignored. Unlike CanExecuteStandardCommand, this method does not check
        /// for an editor.
        /// </summary>
        public void ExecuteStandardCommand(Guid commandGuid)
        {
            if (null != _undoMgr)
            {
                if (Guids.EDIT_UNDO == commandGuid)
                {
                    _undoMgr.Undo();
                }
                else if (Guids.EDIT_REDO == commandGuid)
                {
                    _undoMgr.Redo();
                }
            }
        }
        /// <summary>
        /// Only results that are AbstractAction instances reach the callback. Other results are
        /// dropped silently, and so is every result when no callback was given.
        /// </summary>
        private void OnActionUndoneOrRedone(object sender, UndoEventArgs e)
        {
            AbstractAction abstractAction = e.Result as AbstractAction;

            if (null != abstractAction && null != _eventHandler)
                _eventHandler(abstractAction);
        }
    }
}
