/*
 * Shows one user-defined data type entry of a data type set as a tree-table row. Column 0 shows
 * and renames the symbol type, and column 2 hands out a cached navigation link provider for the
 * IEC type. Renames are checked against the set for uniqueness, then wrapped in an undoable action
 * that the undo/redo performer runs. Tooltips for columns 1 and 2 are built from the
 * synchronizations that DetermineSynchronizations stores on the node. Equality and hashing rest
 * only on the entry Id, and the struct at the end pairs a node with an integer index.
 */
using System;
using System.Drawing;
using System.Linq;

using _3S.ElreVia.Core.LanguageModel;

using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Controls;
using _3S.ElreVia.Controls.Controls;

using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.DataType;
using OnlyHintProvidingSynchronization = ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.OnlyHintProvidingSynchronization;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Actions;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    [System.Diagnostics.DebuggerDisplay("SymbolType = {DataTypeEntry.SymbolType}, IecType = {DataTypeEntry.IecType}")]
    public class IecDataTypeSetNode : IecDataTypeNode, ITreeTableNode2
    {
        /// <summary>
        /// The facade reports rename errors and takes part in unique naming, the performer runs
        /// rename actions, and the view listener is handed to the column 2 link provider.
        /// </summary>
        public IecDataTypeSetNode(
            IecDataTypeEntry dtEntry,
            IecDataTypeSet dataTypeSet,
            IAPEnvironmentFacade apEnvironmentFacade,
            IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer,
            IViewListenerSupportsNavigation viewListener)
                : base(dtEntry, dataTypeSet)
        {
            _apEnvironmentFacade = apEnvironmentFacade;
            _viewListener = viewListener;
            _dataTypeUndoRedoPerformer = dataTypeUndoRedoPerformer;
        }

        private readonly IAPEnvironmentFacade _apEnvironmentFacade;
        private readonly IViewListenerSupportsNavigation _viewListener;
        private readonly IDataTypeUndoRedoPerformer _dataTypeUndoRedoPerformer;

        /// <summary>
        /// These images are converted once from icon handles and shared by every node; GetImage
        /// picks one of them per POU kind.
        /// </summary>
        private static readonly Image IMAGE_USERDEF = Bitmap.FromHicon(Icons.Userdefined.Handle);
        private static readonly Image IMAGE_DUT = Bitmap.FromHicon(Icons.DUT.Handle);
        private static readonly Image IMAGE_POU = Bitmap.FromHicon(Icons.POU.Handle);
        private static readonly Image IMAGE_GVL = Bitmap.FromHicon(Icons.GVL.Handle);

        /// <summary>
        /// Created on the first GetValue call for column 2 and reused afterwards, so that column
        /// always returns the same provider instance for this node.
        /// </summary>
        private LinkLabelNavigationContentProvider? _llnContentProviderIecType = null;

        /// <summary>
        /// The column index is ignored, so every column gets the same image. Function blocks and
        /// programs share the POU icon, and any kind not listed falls back to the user-defined
        /// icon. The choice is also stored in Image before it is returned.
        /// </summary>
        public override Image GetImage(int nColumnIndex)
        {
            switch (IecSign.POUType)
            {
                case Operator.FunctionBlock:
                case Operator.Program:
                    Image = IMAGE_POU;
                    break;
                case Operator.DataUnit:
                    Image = IMAGE_DUT;
                    break;
                case Operator.Runnable:
                    Image = IMAGE_GVL;
                    break;
                default:
                    Image = IMAGE_USERDEF;
                    break;
            }

            return Image;
        }

        /// <summary>
        /// The helper's result replaces Synchronizations on this node, and its worst hint severity
        /// is returned to the caller.
        /// </summary>
        public override Severity DetermineSynchronizations()
        {
            Synchronizations = IecDataTypeSetNodeSynchronizationHelper.Instance.DetermineSynchronizations(this, out var eHintSeverity);
            return eHintSeverity;
        }

        /// <summary>
        /// Column 0 yields the name string, column 2 a provider object rather than text, and every
        /// other column, including 1, yields an empty string.
        /// </summary>
        public override object? GetValue(int nColumnIndex)
        {
            switch (nColumnIndex)
            {
                case 0:
                    return DataTypeEntry.SymbolType;
                case 2:
                    if (_llnContentProviderIecType == null)
                    {
                        // The cast requires the entry to be a UserDefDataTypeEntry; any other
                        // entry type throws InvalidCastException on first access.
                        _llnContentProviderIecType = new LinkLabelNavigationContentProvider(
                            _viewListener,
                            EEditorPosition.DataTypeSet,
                            2,
                            EEditorPosition.DataTypeBrowser,
                            (UserDefDataTypeEntry)DataTypeEntry,
                            true);
                    }
                    return _llnContentProviderIecType;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Only column 0 changes data, and any other column goes straight to the change
        /// notification below.
        /// </summary>
        public override void SetValue(int nColumnIndex, object? value)
        {
            if (nColumnIndex == 0)
            {
                string oldSymbolType = DataTypeEntry.SymbolType;
                string newSymbolType = (string)value!;
                // string.Equals is ordinal and case-sensitive, so changing "Foo" to "foo"
                // continues to the checks below.
                if (oldSymbolType.Equals(newSymbolType))
                    return;

                // A name already used in the set is rejected with an error message, and the entry
                // keeps its old name.
                if (DataTypeSet.ContainsDataType(newSymbolType))
                {
                    _apEnvironmentFacade.ShowErrorMessage(string.Format(Strings.Information_TypeNameAlreadyUsed, newSymbolType), "Information_TypeNameAlreadyUsed");
                    return;
                }

                // The set's returned name is the one used from here on; if it comes back equal to
                // the old name, no action is created.
                newSymbolType = DataTypeSet.UpdateDataTypeWithUniqueName((UserDefDataTypeEntry)DataTypeEntry, newSymbolType, _apEnvironmentFacade);
                if (newSymbolType.Equals(oldSymbolType))
                    return;

                // The action records the entry Id with both names. Running it through the
                // performer, instead of assigning the name directly, puts the rename into undo
                // history. The model is cast with as, so a different model type passes null.
                IUndoableAction action = ChangeDataTypeEntrySymbolTypeAction.CreateAction(
                    DataTypeEntry.Id,
                    oldSymbolType,
                    newSymbolType,
                    this,
                    this.Model as IecDataTypeSetTreeTableModel,
                    _dataTypeUndoRedoPerformer);
                _dataTypeUndoRedoPerformer.ExecuteUndoableAction(action);
            }

            // In any case, raise changed event so that eventual member synchronizations can be shown immediately (e.g. when symbol type is changed: All members of dependent data types must be synchronized)
            Model.RaiseChanged(new TreeTableModelEventArgs(Parent, -1, this));
        }

        /// <summary>
        /// Columns 0 and 2 accept edits; column 1 only shows hints.
        /// </summary>
        public override bool IsEditable(int nColumnIndex) => nColumnIndex == 0 || 2 == nColumnIndex;

        /// <summary>
        /// Returns empty when no hint severity is available. For column 1 there are two cases. If
        /// hint-only synchronizations touch column 1 and no member synchronizations exist, only
        /// those hints are listed, with no heading. Otherwise the Synchronize_Hint heading is used,
        /// and member synchronizations are listed together with the column 1 hints. For example,
        /// one column 1 hint plus one member synchronization gives the second case, with both
        /// entries listed.
        /// </summary>
        public string GetToolTipText(int nColumnIndex)
        {
            if (!HintSeverityHelper.IsSeverityAvailable(HintSeverity))
                return string.Empty;
            switch (nColumnIndex)
            {
                case 1:
                    // check whether it can be hard synchronized (besides member synchronizations, which would change e.g. array elements)
                    if (Synchronizations.Any(sync => sync is OnlyHintProvidingSynchronization && sync.AffectedColumns.Contains(nColumnIndex)))
                    {
                        if (!Synchronizations.Any(sync => sync is IMemberSynchronization))
                        {
                            return HintSeverityHelper.BuildTooltipText(Synchronizations, string.Empty,
                                    synchronization => synchronization is OnlyHintProvidingSynchronization && synchronization.AffectedColumns.Contains(nColumnIndex));
                        }
                    }
                    return HintSeverityHelper.BuildTooltipText(Synchronizations, Strings.Synchronize_Hint,
                            synchronization => synchronization is IMemberSynchronization || (synchronization is OnlyHintProvidingSynchronization && synchronization.AffectedColumns.Contains(nColumnIndex)));
                case 2:
                    // Column 2 lists every non-member synchronization whose affected columns
                    // include 2.
                    return HintSeverityHelper.BuildTooltipText(Synchronizations, string.Empty,
                            synchronization => !(synchronization is IMemberSynchronization) && (-1 == nColumnIndex || synchronization.AffectedColumns.Contains(nColumnIndex)));
                default:
                    return string.Empty;
            }
        }

        public override bool Equals(object? obj)
        {
            // Any object that is not an IecDataTypeSetNode, including null, is unequal.
            if (!(obj is IecDataTypeSetNode otherNode))
                return false;

            return DataTypeEntry.Id == otherNode.DataTypeEntry.Id;
        }
        /// <summary>
        /// Derived only from the entry Id, to stay consistent with Equals. The multiplication is
        /// unchecked, so an overflow wraps around instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int result = -2119957805 * DataTypeEntry.Id.GetHashCode();
                return result;
            }
        }
    }

    /// <summary>
    /// Represents unique identifiable <see cref="IecDataTypeSetNode"/>, where index represents the identifier.
    /// </summary>
    public struct IndexedIecDataTypeSetNode
    {
        public IndexedIecDataTypeSetNode(int index, IecDataTypeSetNode node)
        {
            Index = index;
            DataTypeSetNode = node;
        }

        public int Index { get; }

        public IecDataTypeSetNode DataTypeSetNode { get; }
    }
}
