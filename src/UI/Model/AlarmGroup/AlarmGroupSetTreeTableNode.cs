using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Core.Spawning;
using ELREVIA.IecSymbolPublishing.Domain.AlarmGroupEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync.AlarmGroup;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData.Sync;
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;

namespace ELREVIA.IecSymbolPublishing.UI.Model.AlarmGroup
{
    /// <summary>
    /// Represents a special node of the <see cref="AlarmGroupSetTreeTableModel"/>.
    /// </summary>
    public class AlarmGroupSetTreeTableNode : AbstractTreeTableNodeSupportsSynchronize, ITreeTableNode2, ITreeTableNode, ITreeTableNodeSupportsFilter, ITreeTableNodeProvidesIcon
    {
        /// <summary>
        /// Delegates to the entry, so reading it before AlarmGroupEntry is assigned throws a
        /// NullReferenceException; the creation path assigns the entry right after construction.
        /// </summary>
        internal Guid ObjectGuid { get { return AlarmGroupEntry.ObjectGuid; } }
        
        /// <summary>
        /// Gets the <see cref="AlarmGroupEntry"/> specified.
        /// </summary>
        public AlarmGroupEntry AlarmGroupEntry { get; private set; }
        
        internal bool    ExistsObject            { get; private set; }
        internal string  Name                    { get; private set; } = string.Empty;
        internal string  DottedFullName          { get; private set; } = string.Empty;
        /// <summary>
        /// Starts true, but both creation branches overwrite it; a node for a missing object is
        /// always marked non-standard.
        /// </summary>
        internal bool    IsOPCUAStandardAlarmGroup { get; private set; } = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmGroupSetTreeTableNode"/> class.
        /// </summary>
        private AlarmGroupSetTreeTableNode()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmGroupSetTreeTableNode"/> class.
        /// </summary>
        /// <param name="alarmGroupSetTreeTableNode">An instance of <see cref="AlarmGroupSetTreeTableNode"/>.</param>
        private AlarmGroupSetTreeTableNode (AlarmGroupSetTreeTableNode alarmGroupSetTreeTableNode)
            :
            this ()
        {
        }

        /// <summary>
        /// Determines all possible <see cref="Synchronizations"/>s of this node.
        /// </summary>
        /// <returns><see cref="Severity"/>.SEVERITY_NONE if there are no problems, 
        /// <see cref="Severity"/>.SEVERITY_ALERT if there is something to synchronize 
        /// and <see cref="Severity"/>.SEVERITY_WARNING if there is a problem.</returns>
        public override Severity DetermineSynchronizations()
        {
            Severity eHintSeverity;
            // The helper stores at most one removal synchronization; with none, the severity stays
            // undefined, which GetNodesWithHint treats as "no hint".
            Synchronizations = AlarmGroupSetTreeTableNodeSynchronizationsHelper.DetermineSynchronizations(this, out eHintSeverity);
            return eHintSeverity;
        }

        #region ITreeTableNode
        
        /// <summary>
        /// Gets a value indicating whether this node has children.
        /// </summary>
        public bool HasChildren { get { return false; } }
        
        /// <summary>
        /// Gets the number of children.
        /// </summary>
        public int ChildCount { get { return 0; } }
        
        /// <summary>
        /// Gets the parent node.
        /// </summary>
        public ITreeTableNode Parent { get { return null; } }

        /// <summary>
        /// Returns the node at the specified position.
        /// </summary>
        /// <param name="nIndex">Specifies the index of the node, which should be returned.</param>
        /// <returns>The requested node or null, if the specified index does not exist.</returns>
        public ITreeTableNode GetChild(int nIndex) { return null; }
        
        /// <summary>
        /// Returns the zero related index of the given node.
        /// </summary>
        /// <param name="node">Specifies the node for which to return the index.</param>
        /// <returns>The index of the node or -1, if the child is not a child of this node.</returns>
        public int GetIndex(ITreeTableNode node) { return -1; }

        /// <summary>
        /// Gets the tooltip text for the specified column.
        /// </summary>
        /// <param name="nColumnIndex">Specifies the index of the column for which the tooltip text should be returned.</param>
        /// <returns>The tooltip text associated with the specified column.</returns>
        public string GetToolTipText(int nColumnIndex)
        {
            // Only the name column carries a tooltip; every other column gets an empty string.
            if (nColumnIndex != AlarmGroupSetTreeTableModel.COLUMNIDX_NAME)
                return string.Empty;

            return GetToolTipText (this);
        }

