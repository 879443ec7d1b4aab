namespace ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync
{
    using System.Collections.Generic;
    using ELREVIA.IecSymbolPublishing.UI.Presenter;
    using _3S.ElreVia.Core.Messages;
    using _3S.ElreVia.Core.Objects;

    /// <summary> Interface for synchronisation. </summary>
    public interface ISynchronization
    {
        /// <summary>
        /// Gets the severity of the synchronization.
        /// <para> note: Important during compilation in order to determine potential corrective compiler messages</para>
        /// </summary>
        Severity Severity { get; }

        /// <summary>
        /// Gets the affected columns of the synchronization.
        /// <para> note: Important in order to update the view</para>
        /// </summary>
        IEnumerable<int> AffectedColumns { get; }

        /// <summary>
        /// Gets an value indicating whether the synchronization can create an action for undo/redo
        /// </summary>
        bool CanCreateAction { get; }

        /// <summary>
        /// Creates a (possibly empty) action for undo/redo
        /// </summary>
        /// <param name="undoRedoPerformer">The undo/redo performer the synchronization will be performed on.</param>
        /// <returns> A created action for undo/redo </returns>
        IUndoableAction CreateAction(IUndoRedoPerformer undoRedoPerformer);

        /// <summary>
        /// Creates a message for a problem caused by the synchronization.
        /// </summary>
        /// <param name="lPosition">Position of the variable the synchronization effects.</param>
        /// <returns>
        /// A message based on <see cref="IMessage"/> and containing the appropriate text for the problem.
        /// </returns>
        IMessage CreateMessage(long lPosition);
    }
}
