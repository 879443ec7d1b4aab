/*
 * Export row for an alarm that reaches a group through an alarm instance of a template. It adds
 * the mapped group, the instance variable and the template type to the base row. The factory
 * builds the condition ID from the instance's effective alarm ID and passes it, with the template
 * as base group, to CondtionIdEntry.
 */
using _3S.ElreVia.AlarmConfigurationObjects;
using _3S.ElreVia.Core.Objects;

namespace ELREVIA.IecSymbolPublishing
{
    class ConditionIdEntryAlarmInstance : CondtionIdEntry
    {

        private readonly IAlarmGroupTemplateObject m_alarmGroupTemplate;
        private readonly IAlarmGroupObject m_mappedToAlarmGroup;
        private readonly IAlarmInstance2 m_alarmInstance;

        /// <summary>
        /// Name of the group the instance is mapped to, which differs from the template name shown
        /// in AlarmIdentification.
        /// </summary>
        public string MappedToAlarmGroup => m_mappedToAlarmGroup.MetaObject.Name;

        public string InstanceName => m_alarmInstance.VariableInstance;

    
        public string FunctionBlockType => m_alarmGroupTemplate.TypeForAlarmDefinition;


        private ConditionIdEntryAlarmInstance()
        {
        }

        private ConditionIdEntryAlarmInstance(ConditionIdEntryAlarmInstance conditionIdEntryAlarmInstance) : this()
        {
        }

        /// <summary>
        /// The template, cast to IAlarmGroupObject, becomes the base group, so AlarmIdentification
        /// reads "&lt;template name&gt;(ID n)".
        /// </summary>
        private ConditionIdEntryAlarmInstance(IAlarmGroupTemplateObject alarmGroupTemplate, IAlarmGroupObject mappedToAlarmGroup, IAlarmInstance2 alarmInstance, IAlarm alarm, ConditionID conditionID) : base((IAlarmGroupObject)alarmGroupTemplate, alarm, conditionID)
        {
            m_alarmGroupTemplate = alarmGroupTemplate;
            m_mappedToAlarmGroup = mappedToAlarmGroup;
            m_alarmInstance = alarmInstance;
        }

        /// <summary>
        /// Fills all six columns in the order of the header written by ConditionIdExportService:
        /// application, alarm identification, mapped group, instance, block type and condition ID.
        /// </summary>
        public override string GetCSVContent(string applicationName)
        {
            return applicationName + "," + AlarmIdentification + "," +  MappedToAlarmGroup + "," 
                + InstanceName + "," + FunctionBlockType + "," + 
                ConditionId + System.Environment.NewLine;
        }

        public static ConditionIdEntryAlarmInstance CreateConditionIdEntryAlarmInstance(string ns, IAlarmConfigurationObject alarmConfig,
            IAlarmGroupTemplateObject alarmGroupTemplate, IAlarmGroupObject alarmGroup, IAlarmInstance2 alarmInstance, IAlarm alarm, NodeIdType nodeIdType)
        {
            // Uses the instance overload, so the alarm ID comes from the instance while the mapped
            // group supplies the group ID bytes.
            var idpMask = ConditionID.CreatedConditionID(
                ns, alarmInstance,
                alarmConfig, alarmGroup, alarm, nodeIdType);

            return new ConditionIdEntryAlarmInstance(alarmGroupTemplate, // The type of the FB instance
                alarmGroup, // Mapped to the alarm group
                alarmInstance, // The name of the instance
                alarm, 
                idpMask);
        }



      
    }
}
