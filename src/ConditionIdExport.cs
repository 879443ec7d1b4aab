/*
 * Collects one entry per alarm of every alarm group mapped to a symbol set, together with the
 * owning application name and a UTC creation time, for CSV or JSON output. The static factory
 * resolves the project, the application and the alarm configuration. For each mapped group it adds
 * the group's own alarms through AddAlarm. It then hands AddAlarmInstance to the traversal in
 * ConditionIdExportService as the callback for instance alarms. Both adders build their condition
 * IDs with the namespace URN fixed at construction.
 */
using System;
using System.Collections.Generic;
using _3S.ElreVia.AlarmConfigurationObjects;
using ELREVIA.IecSymbolPublishing.Infrastructure;

namespace ELREVIA.IecSymbolPublishing
{
    class ConditionIdExport
    {
        public string Application { get; private set; }
        /// <summary>
        /// Set when the object is created, not when the file is written.
        /// </summary>
        public DateTime Created { get; private set; } = DateTime.UtcNow;
        /// <summary>
        /// Holds base and instance entries in insertion order: for each group, its own alarms
        /// first, then its instance alarms.
        /// </summary>
        public List<CondtionIdEntry> Alarms { get; private set; } = new List<CondtionIdEntry>();
        /// <summary>
        /// As a private field it is not among the public properties serialized to JSON; each
        /// entry's condition ID already carries it.
        /// </summary>
        private readonly string m_uaNamesapce;

        private ConditionIdExport()
        {

        }
        private ConditionIdExport(ConditionIdExport conditionIdExport) : this()
        {

        }

        private ConditionIdExport(string appName, string ns)
        {
            this.Application = appName;
            m_uaNamesapce = ns;

        }

        private void AddAlarm(IAlarmConfigurationObject alarmConfig, IAlarmGroupObject alarmGroup, IAlarm alarm, NodeIdType nodeIdType)
        {
            var entry = CondtionIdEntry.CreateCondtionIdEntry(m_uaNamesapce, alarmConfig, alarmGroup, alarm, nodeIdType);
            this.Alarms.Add(entry);
        }

        /// <summary>
        /// The signature matches ConditionIdExportService.CallbackAlarmInstance, so this method can
        /// be passed as the traversal callback.
        /// </summary>
        private void AddAlarmInstance(IAlarmConfigurationObject alarmConfig, IAlarmGroupTemplateObject alarmGroupTemplate, IAlarmGroupObject alarmGroup, IAlarmInstance2 alarmInstance, IAlarm alarm, NodeIdType nodeIdType)
        {
            var entry = ConditionIdEntryAlarmInstance.CreateConditionIdEntryAlarmInstance(m_uaNamesapce, alarmConfig, alarmGroupTemplate, alarmGroup, alarmInstance, alarm, nodeIdType);
            this.Alarms.Add(entry);
        }

        internal static ConditionIdExport CreateConditonIdExport(IecSymbolPublishingObject spo)
        {
            // Throws before anything is read when no primary project exists, because every lookup
            // needs its handle.
            var projectHandle = APEnvironment.Engine.Projects.PrimaryProject?.Handle;
            if (!projectHandle.HasValue)
            {
                throw new InvalidOperationException("No primary project loaded.");
            }

            var alarmGroupCollection = spo.MappedAlarmGroups;

            // The application name comes from the application object that owns the symbol set.
            var conditionIdExport = new ConditionIdExport(APEnvironment.ObjectMgrUtilities
                .FindOwningObject(projectHandle.Value, spo.MetaObject.ObjectGuid, typeof(_3S.ElreVia.ApplicationObject.
                    IApplicationObject)).Name, Utilities.BuildURNforNamespace(spo.MetaObject));


            // With no mapped groups, the export still returns, holding only the application name
            // and the creation time.
            if (alarmGroupCollection.AlarmGroupEntries.Count > 0)
            {
                NodeIdType nodeIdType = spo.NodeIdAsString ? NodeIdType.String : NodeIdType.Opaque;
                // The alarm configuration is looked up from the first entry only and reused for
                // the own alarms of every group.
                var alarmManagerId = CommunicationShared.UtilsService.GetAlarmManagerGuid(projectHandle,
                    alarmGroupCollection.AlarmGroupEntries[0].ObjectGuid, APEnvironment.ObjectMgr);
                var alarmConfig = APEnvironment.ObjectMgr.GetObjectToRead(projectHandle.Value, alarmManagerId).Object as IAlarmConfigurationObject;


                foreach (var alarmGroupEntry in alarmGroupCollection.AlarmGroupEntries)
                {


                    // Entries that are not alarm groups are skipped.
                    if (CommunicationShared.UtilsService.IsAlarmGroup(alarmGroupEntry.ObjectGuid, APEnvironment.Engine,
                        APEnvironment.ObjectMgr))
                    {
                        var alarmGroup = APEnvironment.ObjectMgr.GetObjectToRead(projectHandle.Value, alarmGroupEntry.ObjectGuid).Object as IAlarmGroupObject4;

                        // AlarmsFast yields the group's own alarms; each becomes a base entry with
                        // empty instance columns. Instance alarms follow through the traversal
                        // below.
                        foreach (IAlarm a in alarmGroup.AlarmsFast)
                        {

                            conditionIdExport.AddAlarm(alarmConfig, alarmGroup, a, nodeIdType);
                        }
                        // Alarm group mapped alarm instances
                        ConditionIdExportService.TraverseAllAlarmInstances(alarmGroup, APEnvironment.Engine,
                        APEnvironment.ObjectMgr, nodeIdType, conditionIdExport.AddAlarmInstance);

                    }
                }
            }
            return conditionIdExport;
        }
        
    }

}
