// Stand-in for the host: an editor's undo manager (undo/redo stacks of steps: one action or one compound action).
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core.Objects;

namespace _3S.ElreVia.StandIn
{
    // The plug-in runs each action itself (Redo) before it adds it; Undo and Redo run a whole step and report each action's result.
    internal class UndoManager : IUndoManager
    {
        private readonly Stack<List<IUndoableAction>> _undoSteps = new Stack<List<IUndoableAction>>();
        private readonly Stack<List<IUndoableAction>> _redoSteps = new Stack<List<IUndoableAction>>();
        private List<IUndoableAction> _compound;
        private int _nCompoundDepth;

        public event EventHandler<UndoEventArgs> ActionUndone;

        public event EventHandler<UndoEventArgs> ActionRedone;

        public bool CanUndo => _undoSteps.Count > 0;

        public bool CanRedo => _redoSteps.Count > 0;

        public void AddAction(IUndoableAction action)
        {
            _redoSteps.Clear();
            if (_nCompoundDepth > 0)
            {
                _compound.Add(action);
            }
            else if (!(CanUndo && _undoSteps.Peek().Count == 1 && _undoSteps.Peek()[0].Merge(action)))
            {
                _undoSteps.Push(new List<IUndoableAction> { action });
            }
        }

        // Compound actions may nest: the outermost one makes the step.
        public void BeginCompoundAction(string stDescription)
        {
            if (_nCompoundDepth++ == 0)
            {
                _compound = new List<IUndoableAction>();
            }
        }

        public void EndCompoundAction()
        {
            if (--_nCompoundDepth == 0 && _compound.Count > 0)
            {
                _undoSteps.Push(_compound);
            }
        }

        public void Undo()
        {
            List<IUndoableAction> step = _undoSteps.Pop();
            foreach (IUndoableAction action in Enumerable.Reverse(step))
            {
                ActionUndone?.Invoke(this, new UndoEventArgs(action.Undo()));
            }
            _redoSteps.Push(step);
        }

        public void Redo()
        {
            List<IUndoableAction> step = _redoSteps.Pop();
            foreach (IUndoableAction action in step)
            {
                ActionRedone?.Invoke(this, new UndoEventArgs(action.Redo()));
            }
            _undoSteps.Push(step);
        }
    }
}
