/*
 * One export row for an alarm defined directly in a group, pairing a readable alarm identification
 * with its condition ID string. ConditionIdEntryAlarmInstance derives from it to fill the instance
 * columns.
 */
using _3S.ElreVia.AlarmConfigurationObjects;
using _3S.ElreVia.Core.Objects;

namespace ELREVIA.IecSymbolPublishing
{
    class CondtionIdEntry
    {
        private readonly ConditionID m_conditionID;
        private readonly IAlarmGroupObject m_alarmGroup;
        private readonly IAlarm m_alarm;
        /// <summary>
        /// Uses the alarm's ID, not its InternalID: a group "Motors" with alarm ID 5 gives
        /// "Motors(ID 5)".
        /// </summary>
        public string AlarmIdentification => m_alarmGroup.MetaObject.Name + "(ID " + m_alarm.ID + ")";

        /// <summary>
        /// Recomputed from the ConditionID on every read.
        /// </summary>
        public string ConditionId => m_conditionID.ToString();

        protected CondtionIdEntry()
        {
        }

        private CondtionIdEntry(CondtionIdEntry condtionIdEntry) : this()
        {
        }

        protected CondtionIdEntry(IAlarmGroupObject alarmGroup, IAlarm alarm, ConditionID conditionID)
        {
            m_conditionID = conditionID;
            m_alarmGroup = alarmGroup;
            m_alarm = alarm;
        }

        public virtual string GetCSVContent(string applicationName)
        {
            // Four commas leave MappedToAlarmGroup, InstanceName and FunctionBlockType empty, so
            // ConditionId stays in the sixth column.
            return applicationName + "," + AlarmIdentification + ",,,," + 
                ConditionId + System.Environment.NewLine;
        }

        public static CondtionIdEntry CreateCondtionIdEntry(string ns, IAlarmConfigurationObject alarmConfig, IAlarmGroupObject alarmGroup, IAlarm alarm, NodeIdType nodeIdType)
        {
            var idpMask = ConditionID.CreatedConditionID(ns, alarmConfig, alarmGroup, alarm, nodeIdType);
            return new CondtionIdEntry(alarmGroup, alarm, idpMask);
        }
    }
}