        private static string GetToolTipText(AlarmGroupSetTreeTableNode alarmGroupSetTreeTableNode)
        {
            if (alarmGroupSetTreeTableNode == null)
                return string.Empty;

            // Existence is checked first, because a missing object has no metadata to validate and
            // its Name is only the GUID text.
            if (!alarmGroupSetTreeTableNode.ExistsObject)
                return string.Format(Strings.InvalidAlarmGroup_Error, alarmGroupSetTreeTableNode.Name);

            // Non-standard groups are validated again here so the tooltip lists each message on
            // its own line; with no messages the tooltip is empty.
            if (!alarmGroupSetTreeTableNode.IsOPCUAStandardAlarmGroup)
            {
                IEnumerable<IecSymbolPublishingMessage> iecMessages;
                AlarmGroupEntrySetValidationService.IsOPCUAStandardAlarmGroupEntry(alarmGroupSetTreeTableNode.AlarmGroupEntry, out iecMessages);
                StringBuilder sb = new StringBuilder();
                foreach (IecSymbolPublishingMessage iecMessage in iecMessages)
                {
                    sb.AppendLine(iecMessage.PlainMessageWithoutMessageIdPrefix);
                }
                return sb.ToString();
            }

            // For a valid standard group the tooltip is just the name.
            return alarmGroupSetTreeTableNode.Name;
        }

        /// <summary>
        /// Gets the value associated with the specified column.
        /// </summary>
        /// <param name="nColumnIndex">Specifies the index of the column for which the data should be returned.</param>
        /// <returns>An object representing the columns display content or null (e.g. text).</returns>
        public object GetValue(int nColumnIndex)
        {
            if (nColumnIndex != AlarmGroupSetTreeTableModel.COLUMNIDX_NAME)
                return string.Empty;

            // The cell pairs the icon with the name, so the icon follows the same rules as the
            // tooltip.
            return new IconLabelTreeTableViewCellData(GetImage(nColumnIndex), Name);
        }

        /// <summary>
        /// Determines whether the value for the specified cell is editable.
        /// </summary>
        /// <param name="nColumnIndex">Specifies the index of the column to check.</param>
        /// <returns>Always false.</returns>
        public bool IsEditable(int nColumnIndex) 
        { 
            // Nodes are read-only in the grid; SetValue and SwapChildren stay empty to match.
            return false;
        }
        
        /// <summary>
        /// Sets the value associated with the specified column.
        /// </summary>
        /// <param name="nColumnIndex">Specifies the index of the column to set.</param>
        /// <param name="value">An object representing the new columns content.</param>
        public void SetValue(int nColumnIndex, object value)
        {
            // ATTENTION: DO NOT IMPLEMENT (body must be empty)
        }
        
        /// <summary>
        /// Swaps the two children at the specified indices.
        /// </summary>
        /// <param name="nIndex1">The index of the first child.</param>
        /// <param name="nIndex2">The index of the second child.</param>
        public void SwapChildren(int nIndex1, int nIndex2)
        {
            // ATTENTION: DO NOT IMPLEMENT (body must be empty)
        }
        #endregion ITreeTableNode

        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        public ITreeTableModel Model {get; set;}

        #region ITreeTableNodeSupportsFilter

        /// <summary>
        /// Specifies which text should be filtered.
        /// </summary>
        /// <param name="iColumnIndex">0-based index of the column which should be filtered.</param>
        /// <returns>Represents which data should be filtered.</returns>
        public uint GetTextualFilter(int iColumnIndex)
        {
            // Only the name column takes part in text filtering; the other columns report None and
            // are never matched.
            if (iColumnIndex == AlarmGroupSetTreeTableModel.COLUMNIDX_NAME)
                return (uint)EAlarmGroupSetFilter.Name;
            else
                return (uint)EAlarmGroupSetFilter.None;
        }
        #endregion ITreeTableNodeSupportsFilter

        /// <summary>
        /// Gets image (<see cref="System.Drawing.Image"/>) for the column, 
        /// which can be used in the <see cref="ITreeTableView"/> (optional).
        /// </summary>
        /// <param name="nColumnIndex">The index of the column to get an image for.</param>
        /// <returns>The image or null if no image should be shown.</returns>
        public Image GetImage(int nColumnIndex)
        {
            if (nColumnIndex == AlarmGroupSetTreeTableModel.COLUMNIDX_NAME)
                return GetImage(this);
            else
                return null;
        }

        /// <summary>
        /// Icon rules: a missing object gets the problem icon, an existing non-standard group gets
        /// the warning icon, otherwise the alarm group icon; a null node gets no image.
        /// </summary>
        private static Image GetImage(AlarmGroupSetTreeTableNode alarmGroupSetTreeTableNode)
        {
            Image image = null;
            if (alarmGroupSetTreeTableNode != null)
            {
                if (alarmGroupSetTreeTableNode.ExistsObject)
                {
                    image = (alarmGroupSetTreeTableNode.IsOPCUAStandardAlarmGroup) ?
                        IMAGE_ALARM_GROUP :
                        IMAGE_WARNING;
                }
                else
                {
                    image = IMAGE_PROBLEM;
                }
            }

            return image;
        }

