namespace ELREVIA.IecSymbolPublishing.UI.Model.AlarmGroup
{
    /// <summary>
    /// Pairs an alarm-group table node with its position, so a change event can name the row
    /// without searching for it.
    /// </summary>
    public class IndexedAlarmGroupSetTreeTableNode 
    {
        internal IndexedAlarmGroupSetTreeTableNode(int index, AlarmGroupSetTreeTableNode node)
        {
            Index = index;
            Node = node;
        }

        /// <summary>
        /// The index of this node below its own parent or the list control
        /// </summary>
        public int Index
        {
            get; private set;
        }
        
        /// <summary>
        /// The treeTable node
        /// </summary>
        public AlarmGroupSetTreeTableNode Node { get; private set; }
    }
}
