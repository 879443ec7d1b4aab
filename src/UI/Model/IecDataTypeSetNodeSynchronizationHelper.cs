/*
 * Works out, through the shared Instance, which synchronizations apply to a data type set node and
 * the highest hint severity among them. Only nodes whose entry is a UserDefDataTypeEntry get any;
 * all others yield an empty sequence and the undefined severity. A removal synchronization is
 * raised when the node has no signature or its signature builds no structured item, and it wins
 * outright and is returned alone. Otherwise the synchronizing service's results are joined by up
 * to three hint-only entries from the validator, each added only when its check fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.LanguageModelManager.InternalInterfaces;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.DataType;
using OnlyHintProvidingSynchronization = ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.OnlyHintProvidingSynchronization;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
	internal class IecDataTypeSetNodeSynchronizationHelper
	{
		internal static IecDataTypeSetNodeSynchronizationHelper Instance { get; } = new IecDataTypeSetNodeSynchronizationHelper();

		private IecDataTypeSetNodeSynchronizationHelper()
		{
		}

		internal IEnumerable<ISynchronization> DetermineSynchronizations(IecDataTypeSetNode dataTypeSetNode, out Severity eHintSeverity)
		{
			IEnumerable<ISynchronization> synchronizations = Array.Empty<ISynchronization>();
			// These start values are returned unchanged for entries that are not user-defined
			// types.
			eHintSeverity = HintSeverityHelper.s_SeverityUndefined;
			if (dataTypeSetNode.DataTypeEntry is UserDefDataTypeEntry userDefDataTypeEntry)
			{
				RemoveUserDefDataTypeEntrySynchronization removeSynchronization = GetRemoveSynchronization(userDefDataTypeEntry, dataTypeSetNode.IecSign);
				// A removal makes every other check moot, so its own severity is reported directly
				// and nothing else is computed.
				if (removeSynchronization != null)
				{
					synchronizations = new IDataTypeSetSynchronization[] { removeSynchronization };
					eHintSeverity = removeSynchronization.Severity;
				}
				else
				{
					List<ISynchronization> synchronizationList = new List<ISynchronization>();
					// Service synchronizations come first, followed by the three hints in a fixed
					// order.
					synchronizationList.AddRange(DetermineSynchronizations(dataTypeSetNode.DataTypeSet, userDefDataTypeEntry, dataTypeSetNode.IecSign));
					synchronizationList.AddRange(DetermineAreAllReferencedUserDefTypesAvailableHint(dataTypeSetNode.DataTypeSet, userDefDataTypeEntry));
					synchronizationList.AddRange(DetermineAreAllReferencedSymbolTypesAvailableHint(dataTypeSetNode.DataTypeSet, userDefDataTypeEntry));
					synchronizationList.AddRange(DetermineIsAtLeastOneChildItemCheckedHint(dataTypeSetNode.DataTypeSet, userDefDataTypeEntry));
					// The maximum is taken only over a non-empty list; an empty one falls back to
					// the undefined severity.
					if (synchronizationList.Any())
					{
						synchronizations = synchronizationList;
						eHintSeverity = HintSeverityHelper.DetermineMaximumSeverity(synchronizations);
					}
					else
					{
						synchronizations = Array.Empty<ISynchronization>();
						eHintSeverity = HintSeverityHelper.s_SeverityUndefined;
					}
				}
			}
			return synchronizations;
		}

		/// <summary>
		/// Returns a removal synchronization when the entry can no longer be published, or null
		/// when it can stay. A null signature reports the POU as not found. Otherwise the type
		/// collector tries to build a structured item from the signature's precompile context, and
		/// a null item reports the symbol type as having no members.
		/// </summary>
		internal RemoveUserDefDataTypeEntrySynchronization GetRemoveSynchronization(UserDefDataTypeEntry userDefDataTypeEntry, ISignature sign)
		{
			if (sign == null)
			{
				return new RemoveUserDefDataTypeEntrySynchronization(userDefDataTypeEntry, EMessageId.ErrPOUNotFound, string.Format(Strings.InvalidPOU_Error, userDefDataTypeEntry.IecType.UserReadableName));
			}
			IPreCompileContext context = (IPreCompileContext)APEnvironment.LMServiceProvider.PreCompileService.GetPrecompileSetOfSignature(sign);
			var item = IecSymbolCollectorService.TypeCollector.CreateStructuredItem(context, (_ISignature)sign, string.Empty);
			if (item == null)
			{
				return new RemoveUserDefDataTypeEntrySynchronization(userDefDataTypeEntry, EMessageId.ErrSymbolTypeWithoutMembers, string.Format(Strings.SymbolTypeEmpty_Error, userDefDataTypeEntry.SymbolType, userDefDataTypeEntry.IecType.UserReadableName));
			}
			return null;
		}

		private IEnumerable<ISynchronization> DetermineSynchronizations(IecDataTypeSet dataTypeSet, UserDefDataTypeEntry userDefDataTypeEntry, ISignature sign)
		{
			// Calls the service with neither a view listener nor an undo/redo performer.
			return DataTypeSetSynchronizingService.Instance.Synchronize(dataTypeSet, userDefDataTypeEntry, sign, (IVariableMappingViewListener)null, (IDataTypeUndoRedoPerformer)null);
		}

		private IEnumerable<ISynchronization> DetermineAreAllReferencedUserDefTypesAvailableHint(IecDataTypeSet dataTypeSet, UserDefDataTypeEntry userDefDataTypeEntry)
		{
			bool isAvailable = IecDataTypeSetValidatorService.Instance.AreAllReferencedUserDefTypesAvailable(dataTypeSet, userDefDataTypeEntry);
			if (!isAvailable)
			{
				// Missing referenced IEC types count as an error.
				var synchronization = new OnlyHintProvidingSynchronization(EMessageId.ErrSymbolTypeMembersWithUnknownIecType, string.Format(Strings.SymbolTypeUnknownIECType_Error, userDefDataTypeEntry.SymbolType), Severity.Error, 1);
				return new ISynchronization[] { synchronization };
			}
			return Array.Empty<ISynchronization>();
		}

		private IEnumerable<ISynchronization> DetermineAreAllReferencedSymbolTypesAvailableHint(IecDataTypeSet dataTypeSet, UserDefDataTypeEntry userDefDataTypeEntry)
		{
			bool isAvailable = IecDataTypeSetValidatorService.Instance.AreAllReferencedSymbolTypesAvailable(dataTypeSet, userDefDataTypeEntry);
			if (!isAvailable)
			{
				// Same pattern for missing referenced symbol types, also at error severity.
				var synchronization = new OnlyHintProvidingSynchronization(EMessageId.ErrSymbolTypeMembersWithUnknownSymbolType, string.Format(Strings.SymbolTypeUnknownSymbolType_Error, userDefDataTypeEntry.SymbolType), Severity.Error, 1);
				return new ISynchronization[] { synchronization };
			}
			return Array.Empty<ISynchronization>();
		}

		private IEnumerable<ISynchronization> DetermineIsAtLeastOneChildItemCheckedHint(IecDataTypeSet dataTypeSet, UserDefDataTypeEntry userDefDataTypeEntry)
		{
			bool isAvailable = IecDataTypeSetValidatorService.Instance.IsAtLeastOneChildItemChecked(dataTypeSet, userDefDataTypeEntry);
			if (!isAvailable)
			{
				// A type with no checked child item is reported as a warning rather than an error.
				var synchronization = new OnlyHintProvidingSynchronization(EMessageId.WrnSymbolTypeWithoutMembers, string.Format(Strings.SymbolTypeEmpty_Warning, userDefDataTypeEntry.SymbolType), Severity.Warning, 1);
				return new ISynchronization[] { synchronization };
			}
			return Array.Empty<ISynchronization>();
		}
	}
}