        /// <summary>
        /// These are created once per type from icon handles and shared by all nodes, so they must
        /// not be disposed by a caller.
        /// </summary>
        private static readonly Image IMAGE_PROBLEM = Bitmap.FromHicon(Icons.Problem.Handle);
        private static readonly Image IMAGE_WARNING = Bitmap.FromHicon(Icons.Warning.Handle);
        private static readonly Image IMAGE_ALARM_GROUP = Bitmap.FromHicon(Icons.AlarmGroupSmall.Handle);
        
        #region Creation
        /// <summary>
        /// Builds one flat node per entry, in the set's order; an empty set yields an empty list.
        /// Model and entry are assigned after creation because the factory only fills the derived
        /// display fields.
        /// </summary>
        internal static IEnumerable<AlarmGroupSetTreeTableNode> CreateAlarmGroupSetTreeTableNodes(AlarmGroupEntrySet alarmGroupEntrySet, AlarmGroupSetTreeTableModel alarmGroupSetTreeTableModel)
        {
            if (alarmGroupSetTreeTableModel == null)
                throw new ArgumentNullException("alarmGroupSetTreeTableModel");

            if (alarmGroupEntrySet == null)
                throw new ArgumentNullException("alarmGroupEntrySet");

            List<AlarmGroupSetTreeTableNode> alarmGroupSetTreeTableNodes = new List<AlarmGroupSetTreeTableNode>();
            foreach (AlarmGroupEntry alarmGroupEntry in alarmGroupEntrySet.AlarmGroupEntries)
            {
                AlarmGroupSetTreeTableNode alarmGroupSetTreeTableNode = CreateAlarmGroupSetTreeTableNode(alarmGroupEntry);
                alarmGroupSetTreeTableNode.Model = alarmGroupSetTreeTableModel;
                alarmGroupSetTreeTableNode.AlarmGroupEntry = alarmGroupEntry;
                alarmGroupSetTreeTableNodes.Add(alarmGroupSetTreeTableNode);
            }
            return alarmGroupSetTreeTableNodes;
        }

        private static AlarmGroupSetTreeTableNode CreateAlarmGroupSetTreeTableNode(AlarmGroupEntry alarmGroupEntry)
        {
            if (alarmGroupEntry == null)
                throw new ArgumentNullException("alarmGroupEntry");

            // Every lookup below needs the primary project handle; without a loaded project,
            // creation fails instead of producing a node.
            int? iPrimaryProjectHandle = APEnvironment.Engine?.Projects?.PrimaryProject?.Handle;
            if (!iPrimaryProjectHandle.HasValue)
                throw new InvalidOperationException("No primary project loaded.");

            // An entry whose object no longer exists still gets a node, so the user can see it and
            // remove it; only an existing object has to pass the checks below.
            if (APEnvironment.ObjectMgr.ExistsObject(iPrimaryProjectHandle.Value, alarmGroupEntry.ObjectGuid))
            {
                IMetaObject alarmGroupMetaObject = APEnvironment.ObjectMgr.GetObjectToRead(iPrimaryProjectHandle.Value, alarmGroupEntry.ObjectGuid);

                // An object that exists but cannot be read, is not an alarm group, or has no place
                // in the project structure is treated as a bad argument, not as a missing entry.
                if (alarmGroupMetaObject == null)
                    throw new ArgumentException(string.Format("{0}: '{1}' is invalid.", "alarmGroupEntry", alarmGroupEntry.ObjectGuid));

                if (!CommunicationShared.UtilsService.IsAlarmGroup(alarmGroupMetaObject))
                    throw new ArgumentException("alarmGroupMetaObject: '" + alarmGroupMetaObject.Name + "' is invalid.");

                IEnumerable<IecSymbolPublishingMessage> iecMessages;
                bool bIsOPCUAStandardAlarmGroup = AlarmGroupEntrySetValidationService.IsOPCUAStandardAlarmGroupObject(alarmGroupMetaObject, out iecMessages);
               
                // Name and dotted full name come from the project structure node, not from the
                // meta object, so they match what the project tree shows.
                IPSNode projectStructureNode = APEnvironment.ObjectMgr.GetProjectStructure(alarmGroupMetaObject.ProjectHandle)?.FindNode(alarmGroupMetaObject.ObjectGuid, true);
                if (projectStructureNode == null)
                {
                    throw new ArgumentException("alarmGroupMetaObject: '" + alarmGroupMetaObject.Name + "' is invalid.");
                }

                return new AlarmGroupSetTreeTableNode
                {
                    Name = projectStructureNode.GetName(true),
                    DottedFullName = projectStructureNode.GetDottedFullName(),
                    ExistsObject = true,
                    IsOPCUAStandardAlarmGroup = bIsOPCUAStandardAlarmGroup
                };
            }
            else
            {
                // For a missing object the GUID text stands in as the name, which is also what the
                // invalid-group tooltip and the name sort use.
                return new AlarmGroupSetTreeTableNode
                {
                    Name = alarmGroupEntry.ObjectGuid.ToString(),
                    DottedFullName = string.Empty,
                    ExistsObject = false,
                    IsOPCUAStandardAlarmGroup = false
                };
            }
        }
        #endregion Creation
    }
}
