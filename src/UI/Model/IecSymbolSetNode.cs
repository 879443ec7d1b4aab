/*
 * Wraps one published symbol entry as a leaf row of the symbol set table, turning its name, full
 * path, IEC type, symbol type, access rights and comment into cell values, icons and tooltips. A
 * bit set of message ids held on the node drives validity, the per-column error checks, read-only
 * link cells and which symbol types may be picked. RefreshDataType swaps in a new data type set
 * and recomputes the not-found flag, and cached cell content providers are then rebuilt on the
 * next read. Edits go through a singleton helper that turns them into undoable actions and then
 * raises a change event on the owning model.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.AccessRights;
using ELREVIA.IecSymbolPublishing.UI.Actions;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    /// <summary>
    /// Pairs a symbol set node with an integer position; both values are fixed at construction.
    /// </summary>
    public struct IndexedIecSymbolSetNode
    {
        public IndexedIecSymbolSetNode(int index, IecSymbolSetNode node)
        {
            Index = index;
            SymbolSetNode = node;
        }

        public int Index { get; }
        public IecSymbolSetNode SymbolSetNode { get; }
    }

    /// <summary>
    /// Leaf row for one symbol set item; equality and hash code follow the item Id, so two node
    /// instances over the same item compare equal.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Name = {SymbolSetItem.Name}, FullPath = {SymbolSetItem.FullPath}")]
    public class IecSymbolSetNode : AbstractTreeTableNodeSupportsSynchronize, ITreeTableNode2, ITreeTableNodeSupportsFilter, ITreeTableNodeProvidesIcon, ITreeTableNodeSupportsAdditionalSymbol
    {
        /// <summary>
        /// The icons are created once from the shared handles and reused by every node; GetImage
        /// returns the problem image for error severity and the warning image otherwise.
        /// </summary>
        private static readonly System.Drawing.Image IMAGE_PROBLEM = Bitmap.FromHicon(Icons.Problem.Handle);
        private static readonly Image IMAGE_WARNING = Bitmap.FromHicon(Icons.Warning.Handle);
        private readonly IAPEnvironmentFacade _apEnvironmentFacade;
        private readonly IViewListenerSupportsNavigation _viewListener;
        private readonly ISymbolPublishingUndoRedoPerformer _symbolPublishingUndoRedoPerformer;
        /// <summary>
        /// Bit set of message ids for this item; None means valid, and single bits are set, cleared
        /// or tested by RefreshDataType, the edit helper and IsErrorInColumn.
        /// </summary>
        protected EMessageId _eErrorMessageIds;

        private bool _bIsValid;
        private IecDataTypeSet _symbolMapProvider;
        /// <summary>
        /// Cached link cell providers, created on the first GetValue for their column and set to
        /// null whenever their read-only state may change, so that they are rebuilt.
        /// </summary>
        private LinkLabelNavigationContentProvider _llnContentProviderFullPath;
        private LinkLabelNavigationContentProvider _llnContentProviderSymbolType;
        private LinkLabelNavigationContentProvider _llnContentProviderIecType;
        /// <summary>
        /// Symbol types that match the item's IEC type, built on first use and discarded by Reset
        /// when the data type set is replaced.
        /// </summary>
        private readonly ResettableLazy<IecTypeComboBoxItem[]> AvailableSymbolTypeItems;

        public IecSymbolSetNode(IecSymbolSetItem item, IecSymbolSet symbolSet, ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing.IecDataTypeSet symbolMapProvider, EMessageId eErrorMessageIds, IAPEnvironmentFacade apEnvironmentFacade, ISymbolPublishingUndoRedoPerformer symbolPublishingUndoRedoPerformer, IViewListenerSupportsNavigation viewListener)
        {
            SymbolSetItem = item;
            SymbolSet = symbolSet;
            _eErrorMessageIds = eErrorMessageIds;
            Signature = item.GetRelevantSignature();
            _symbolMapProvider = symbolMapProvider;
            // Validity is fixed here from the initial flags and is recomputed only by
            // RefreshDataType.
            _bIsValid = eErrorMessageIds == EMessageId.None;
            // Each matching data type entry becomes a combo box item. An entry is marked valid
            // when the node is valid or when its symbol type differs from the item's current one,
            // so on an invalid node only the current type is flagged invalid.
            AvailableSymbolTypeItems = new ResettableLazy<IecTypeComboBoxItem[]>(() => _symbolMapProvider.GetAllMatchingDataTypeEntries(SymbolSetItem.IecType).Select((t, id) => new IecTypeComboBoxItem(_bIsValid || !SymbolSetItem.SymbolType.Equals(t.SymbolType), t.SymbolType)).ToArray());
            _apEnvironmentFacade = apEnvironmentFacade;
            _viewListener = viewListener;
            _symbolPublishingUndoRedoPerformer = symbolPublishingUndoRedoPerformer;
        }

        /// <summary>
        /// Must be called with the new data type set whenever types change, because the cached
        /// selectable list, the not-found flag, the synchronizations and the link providers all
        /// depend on it.
        /// </summary>
        internal void RefreshDataType(IecDataTypeSet symbolMapProvider)
        {
            _symbolMapProvider = symbolMapProvider;
            AvailableSymbolTypeItems.Reset();

            // The type counts as found when the set contains it, when the IEC type is an enum, or
            // when the item is not of a user-defined type; only user-defined non-enum types
            // missing from the set get the error.
            if (symbolMapProvider.ContainsDataType(SymbolSetItem.SymbolType) || SymbolSetItem.IecType.IsEnum || !SymbolSetItem.IsUserDefType)
            {
                // The XOR only runs when the bit is set, so it clears it; toggling without this
                // check would set the flag on items that never had it.
                if (EMessageId.None != (_eErrorMessageIds & EMessageId.ErrSymbolTypeNotFound))
                {
                    _eErrorMessageIds ^= EMessageId.ErrSymbolTypeNotFound; 
                }
            }
            else
            {
                _eErrorMessageIds |= EMessageId.ErrSymbolTypeNotFound;
            }
            // Recomputed after the flag change so that the lazily rebuilt selectable list sees the
            // new validity when it is next evaluated.
            _bIsValid = _eErrorMessageIds == EMessageId.None;
            ResetSynchronizations();
            var hint = HintSeverity;
            // Dropped so that GetValue recreates them with read-only states that match the new
            // error flags and icons.
            _llnContentProviderFullPath = null;
            _llnContentProviderIecType = null;
            _llnContentProviderSymbolType = null;
        }

        /// <summary>
        /// Only user-defined types offer a selection. With a symbol type error, one matching entry
        /// is enough, since it may replace the broken type; without an error, more than one is
        /// needed, because a single entry is just the current type. Example: one entry and no error
        /// gives false, while one entry with the error flag gives true.
        /// </summary>
        internal bool SupportsSelectionOfSymbolType()
        {
            if (SymbolSetItem.IsUserDefType)
            {
                var items = AvailableSymbolTypeItems.Value;
                return IsErrorInColumn(IecSymbolSetTreeTableModel.COLUMNIDX_SYMBOLTYPE) ? (items.Any()) :  1 < items.Count();
            }

            return false;
        }

        internal IEnumerable<IecTypeComboBoxItem> SelectableSymbolTypeItems { get { return AvailableSymbolTypeItems.Value; } }
        public IecSymbolSetItem SymbolSetItem { get; }
        public IecSymbolSet SymbolSet { get; }
        internal ISignature Signature { get; private set; }

        #region ITreeTableNode Members

        /// <summary>
        /// Set by the owner; it is passed as the parent in the change events raised after edits.
        /// </summary>
        public ITreeTableNode Parent { get; internal set; }

        /// <summary>
        /// Nodes are always leaves: they have no children, no child lookup and no index for any
        /// node.
        /// </summary>
        public int ChildCount
        {
            get { return 0; }
        }

        public bool HasChildren => false;

        public ITreeTableNode GetChild(int nIndex)
        {
            return null;
        }

        public int GetIndex(ITreeTableNode node)
        {
            return -1;
        }

        /// <summary>
        /// Returns a content provider for each column. Name and comment providers are built fresh
        /// on each call, while full path, symbol type and IEC type providers are cached.
        /// </summary>
        public virtual object GetValue(int nColumnIndex)
        {
            switch (nColumnIndex)
            {
                case IecSymbolSetTreeTableModel.COLUMNIDX_NAME:
                    return LinkLabelNavigationContentProvider.CreatePlainTextContentProvider(SymbolSetItem.Name);
                case IecSymbolSetTreeTableModel.COLUMNIDX_FULLPATH:
                    if (_llnContentProviderFullPath == null)
                    {
                        // The full path cell is read-only unless a hint icon is shown for this
                        // column.
                        bool isReadOnly = GetImage(nColumnIndex) == null;
                        _llnContentProviderFullPath = new LinkLabelNavigationContentProvider(_viewListener, EEditorPosition.SymbolSet, nColumnIndex, EEditorPosition.PrecompileSet, SymbolSetItem, isReadOnly);
                    }
                    return _llnContentProviderFullPath;
                case IecSymbolSetTreeTableModel.COLUMNIDX_SYMBOLTYPE:
                    if (_llnContentProviderSymbolType == null)
                    {
                        // The symbol type link stays read-only unless this column has the
                        // not-found error.
                        bool isReadOnly = !IsErrorInColumn(nColumnIndex);
                        _llnContentProviderSymbolType = new LinkLabelNavigationContentProvider(_viewListener, EEditorPosition.SymbolSet, nColumnIndex, EEditorPosition.DataTypeSet, SymbolSetItem, isReadOnly);
                    }
                    return _llnContentProviderSymbolType;
                case IecSymbolSetTreeTableModel.COLUMNIDX_ACCESSRIGHTS:
                    // Every access right option is offered, with the item's current right
                    // preselected.
                    var currentAccessRight = AccessRightComboBoxItem.CreateInstance(SymbolSetItem.AccessRights);
                    return new AccessRightComboBoxValue(AccessRightComboBoxItem.AllItems, currentAccessRight);
                case IecSymbolSetTreeTableModel.COLUMNIDX_COMMENT:
                    // Only the first non-empty line is shown, followed by an ellipsis when more
                    // lines follow. For example, a comment of "abc\r\n\r\ndef" shows as "abc...",
                    // and a comment made only of line breaks shows as empty.
                    var linefeedTexts = SymbolSetItem.Comment.Split(LineFeedDelimiters, StringSplitOptions.RemoveEmptyEntries);
                    var commentText = string.IsNullOrEmpty(SymbolSetItem.Comment) || linefeedTexts.Length == 0 ? string.Empty : linefeedTexts[0];
                    if (1 < linefeedTexts.Length)
                        commentText += "...";
                    return LinkLabelNavigationContentProvider.CreatePlainTextContentProvider(commentText);
                case IecSymbolSetTreeTableModel.COLUMNIDX_IECTYPE:
                  if (null == _llnContentProviderIecType)
                        _llnContentProviderIecType = new LinkLabelNavigationContentProvider(_viewListener, EEditorPosition.SymbolSet, nColumnIndex, EEditorPosition.PrecompileSet, SymbolSetItem, true);
                    return _llnContentProviderIecType;
                default:
                    // Unknown columns yield an empty string rather than a provider.
                    return string.Empty;
            }
        }

        static readonly char[] LineFeedDelimiters = new []{'\r', '\n'};

        public virtual void SetValue(int nColumnIndex, object value)
        {
            if (IecSymbolSetTreeTableModel.COLUMNIDX_SYMBOLTYPE == nColumnIndex)
            {
                // Dropped so that the next GetValue rebuilds the symbol type link with the
                // read-only state that follows the edit.
                _llnContentProviderSymbolType = null;
            }
            // The error flags are passed by reference so that the helper can change them in place,
            // as it does when a valid symbol type is picked.
            IecSymbolSetNodeSetValueHelper.Instance.SetValue(this, nColumnIndex, value, ref _eErrorMessageIds, _apEnvironmentFacade, _symbolPublishingUndoRedoPerformer);
        }

        /// <summary>
        /// Name and access rights are always editable and symbol type only for user-defined types;
        /// all other columns, including comment, are not editable.
        /// </summary>
        public virtual bool IsEditable(int nColumnIndex)
        {
            switch (nColumnIndex)
            {
                case IecSymbolSetTreeTableModel.COLUMNIDX_NAME:
                case IecSymbolSetTreeTableModel.COLUMNIDX_ACCESSRIGHTS:
                    return true;
                case IecSymbolSetTreeTableModel.COLUMNIDX_SYMBOLTYPE:
                    return SymbolSetItem.IsUserDefType;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A leaf has nothing to swap.
        /// </summary>
        public void SwapChildren(int nIndex1, int nIndex2)
        {
        }

        public ITreeTableModel Model { get; set; }

        #endregion

        #region ITreeTableNodeSupportsFilter Implementation

        /// <summary>
        /// Maps a column to its filter bit; access rights and unknown columns map to None and are
        /// left out of text filtering.
        /// </summary>
        public uint GetTextualFilter(int iColumnIndex)
        {
            var textFilter = (uint)ESymbolSetFilter.None;
            switch (iColumnIndex)
            {
                case IecSymbolSetTreeTableModel.COLUMNIDX_NAME:
                    textFilter = (uint)ESymbolSetFilter.Symbol;
                    break;
                case IecSymbolSetTreeTableModel.COLUMNIDX_FULLPATH:
                    textFilter = (uint)ESymbolSetFilter.FullPath;
                    break;
                case IecSymbolSetTreeTableModel.COLUMNIDX_SYMBOLTYPE:
                    textFilter = (uint)ESymbolSetFilter.SymbolType;
                    break;
                case IecSymbolSetTreeTableModel.COLUMNIDX_COMMENT:
                    textFilter = (uint)ESymbolSetFilter.Comment;
                    break;
                case IecSymbolSetTreeTableModel.COLUMNIDX_IECTYPE:
                    textFilter = (uint)ESymbolSetFilter.IecType;
                    break;
                default:
                    break;
            }

            return textFilter;
        }

        #endregion

        #region ITreeTableNodeProvidesIcon Implementation

        public System.Drawing.Image GetImage(int nColumnIndex)
        {
            // An icon shows only where the helper says this column should carry the current hint;
            // error severity gets the problem image and any other shown severity gets the warning
            // image.
            var severity = HintSeverity;
            if (HintSeverityHelper.IsToDisplayTooltip(severity, Synchronizations, nColumnIndex))
            {
                return severity == Severity.Error ? IMAGE_PROBLEM : IMAGE_WARNING;
            }
            return null;
        }

        /// <summary>
        /// Checks run in this order: a hint tooltip for the column wins, then the access right's
        /// display text, then the full comment when it spans several lines; anything else gets an
        /// empty string.
        /// </summary>
        public string GetToolTipText(int nColumnIndex)
        {
            if (HintSeverityHelper.IsToDisplayTooltip(HintSeverity, Synchronizations, nColumnIndex))
            {
                return HintSeverityHelper.BuildTooltipText(Synchronizations, string.Empty, nColumnIndex);
            }
            if (IecSymbolSetTreeTableModel.COLUMNIDX_ACCESSRIGHTS == nColumnIndex)
            {
                return AccessRightComboBoxItem.CreateInstance(SymbolSetItem.AccessRights).Text;
            }
            if (IecSymbolSetTreeTableModel.COLUMNIDX_COMMENT == nColumnIndex && IsMultiLineComment())
            {
                return SymbolSetItem.Comment;
            }
            return string.Empty;
        }

        #endregion

        #region DetermineSynchronizations implementation

        /// <summary>
        /// The helper computes both the synchronization list, which is stored on the node for icons
        /// and tooltips, and the overall severity returned to the base class.
        /// </summary>
        public override Severity DetermineSynchronizations()
        {
            Severity hintSeverity;
            Synchronizations = IecSymbolSetNodeSynchronizationHelper.Instance.DetermineSynchronizations(this, out hintSeverity);
            return hintSeverity;
        }

        #endregion

        #region ITreeTableNodeSupportsAdditionalSymbol Members

        /// <summary>
        /// Asks the column renderer to draw its extra symbol: the dropdown marker when a symbol
        /// type can be selected, and the multi-line marker when the comment has more than one line.
        /// </summary>
        public bool IsToDrawAdditionalSymbol(int nColumnIndex)
        {
            switch (nColumnIndex)
            {
                case IecSymbolSetTreeTableModel.COLUMNIDX_SYMBOLTYPE:
                    return SupportsSelectionOfSymbolType();
                case IecSymbolSetTreeTableModel.COLUMNIDX_COMMENT:
                    return IsMultiLineComment();
                default:
                    return false;
            }
        }

        public override bool Equals(object obj)
        {
            return obj is IecSymbolSetNode other && this.SymbolSetItem.Id == other.SymbolSetItem.Id;
        }

        public override int GetHashCode()
        {
            // Depends only on the Id, which keeps it consistent with Equals.
            return this.SymbolSetItem.Id.GetHashCode() * -2113357804;
        }

        #endregion

        /// <summary>
        /// Full path and IEC type share the invalid changed IEC type error and symbol type reports
        /// the not-found error; every other column never reports an error.
        /// </summary>
        internal bool IsErrorInColumn(int iColumnIndex)
        {
            switch (iColumnIndex)
            {
                case IecSymbolSetTreeTableModel.COLUMNIDX_NAME: return false;
                case IecSymbolSetTreeTableModel.COLUMNIDX_FULLPATH:
                  return EMessageId.ErrPublishedSymbolWithInvalidChangedIecType == (EMessageId.ErrPublishedSymbolWithInvalidChangedIecType & _eErrorMessageIds);
                case IecSymbolSetTreeTableModel.COLUMNIDX_SYMBOLTYPE:
                  return EMessageId.ErrSymbolTypeNotFound == (EMessageId.ErrSymbolTypeNotFound & _eErrorMessageIds);
                case IecSymbolSetTreeTableModel.COLUMNIDX_ACCESSRIGHTS: return false;
                case IecSymbolSetTreeTableModel.COLUMNIDX_COMMENT: return false;
                case IecSymbolSetTreeTableModel.COLUMNIDX_IECTYPE:
                  return EMessageId.ErrPublishedSymbolWithInvalidChangedIecType == (EMessageId.ErrPublishedSymbolWithInvalidChangedIecType & _eErrorMessageIds);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Counts only non-empty lines, so a trailing line break alone does not make a comment
        /// multi-line, but two lines of text do.
        /// </summary>
        private bool IsMultiLineComment()
        {
            var linefeedTexts = SymbolSetItem.Comment.Split(LineFeedDelimiters, StringSplitOptions.RemoveEmptyEntries);
            return 1 < linefeedTexts.Length;
        }
    }

    /// <summary>
    /// Stateless singleton that applies a cell edit through undoable actions and raises a model
    /// change event when something may have changed.
    /// </summary>
    class IecSymbolSetNodeSetValueHelper
    {
        public static IecSymbolSetNodeSetValueHelper Instance { get; } = new IecSymbolSetNodeSetValueHelper();

        private IecSymbolSetNodeSetValueHelper()
        {
        }

        /// <summary>
        /// Returns early without a change event when a rename is a no-op or is rejected. A symbol
        /// type edit whose value is not a combo box item still fires the event. Full path and IEC
        /// type edits are ignored silently, and access rights edits fire only when the right
        /// changes. Any other column, including comment, throws.
        /// </summary>
        internal void SetValue(IecSymbolSetNode symbolSetNode, int nColumnIndex, object value, ref EMessageId eErrorMessageIds, IAPEnvironmentFacade apEnvironmentFacade, ISymbolPublishingUndoRedoPerformer undoRedoPerformer)
        {
            bool bFireChanged = true;
            switch (nColumnIndex)
            {
                case IecSymbolSetTreeTableModel.COLUMNIDX_NAME:
                    var currentName = symbolSetNode.SymbolSetItem.Name;
                    var newName = (string)value;
                    // An unchanged name needs no action and raises no event.
                    if (currentName.Equals(newName))
                        return;

                    // A name already in the set is rejected with a message instead of being
                    // renamed.
                    if (symbolSetNode.SymbolSet.ContainsName(newName))
                    {
                        apEnvironmentFacade.ShowErrorMessage(string.Format(Strings.Information_NameAlreadyUsed, newName), "Information_NameAlreadyUsed");
                        return;
                    }

                    // The set may adjust the requested name; if that leads back to the current
                    // name, no rename happens.
                    newName = symbolSetNode.SymbolSet.CreateUniqueName(currentName, newName, apEnvironmentFacade);
                    if (newName.Equals(currentName))
                        return;

                    // The rename runs as an undoable action that holds the item Id and the old and
                    // new names, so that undo can restore the old name.
                    IUndoableAction renameAction = RenameSymbolSetItemAction.CreateAction(symbolSetNode.SymbolSetItem.Id, currentName, newName, symbolSetNode, symbolSetNode.Model as IecSymbolSetTreeTableModel, undoRedoPerformer);
                    undoRedoPerformer.ExecuteUndoableAction(renameAction);
                    break;
                case IecSymbolSetTreeTableModel.COLUMNIDX_SYMBOLTYPE:
                    string typeName = symbolSetNode.SymbolSetItem.SymbolType;
                    if (value is IecTypeComboBoxItem newType)
                    {
                        const EMessageId resetSymbolTypeDataErrors = EMessageId.ErrPOUNotFound | EMessageId.ErrVariableNotFound | EMessageId.WrnSymbolTypeWithoutMembers
                                                                     | EMessageId.InfSymbolTypeWithMissingMembers | EMessageId.ErrSymbolTypeWithUnknownMembers | EMessageId.ErrSymbolTypeMembersWithChangedIecType
                                                                     | EMessageId.ErrPublishedSymbolWithChangedIecType | EMessageId.ErrSymbolTypeMembersWithUnknownIecType | EMessageId.ErrSymbolTypeMembersWithUnknownSymbolType
                                                                     | EMessageId.ErrPublishedSymbolWithInvalidChangedIecType | EMessageId.ErrSymbolTypeWithoutMembers | EMessageId.ErrUnsupportedPropertyType
                                                                     | EMessageId.ErrHiddenSymbol | EMessageId.WrnEnumWithUnsupportedBaseType | EMessageId.ErrAlarmGroupNotFound | EMessageId.WrnAlarmWithNonOPCUAStandardAcknowledgeMethod | EMessageId.ErrExportConditionIdsFailed | EMessageId.WrnVariablesOfTypeStringArePublishedWithoutUTF8Support;
                                                                                 
                        // Picking a valid type keeps only the listed flags and drops all the
                        // others, including the symbol type not-found flag, which is absent from
                        // the list.
                        if (newType.IsValid)
                            eErrorMessageIds &= resetSymbolTypeDataErrors;
                        var newTypeName = newType.Name;
                        // The type change runs as an undoable action that holds the old and new
                        // type names.
                        var changeSymbolTypeOfItemInSymbolSetAction = ChangeSymbolTypeOfItemInSymbolSetAction.CreateAction(symbolSetNode.SymbolSetItem.Id, typeName, newTypeName, symbolSetNode, symbolSetNode.Model as IecSymbolSetTreeTableModel, undoRedoPerformer);
                        undoRedoPerformer.ExecuteUndoableAction(changeSymbolTypeOfItemInSymbolSetAction);
                    }
                    break;
                case IecSymbolSetTreeTableModel.COLUMNIDX_FULLPATH:
                case IecSymbolSetTreeTableModel.COLUMNIDX_IECTYPE:
                    bFireChanged = false;
                    break;
                case IecSymbolSetTreeTableModel.COLUMNIDX_ACCESSRIGHTS:
                    bFireChanged = SetValueAccessRights(symbolSetNode, value, undoRedoPerformer);
                    break;
                default:
                    throw new InvalidOperationException("Column can not be modified.");
            }
            if (bFireChanged)
            {
                // The index -1 passes no position within the parent.
                symbolSetNode.Model.RaiseChanged(new TreeTableModelEventArgs(symbolSetNode.Parent, -1, symbolSetNode));
            }
        }

        private static bool SetValueAccessRights(IecSymbolSetNode symbolSetNode, object value, ISymbolPublishingUndoRedoPerformer undoRedoPerformer)
        {
            // Selecting the current access right again creates no action and reports no change.
            if (value is AccessRightComboBoxItem item && item.AccessRight != symbolSetNode.SymbolSetItem.AccessRights)
            {
                var act = new ChangeSymbolSetItemsAccessRightAction(new[] { symbolSetNode }, item.AccessRight, undoRedoPerformer);
                undoRedoPerformer.ExecuteUndoableAction(act);
                return true;
            }
            return false;
        }
    }
}
