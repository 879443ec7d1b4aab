/*
 * Turns a symbol set's condition IDs into a file. ExportConditionIds builds the ConditionIdExport,
 * renders it as indented JSON or as CSV with one line per entry, and writes it as UTF-8 through
 * AuthFile. The class also walks the alarm instances mapped to a group and calls a delegate once
 * for each alarm of each instance's template. ConditionIdExport uses that walk to add instance
 * entries; CountAlarmInstances uses it to count them.
 */
using _3S.ElreVia.AlarmConfigurationObjects;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.ObjectManagerUtilities;
using _3S.ElreVia.Utilities;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using Newtonsoft.Json;
using System;
using System.Text;

namespace ELREVIA.IecSymbolPublishing
{
    public static class ConditionIdExportService
    {
        private static string GetCSVContent(ConditionIdExport conditonIdExport)
        {
            StringBuilder sb = new StringBuilder();
            // The header fixes six columns; base entries leave the middle three empty and instance
            // entries fill them.
            sb.Append("ApplicationName,AlarmIdentification,MappedToAlarmGroup,InstanceName,FunctionBlockType,ConditionId" + Environment.NewLine);
            foreach (var entry in conditonIdExport.Alarms)
            {
                sb.Append(entry.GetCSVContent(conditonIdExport.Application));
            }

           return sb.ToString();
        }

        private static string GetJsonContent(ConditionIdExport conditionIdExport)
        {
            // Serializes the export's public properties: the application name, the creation time
            // and the entry list.
            return JsonConvert.SerializeObject(conditionIdExport, Formatting.Indented);
        }

        private static void ExportToFile(string path, string content)
        {

            using (AuthFileStream authFileStream = AuthFile.OpenWrite(path))
            {
                // The whole content is encoded at once and written in a single call. The using
                // block closes the stream even if Write throws.
                var encoding = new UTF8Encoding(true);
                Byte[] bOut = encoding.GetBytes(content);
                authFileStream.Write(bOut, 0, bOut.Length);

            }
        }
        public static void ExportConditionIds(IecSymbolPublishingObject spo, string path, string format = ".json" )
        {
            var conditionIdExport = ConditionIdExport.CreateConditonIdExport(spo);
            string downloadContent;
            // The comparison is exact and case-sensitive, so ".JSON" or "json" throws.
            switch (format)
            {
                case ".json":
                    downloadContent = GetJsonContent(conditionIdExport);
                    break;
                case ".csv":
                    downloadContent = GetCSVContent(conditionIdExport);
                    break;
                default:
                    throw new ArgumentException("Unsupported file format: " + format);
            }

            ExportToFile(path, downloadContent);

        }

        /// <summary>
        /// Receives the configuration owning the group, the instance's template, the mapped group,
        /// the instance and one alarm of the template.
        /// </summary>
        internal delegate void CallbackAlarmInstance(IAlarmConfigurationObject alarmConfig, IAlarmGroupTemplateObject alarmGroupTemplate, IAlarmGroupObject alarmGroup, IAlarmInstance2 alarmInstance, IAlarm alarm, NodeIdType nodeIdType);

        internal static void TraverseAllAlarmInstances(IAlarmGroupObject alarmGroup, IEngine9 Engine, IObjectManager8 ObjectMgr, NodeIdType nodeIdType, CallbackAlarmInstance callback)
        {

            // Only groups exposing IAlarmGroupObject5 are walked; for any other group the callback
            // is never called.
            if (alarmGroup is IAlarmGroupObject5 agm)
            {

               var iom = APEnvironment.ObjectMgrUtilities;
               
                // The configuration passed to callbacks is the one owning this group, found by
                // walking up from it. Without an owner, nothing is reported.
                var alarmMgr = iom.FindOwningObject(((_3S.ElreVia.Core.Objects.IObject)alarmGroup).MetaObject.ProjectHandle,
                    ((_3S.ElreVia.Core.Objects.IObject)alarmGroup).MetaObject.ObjectGuid, typeof(IAlarmConfigurationObject));
                if (alarmMgr == null)
                    return;

                var alarmConfig = ObjectMgr.GetObjectToRead(Engine.Projects.PrimaryProject.Handle,
                    alarmMgr.ObjectGuid).Object as IAlarmConfigurationObject;
                
            foreach (var alarmInstance in agm.AlarmInstances)
            {
                    // Each instance names its template, and the template's alarm list defines
                    // which alarms the instance contributes.
                    var alarmGroupTemplate = alarmInstance.GetAlarmGroupTemplate(Engine.Projects.PrimaryProject.Handle,
                    ((IObject)alarmConfig).MetaObject.ObjectGuid);

                    if ((alarmGroupTemplate is IAlarmGroupObject4 agm4))
                    {
                        foreach (var alarm in agm4.AlarmsFast)
                        {
                                // Instances without IAlarmInstance2 are skipped, since the
                                // callback takes that type.
                                if ((alarmInstance is IAlarmInstance2 alarmInstance2))
                                    callback(alarmConfig, alarmGroupTemplate, alarmGroup, alarmInstance2, alarm, nodeIdType);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Counts instance–alarm pairs, not instances: two instances of a template with three
        /// alarms give 6. A node ID kind is passed only because the callback signature requires
        /// one.
        /// </summary>
        internal static ulong CountAlarmInstances(IAlarmGroupObject alarmGroup, IEngine9 Engine, IObjectManager8 ObjectMgr)
        {
            ulong count = 0;
            TraverseAllAlarmInstances(alarmGroup, Engine, ObjectMgr, NodeIdType.Opaque, (alarmConfig, alarmGroupTemplate, mappedAlarmGroup,  alarmInstance, alarm, nodeIdType) => count++);
            return count;
        }

    }
}
