/*
 * Proposes replacing the IEC type recorded on a symbol set item with a newly determined one. The
 * old type is read from the item when this object is built, so the action created later receives
 * both the old and the new type. Its message is always an error on column 2.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Actions;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;

namespace ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.SymbolSet
{
    [DebuggerDisplay("IecSymbolSetItem with id {_item.Id}: Changes IEC type from {_oldType.UserReadableName} to {_newType.UserReadableName}")]
    class ChangedTypeSynchronization: ISymbolSetItemSynchronization
    {
        private readonly IecSymbolSetItem _item;
        private readonly IecTypeInfo _oldType;
        private readonly IecTypeInfo _newType;

        internal ChangedTypeSynchronization(IecSymbolSetItem item, IecTypeInfo newType)
        {
            _item = item;
            _newType = newType;
            _oldType = item.IecType;
        }

        public IEnumerable<int> AffectedColumns => new[]
        {
            2
        };

        public Severity Severity => Severity.Error;

        public bool CanCreateAction => true;

        public IUndoableAction CreateAction(IUndoRedoPerformer undoRedoPerformer)
        {
            // The performer is narrowed with an as-cast, so one that is not an
            // ISymbolPublishingUndoRedoPerformer is passed on as null.
            return new ChangeSymbolSetItemIecTypeAction(_item.Id, _oldType, _newType, undoRedoPerformer as ISymbolPublishingUndoRedoPerformer);
        }

        public IMessage CreateMessage(long lPosition)
        {
            string oldReadableName = _oldType.UserReadableName;
            string newReadableName = _newType.UserReadableName;
            // Example: old and new both read MyType1 but have base types INT and DINT. Each is
            // reformatted with Strings.AliasedType from its own name and base name, so the two
            // texts differ.
            if(oldReadableName.Equals(newReadableName, StringComparison.InvariantCultureIgnoreCase))
            {
                // different aliases with location name and same alias name as base type. For example: VAR t1: MyType1; END_VAR
                // To avoid having two equal messages using the location name we parse it here
                oldReadableName = string.Format(Strings.AliasedType, oldReadableName, _oldType.BaseIecType.Name);
                newReadableName = string.Format(Strings.AliasedType, newReadableName, _newType.BaseIecType.Name);
            }
            var message = string.Format(Strings.PublishedSymbolWithChangedIecType, _item.Name, oldReadableName, newReadableName);
            return new IecSymbolPublishingMessage(EMessageId.ErrPublishedSymbolWithChangedIecType, message, lPosition, Severity);
        }
    }
}
