/*
 * Builds the tree of symbols that a symbol set publishes, and counts the alarms from its mapped
 * alarm groups. DetermineAllPublishedVariables gets a branch tree from the late language model
 * provision service. It then walks that tree with the tag traverser and uses CreateTag as the
 * factory, so each tag becomes a PublishedSymbol whose total counts itself and all its children.
 * The result is wrapped in PublishInformation, which can flatten the tree into full paths or sum
 * the symbol count.
 */
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using _3S.ElreVia.AlarmConfigurationObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using _3S.ElreVia.Core.Objects;
using ELREVIA.OpcUaSymbolPublishing;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess.Nodes;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision;

namespace ELREVIA.IecSymbolPublishing.Domain.SymbolCounting
{
    internal static class IecSymbolSetVariableCollectorService
    {
        /// <summary>
        /// Any tag kind without its own case is counted as a plain variable.
        /// </summary>
        private static EKindOfSymbol ConvertKindOfTagToKindOfSymbol(EKindOfTag tag)
        {
            switch (tag)
            {
                case EKindOfTag.ScalarOrStructMemberAccess: return EKindOfSymbol.Variable;
                case EKindOfTag.ForLoopMemberArrayAccess: return EKindOfSymbol.Array; 
                case EKindOfTag.DataTypeSymbol: return EKindOfSymbol.DataType; 
                default: return EKindOfSymbol.Variable;
            }
        }

        internal static PublishInformation? DetermineAllPublishedVariables(IecSymbolSet iecSymbolSet, IecDataTypeSet iecDataTypeSet, bool usePlcOpenModel, IMetaObjectStub mosApp, IMetaObject metaObject)
        {
            IBranchTreeNode? branchTreeNode = LateLanguageModelProvisionService.Instance.GetBranchTreeNode(iecDataTypeSet, iecSymbolSet, usePlcOpenModel, metaObject, mosApp);
            // With no branch tree, the caller gets null rather than an empty result.
            if (branchTreeNode == null) return null;

            // get published symbols for interface items
            return new PublishInformation(APEnvironment.IecVarAccessTagTraverser.TraverseTags<PublishedSymbol>(
                branchTreeNode, CreateTag)
                .ToArray());
        }

        /// <summary>
        /// Counts the published alarms of a symbol set: those of each mapped alarm group.
        /// </summary>
        internal static ulong CountPublishedAlarms(IMetaObject metaObject)
        {
            // Adds up the count for each entry. Entries whose object is not an alarm group add 0
            // through the overload below.
            ulong count = 0;
            foreach (var alarmGroupEntry in ((IecSymbolPublishingObject)metaObject.Object).MappedAlarmGroups.AlarmGroupEntries)
            {
                count += CountPublishedAlarms(metaObject.ProjectHandle, alarmGroupEntry.ObjectGuid);
            }
            return count;
        }

        /// <summary>
        /// Counts the alarms of a mapped alarm group and of the alarm instances mapped to it; 0 when the object is
        /// no alarm group.
        /// </summary>
        internal static ulong CountPublishedAlarms(int nProjectHandle, Guid alarmGroupGuid)
        {
            if (!ELREVIA.CommunicationShared.UtilsService.IsAlarmGroup(nProjectHandle, alarmGroupGuid, APEnvironment.ObjectMgr))
            {
                return 0;
            }
            var alarmGroup = (IAlarmGroupObject4)APEnvironment.ObjectMgr.GetObjectToRead(nProjectHandle, alarmGroupGuid).Object;
            // The total is the group's own alarms plus the alarm instances counted by the export
            // service.
            return (ulong)alarmGroup.AlarmsFast.Count() + ConditionIdExportService.CountAlarmInstances(alarmGroup, APEnvironment.Engine, APEnvironment.ObjectMgr);
        }

        private static PublishedSymbol CreateTag(EKindOfTag kindOfTag, string name, string baseSymbolType, int cardinality, PublishedSymbol[] children)
        {
            return PublishedSymbol.CreateFromCardinality(ConvertKindOfTagToKindOfSymbol(kindOfTag), name, baseSymbolType, cardinality, children);
        }

        public readonly struct PublishInformation
        {
            public readonly PublishedSymbol[] Roots;

            public PublishInformation(PublishedSymbol[] roots)
            {
                // A null array is rejected here, so Roots is never null for an instance built with
                // this constructor.
                Roots = roots ?? throw new ArgumentNullException(nameof(roots));
            }

            public IEnumerable<PublishedSymbol> FlattenSymbols()
            {
                // Depth-first walk using an explicit stack. Roots are pushed in order, so the last
                // root comes out first. The walk is lazy and only runs while the caller
                // enumerates.
                Stack<(string parentPath, PublishedSymbol root)> itemsToProcess = new();
                foreach (PublishedSymbol root in Roots)
                {
                    itemsToProcess.Push((String.Empty /* parent path */, root));
                }

                while (itemsToProcess.Count > 0)
                {
                    (string parentPath, PublishedSymbol root) = itemsToProcess.Pop();
                    // A dot joins a member to its parent, but an array element's "[...]" attaches
                    // directly, so "Arr" plus "[1]" gives "Arr[1]" and "S" plus "x" gives "S.x".
                    // Top-level symbols get no separator.
                    if ((parentPath.Length > 0) && !root.PathToSymbol.StartsWith("["))
                        parentPath += ".";
                    parentPath += root.PathToSymbol;
                    // Each yielded symbol carries its full path and no children. It keeps the
                    // subtree total it had in the tree.
                    yield return new PublishedSymbol(root.KindOfSymbol, parentPath, root.SymbolType, root.TotalSymbols, Array.Empty<PublishedSymbol>());

                    IEnumerable<PublishedSymbol> l = root.SubItems;
                    foreach (PublishedSymbol item in l)
                    {
                        itemsToProcess.Push((parentPath, item));
                    }
                }
            }

            /// <summary>
            /// Sums only the roots, because each root's total already includes all its descendants.
            /// </summary>
            public int NumberOfSymbols => Roots.Sum(r => r.TotalSymbols);
        }

    }
}
