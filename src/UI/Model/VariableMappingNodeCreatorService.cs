/*
 * Builds variable-mapping nodes for the members of user-defined data types by checking each member
 * against the language-model signature of its declaring POU. CreateMemberNodes first indexes
 * member synchronizations by member name, ignoring case. It then walks the set's member entries
 * for a type. A member gets a regular node only when the signature has the variable and no
 * synchronization names it. Otherwise it gets an invalid node carrying that synchronization.
 * CreateMemberNode does the same check for one named member. It returns null when the declaring
 * signature is not found.
 */
using System;
using System.Collections.Generic;

using _3S.ElreVia.Core.LanguageModel;

using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.DataType;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.UI.Presenter;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    internal class VariableMappingNodeCreatorService
    {
        #region Service

        /// <summary>
        /// A shared instance is offered, but the constructor is public, so separate instances can
        /// also be created.
        /// </summary>
        internal static VariableMappingNodeCreatorService Instance { get; } = new VariableMappingNodeCreatorService();

        public VariableMappingNodeCreatorService()
        {
        }

        #endregion

        #region Methods

        internal VariableMappingNode CreateMemberNode(MemberDataTypeEntry dtEntry,
                                                       IecDataTypeSet dataTypeSet,
                                                       IVariableMappingViewListener variableMappingViewListener,
                                                       IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer,
                                                       string stMemberName,
			                                           IAPEnvironmentFacade apEnvironmentFacade)
        {
	        var signature = IecLanguageModelService.Instance.SignatureForId(dtEntry.DeclaringPrecompileId);
	        // Without a signature no node is created and the caller gets null.
	        if (signature != null)
	        {
		        // The function-block flag comes from the POU type and is passed to the regular
		        // node only.
		        var isFunctionBlock = Operator.FUNCTION_BLOCK == signature.POUType;
		        // The node receives a Duplicate() of the entry rather than the caller's entry.
		        dtEntry = dtEntry.Duplicate();
				// The member is looked up by name in the signature; a missing member yields an
				// invalid node with no synchronization attached.
				var iec = signature[stMemberName];
				if (iec == null)
				{
					return new InvalidVariableMappingNode(dtEntry,
						                                  dataTypeSet,
						                                  variableMappingViewListener,
						                                  dataTypeUndoRedoPerformer,
						                                  null,
						                                  apEnvironmentFacade);
				}

		        return new VariableMappingNode(dtEntry,
		                                            dataTypeSet,
		                                            variableMappingViewListener,
		                                            dataTypeUndoRedoPerformer,
		                                            null,
		                                            true,
		                                            isFunctionBlock,
		                                            apEnvironmentFacade);
	        }

	        return null;
        }

	    internal IEnumerable<VariableMappingNode> CreateMemberNodes(IecDataTypeSet dataTypeSet,
	                                                           UserDefDataTypeEntry entry,
	                                                           IVariableMappingViewListener variableMappingViewListener,
	                                                           IDataTypeUndoRedoPerformer dataTypeUndoRedoPerformer,
	                                                           IEnumerable<IMemberSynchronization> synchronizations,
			                                               IAPEnvironmentFacade apEnvironmentFacade)
	    {
            // The name index is built once before the loop; entries with empty names are left out
            // of it.
            var hashSyncChildren = CreateSynchronizationHashtableForExistingMembers(synchronizations);

            var nodes = new List<VariableMappingNode>();
            foreach (var childDtEntry in dataTypeSet.GetMemberEntriesFor(entry))
            {
                // The signature depends only on entry.PrecompileId, so every pass gets the same
                // result. A null signature skips every member and the method returns an empty
                // list.
                var signature = IecLanguageModelService.Instance.SignatureForId(entry.PrecompileId);
                if (signature == null)
                    continue;

                var isFunctionBlock = Operator.FUNCTION_BLOCK == signature.POUType;
				// When no synchronization matches the member name, synchronization stays null.
				hashSyncChildren.TryGetValue(childDtEntry.Name, out IMemberSynchronization synchronization);

                // An existing-member synchronization supplies the entry to edit; otherwise the
                // member entry is duplicated.
                var dtEntryToModify = DetermineMemberDataTypeEntryForNode(childDtEntry, synchronization);

                // For example, member "x" found in the signature and without synchronization gets
                // a regular node. Member "y" with a synchronization gets an invalid node even if
                // the signature has it, and so does a member the signature lacks.
                if (IecLanguageModelService.Instance.FindVariable(signature, dtEntryToModify.Name) != null && synchronization == null)
                {
                    nodes.Add(new VariableMappingNode(dtEntryToModify,
                                                      dataTypeSet,
                                                      variableMappingViewListener,
                                                      dataTypeUndoRedoPerformer,
                                                      null,
                                                      true,
                                                      isFunctionBlock,
                                                      apEnvironmentFacade));
                }
                else
                {
		            nodes.Add(new InvalidVariableMappingNode(dtEntryToModify,
		                                                     dataTypeSet,
		                                                     variableMappingViewListener,
		                                                     dataTypeUndoRedoPerformer,
		                                                     synchronization,
		                                                     apEnvironmentFacade));
                }
            }

		    return nodes;
	    }

	    private static Dictionary<string, IMemberSynchronization> CreateSynchronizationHashtableForExistingMembers(IEnumerable<IMemberSynchronization> synchronizations)
	    {
            // Ordinal ignore-case matching treats "Speed" and "SPEED" as one key, so the later of
            // two such synchronizations replaces the earlier one.
            var hashSyncChildren = new Dictionary<string, IMemberSynchronization>(StringComparer.OrdinalIgnoreCase);
            foreach (var aTasteSynchronization in synchronizations)
            {
                // Synchronizations without a member name cannot be matched to a member and are
                // dropped.
                if (!string.IsNullOrEmpty(aTasteSynchronization.AffectedMemberName))
                {
                    hashSyncChildren[aTasteSynchronization.AffectedMemberName] = aTasteSynchronization;
                }
            }

            return hashSyncChildren;
	    }

	    private static MemberDataTypeEntry DetermineMemberDataTypeEntryForNode(MemberDataTypeEntry child, IMemberSynchronization synchronization)
	    {
		    // Only ExistingMemberSynchronization provides its own entry, which is used as-is
		    // instead of a duplicate.
		    if (synchronization is ExistingMemberSynchronization existingSync)
		    {
			    return existingSync.MemberDataTypeEntryToModify;
		    }

		    return child.Duplicate();
	    }

        #endregion
    }
}
