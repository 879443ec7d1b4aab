using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Controls.Controls;

namespace ELREVIA.IecSymbolPublishing.UI.Model.AlarmGroup
{
    /// <summary>
    /// Represents a node of the <see cref="AlarmGroupBrowseTreeTableModel"/>.
    /// </summary>
    public class AlarmGroupBrowseTreeTableNode : ITreeTableNode
    {
        /// <summary>
        /// Stays Guid.Empty for category nodes; use IsCategoryNode, not the GUID, to tell them
        /// apart.
        /// </summary>
        internal Guid ObjectGuid { get; private set; } = Guid.Empty;
        
        internal string Name { get; private set; } = string.Empty;
        
        internal bool   IsCategoryNode { get; private set; }

        /// <summary>
        /// Children keep their insertion order, and GetChild and GetIndex work on that order.
        /// </summary>
        private readonly List<AlarmGroupBrowseTreeTableNode> m_children = new List<AlarmGroupBrowseTreeTableNode>();

        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmGroupBrowseTreeTableNode"/> class.
        /// </summary>
        private AlarmGroupBrowseTreeTableNode()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmGroupBrowseTreeTableNode"/> class.
        /// </summary>
        /// <param name="alarmGroupTreeTableNode">An instance of <see cref="AlarmGroupBrowseTreeTableNode"/>.</param>
        private AlarmGroupBrowseTreeTableNode(AlarmGroupBrowseTreeTableNode alarmGroupTreeTableNode)
            :
            this()
        {
        }

        /// <summary>
        /// Gets a value indicating whether this node has children.
        /// </summary>
        public bool HasChildren { get {return (m_children.Any()); } }

        /// <summary>
        /// Gets the number of children.
        /// </summary>
        public int ChildCount { get { return m_children.Count; } }

        /// <summary>
        /// Gets the parent node.
        /// </summary>
        public ITreeTableNode Parent { get; private set; }

        /// <summary>
        /// Returns the node at the specified position.
        /// </summary>
        /// <param name="nIndex">Specifies the index of the node, which should be returned.</param>
        /// <returns>The requested node or null, if the specified index does not exist.</returns>
        public ITreeTableNode GetChild(int nIndex)
        {
            // An out-of-range index throws ArgumentOutOfRangeException; it does not return null as
            // the summary says.
            return m_children[nIndex];
        }

        /// <summary>
        /// Returns the zero related index of the given node.
        /// </summary>
        /// <param name="node">Specifies the node for which to return the index.</param>
        /// <returns>The index of the node or -1, if the child is not a child of this node.</returns>
        public int GetIndex(ITreeTableNode node)
        {
            // A node of any other type is turned into null by the cast, so it gives -1.
            return m_children.IndexOf(node as AlarmGroupBrowseTreeTableNode);
        }

        /// <summary>
        /// Gets the value associated with the specified column.
        /// </summary>
        /// <param name="nColumnIndex">Specifies the index of the column for which the data should be returned.</param>
        /// <returns>An object representing the columns display content or null (e.g. text).</returns>
        public object GetValue(int nColumnIndex)
        {
            // Only the name column shows text; the other columns are empty.
            return (AlarmGroupBrowseTreeTableModel.COLUMNIDX_NAME == nColumnIndex) ? Name : string.Empty;
        }

        /// <summary>
        /// Determines whether the value for the specified cell is editable.
        /// </summary>
        /// <param name="nColumnIndex">Specifies the index of the column to check.</param>
        /// <returns>Always false.</returns>
        public bool IsEditable(int nColumnIndex) { return false; }

        /// <summary>
        /// Sets the value associated with the specified column.
        /// </summary>
        /// <param name="nColumnIndex">Specifies the index of the column to set.</param>
        /// <param name="value">An object representing the new columns content.</param>
        public void SetValue(int nColumnIndex, object value)
        {
        }

        /// <summary>
        /// Swaps the two children at the specified indices.
        /// </summary>
        /// <param name="nIndex1">The index of the first child.</param>
        /// <param name="nIndex2">The index of the second child.</param>
        public void SwapChildren(int nIndex1, int nIndex2)
        {
        }
        #region Create & Update
        /// <summary>
        /// Adds a child <see cref="AlarmGroupBrowseTreeTableNode"/> to this node.
        /// </summary>
        /// <param name="alarmGroupTreeTable">The child node to add.</param>
        internal void AddChild(AlarmGroupBrowseTreeTableNode alarmGroupTreeTable)
        {
            // AddChild sets Parent again, so a node built with one parent and added to another
            // takes the new one.
            if (alarmGroupTreeTable == null)
                throw new ArgumentNullException("alarmGroupTreeTable");

            // The child is not removed from an earlier parent's list, so adding it twice makes it
            // appear twice.
            alarmGroupTreeTable.Parent = this;
            m_children.Add(alarmGroupTreeTable);
        }
        #endregion Create & Update

        #region Creation
        /// <summary>
        /// Creates a new category <see cref="AlarmGroupBrowseTreeTableNode"/> instance.
        /// </summary>
        /// <param name="parent">The parent of the newly created node</param>
        /// <param name="name">The name of the node</param>
        /// <returns></returns>
        internal static AlarmGroupBrowseTreeTableNode CreateAlarmGroupBrowseTreeTableCategoryNode (AlarmGroupBrowseTreeTableNode parent, string name)
        {
            // Category nodes carry Guid.Empty and only serve as grouping in the tree.
            return CreateAlarmGroupBrowseTreeTableNode(parent, name, Guid.Empty, true);
        }

        /// <summary>
        /// Creates a new <see cref="AlarmGroupBrowseTreeTableNode"/> instance.
        /// </summary>
        /// <returns></returns>
        internal static AlarmGroupBrowseTreeTableNode CreateAlarmGroupBrowseTreeTableNode (AlarmGroupBrowseTreeTableNode parent, IMetaObject alarmGroupMetaObject)
        {
            if (alarmGroupMetaObject == null)
                throw new ArgumentNullException("alarmGroupMetaObject");

            // Rejects anything that is not an alarm group, so every non-category node stands for
            // an alarm group.
            if (!CommunicationShared.UtilsService.IsAlarmGroup(alarmGroupMetaObject))
                throw new ArgumentException("alarmGroupMetaObject: '" + alarmGroupMetaObject.Name + "' is invalid.");

            // Uses the meta object's own name, unlike the set model, which takes the project
            // structure name.
            return CreateAlarmGroupBrowseTreeTableNode(parent, alarmGroupMetaObject.Name, alarmGroupMetaObject.ObjectGuid, false);
        }
        
        /// <summary>
        /// Creates a new instance of the <see cref="AlarmGroupBrowseTreeTableNode"/> class.
        /// </summary>
        /// <returns></returns>
        private static AlarmGroupBrowseTreeTableNode CreateAlarmGroupBrowseTreeTableNode (AlarmGroupBrowseTreeTableNode parent, string name, Guid objectGuid, bool isCategoryNode)
        {
            // The node is not added to the parent's children here; the caller must call AddChild.
            return new AlarmGroupBrowseTreeTableNode()
            {
                Parent = parent,
                Name = name,
                ObjectGuid = objectGuid,
                IsCategoryNode = isCategoryNode
            };
        }
        #endregion Creation
    }
}
