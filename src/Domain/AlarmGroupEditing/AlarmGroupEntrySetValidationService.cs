namespace ELREVIA.IecSymbolPublishing.Domain.AlarmGroupEditing
{
    using System;
    using System.Collections.Generic;
    using ELREVIA.CommunicationShared;
    using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
    using _3S.ElreVia.AlarmConfigurationObjects;
    using _3S.ElreVia.ApplicationObject;
    using _3S.ElreVia.Core.LanguageModel;
    using _3S.ElreVia.Core.Messages;
    using _3S.ElreVia.Core.Objects;
    using _3S.ElreVia.ObjectManagerUtilities;

    /// <summary> Provides functions for the validation of an alarm group entry set. </summary>
    internal static class AlarmGroupEntrySetValidationService
    {
        #region Methods

        /// <summary>
        /// Returns whether the alarm group entry set is valid. In addition, it returns the error messages for the invalid entries.
        /// </summary>
        /// <param name="alarmGroupEntrySet"> The alarm group entry set to check. </param>
        /// <param name="messages"> The error messages for the invalid aspects of the entry set. </param>
        /// <returns> Whether the alarm group entry is set is valid. </returns>
        internal static bool IsValid(AlarmGroupEntrySet alarmGroupEntrySet, out IEnumerable<IecSymbolPublishingMessage> messages)
        {
            bool bIsValid = true;
            var retMessages = new List<IecSymbolPublishingMessage>();
            // A null set counts as valid and yields an empty message list, never null.
            if (alarmGroupEntrySet != null)
            {
                foreach (AlarmGroupEntry entry in alarmGroupEntrySet.AlarmGroupEntries)
                {
                    IecSymbolPublishingMessage message = null;
                    // Non-short-circuit & so every entry is checked and reports its message, even
                    // after an earlier entry failed.
                    bIsValid = IsValid(entry, out message) & bIsValid;

                    if (message != null)
                    {
                        retMessages.Add(message);
                    }
                }
            }

            messages = retMessages;

            return bIsValid;
        }

        /// <summary>
        /// Returns whether the alarm group entry is valid. In addition, it returns the error message for the invalid entry.
        /// </summary>
        /// <param name="alarmGroupEntry"> The alarm group entry to check. </param>
        /// <param name="message"> The error message for the invalid alarm group entry. </param>
        /// <returns> Whether the alarm group entry is valid. </returns>
        internal static bool IsValid(AlarmGroupEntry alarmGroupEntry, out IecSymbolPublishingMessage message)
        {
            bool isValid = true;
            message = null;
            // A null entry counts as valid with no message; only an existing entry whose guid is
            // not an alarm group fails.
            if (alarmGroupEntry != null && !UtilsService.IsAlarmGroup(alarmGroupEntry.ObjectGuid, APEnvironment.Engine, APEnvironment.ObjectMgr))
            {
                // The name is looked up from the guid even though the group is gone, so it may not
                // resolve to a meaningful name.
                string alarmGroupName = UtilsService.GetObjectName(alarmGroupEntry.ObjectGuid, APEnvironment.Engine, APEnvironment.ObjectMgr);
                // Position 0 is passed because the message is not tied to a position inside the
                // editor.
                message = new IecSymbolPublishingMessage(EMessageId.ErrAlarmGroupNotFound, string.Format(Strings.InvalidAlarmGroup_Error, alarmGroupName), 0, Severity.Error);
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// This method checks whether all nodes of an alarm group entry set have the OPC UA standard acknowledge method.
        /// This check is performed for all alarms in that groups and all alarms in alarm instances.
        /// </summary>
        /// <param name="alarmGroupEntrySet"> The alarm group entry set to check. </param>
        /// <param name="messages"> In case of failure these are the messages containing more details. </param>
        /// <returns> <see langword="true"/> if name of all entries are standard OPC UA alarm nodes, <see langword="false"/> otherwise. </returns>
        internal static bool IsOPCUAStandardAlarmGroupEntrySet(AlarmGroupEntrySet alarmGroupEntrySet, out IEnumerable<IecSymbolPublishingMessage> messages)
        {
            bool bIsStd = true;
            var lst = new List<IecSymbolPublishingMessage>();
            if (alarmGroupEntrySet != null)
            {
                foreach (AlarmGroupEntry ase in alarmGroupEntrySet.AlarmGroupEntries)
                {
                    IEnumerable<IecSymbolPublishingMessage> messagesAlarmGroupEntry;
                    // Compound &= keeps evaluating every entry so that all warnings are collected,
                    // not just the first group's.
                    bIsStd &= IsOPCUAStandardAlarmGroupEntry(ase, out messagesAlarmGroupEntry);
                    if (messagesAlarmGroupEntry != null)
                    {
                        // Each message gets the group name prefixed, so warnings from several
                        // groups can be told apart in one list.
                        string alarmGroupName = UtilsService.GetObjectName(ase.ObjectGuid, APEnvironment.Engine, APEnvironment.ObjectMgr);
                        foreach (IecSymbolPublishingMessage msg in messagesAlarmGroupEntry)
                        {
                            // Rewrites the text in place, which means the message objects returned
                            // by the inner check are modified and then reused.
                            msg.SetPlainMessageWithoutMessageIdPrefix(string.Format(Strings.AlarmGroupPrefix, alarmGroupName, msg.PlainMessageWithoutMessageIdPrefix));
                            lst.Add(msg);
                        }
                    }
                }
            }

            messages = lst;

            return bIsStd;
        }

        /// <summary>
        /// This method checks whether all nodes are standard OPC UA alarm nodes. This check is performed for all
        /// alarms in that groups and all alarms in alarm instances.
        /// </summary>
        /// <param name="alarmGroupEntry"> The alarm group entry to check. </param>
        /// <param name="messages"> In case of failure these are the messages containing more details. </param>
        /// <returns> <see langword="true"/> if name of all entries are standard OPC UA alarm nodes, <see langword="false"/> otherwise. </returns>
        internal static bool IsOPCUAStandardAlarmGroupEntry(AlarmGroupEntry alarmGroupEntry, out IEnumerable<IecSymbolPublishingMessage> messages)
        {
            if (alarmGroupEntry == null)
            {
                throw new ArgumentNullException(nameof(alarmGroupEntry));
            }

            // Every link may be null before a project is open; a missing handle is an error here,
            // not a silent false.
            int? projectHandle = APEnvironment.Engine?.Projects?.PrimaryProject?.Handle;
            if (!projectHandle.HasValue)
            {
                throw new InvalidOperationException("No primary project loaded.");
            }

            return IsOPCUAStandardAlarmGroupObject(alarmGroupEntry.ObjectGuid, projectHandle.Value, out messages);
        }

        /// <summary>
        /// This method checks whether all nodes are standard OPC UA alarm nodes. This check is performed for all
        /// alarms in that groups and all alarms in alarm instances.
        /// </summary>
        /// <param name="objectGuid"> Guid of the alarm group object to check. </param>
        /// <param name="projectHandle"> The handle of the project the object with <paramref name="objectGuid"/> belongs to.</param>
        /// <param name="messages"> In case of failure these are the messages containing more details. </param>
        /// <returns> <see langword="true"/> if name of all alarms in an alarm group to check are standard OPC UA alarm nodes, <see langword="false"/> otherwise. </returns>
        private static bool IsOPCUAStandardAlarmGroupObject(Guid objectGuid, int projectHandle, out IEnumerable<IecSymbolPublishingMessage> messages)
        {
            // A guid that does not exist, or an object that is not an IAlarmGroupObject4, returns
            // false with null messages rather than an empty list, so callers must check for null.
            if (APEnvironment.ObjectMgr.ExistsObject(projectHandle, objectGuid))
            {
                IMetaObject metaObject = APEnvironment.ObjectMgr.GetObjectToRead(projectHandle, objectGuid);
                if (metaObject?.Object is IAlarmGroupObject4 alarmGroupObject4)
                {
                    bool ret = IsOPCUAStandardAlarmGroupObject(alarmGroupObject4, out messages);

                    // add information about the object with objectGuid to the message
                    if (messages != null)
                    {
                        foreach (IecSymbolPublishingMessage message in messages)
                        {
                            // Attaches the owning object to each message so it can be located in
                            // the project.
                            message.CompleteMessage(metaObject);
                        }
                    }

                    return ret;
                }
            }

            messages = null;

            return false;
        }

        /// <summary>
        /// This method checks whether all nodes (including alarm instances) are standard OPC UA alarm nodes.
        /// </summary>
        /// <param name="metaObject"> Alarm group object to check. </param>
        /// <param name="messages"> In case of failure these are the messages containing more details. </param>
        /// <returns> <see langword="true"/> if name of all alarms in an alarm group to check are standard OPC UA alarm nodes, <see langword="false"/> otherwise. </returns>
        internal static bool IsOPCUAStandardAlarmGroupObject(IMetaObject metaObject, out IEnumerable<IecSymbolPublishingMessage> messages)
        {
            // The double cast yields null for anything that is not an IAlarmGroupObject4, which
            // AreOPCUAStandardAlarms then rejects with an ArgumentException.
            return IsOPCUAStandardAlarmGroupObject((metaObject?.Object as IAlarmGroupObject4) as IAlarmGroupObject, out messages);
        }

        /// <summary>
        /// This method checks whether all nodes (including alarm instances) are standard OPC UA alarm nodes.
        /// </summary>
        /// <param name="alarmGroupObject"> Alarm group object to check. </param>
        /// <param name="messages"> In case of failure these are the messages containing more details. </param>
        /// <returns> <see langword="true"/> if name of all alarms in an alarm group to check are standard OPC UA alarm nodes, <see langword="false"/> otherwise. </returns>
        internal static bool IsOPCUAStandardAlarmGroupObject(IAlarmGroupObject alarmGroupObject, out IEnumerable<IecSymbolPublishingMessage> messages)
        {
            var retMessages = new List<IecSymbolPublishingMessage>();
            bool bIsStd = AreOPCUAStandardAlarms(alarmGroupObject, retMessages);
            messages = retMessages;
            return bIsStd;
        }

        /// <summary>
        /// Checks the group's own alarms and then every alarm reached through alarm instances, and
        /// adds one warning per non-standard alarm to the messages list.
        /// </summary>
        private static bool AreOPCUAStandardAlarms(IAlarmGroupObject alarmGroup, IList<IecSymbolPublishingMessage> messages)
        {
            // The pattern match also fails on null, so a null group throws ArgumentException here
            // rather than NullReferenceException.
            if (alarmGroup is not IAlarmGroupObject4 alarmGroupObject)
            {
                throw new ArgumentException(nameof(alarmGroup));
            }

            bool areOPCUAStandardAlarms = true;
            foreach (IAlarm alarm in alarmGroupObject.AlarmsFast)
            {
                // The alarm is checked first so that && never skips the call; every alarm adds its
                // warning.
                areOPCUAStandardAlarms = IsOPCUAStandardAlarm(alarm, alarmGroupObject, messages) && areOPCUAStandardAlarms;
            }

            // The node id type passed is Opaque, the same value as NodeIdType.Default.
            ConditionIdExportService.TraverseAllAlarmInstances(alarmGroupObject, APEnvironment.Engine, APEnvironment.ObjectMgr, NodeIdType.Opaque,
                (IAlarmConfigurationObject alarmConfig, IAlarmGroupTemplateObject alarmGroupTemplate, IAlarmGroupObject instanceAlarmGroup, IAlarmInstance2 alarmInstance, IAlarm alarm, NodeIdType nodeIdType) =>
                {
                    // Instance alarms are resolved against the template group, so the warning
                    // names the template and its class lookup uses the template's application.
                    areOPCUAStandardAlarms = IsOPCUAStandardAlarm(alarm, alarmGroupTemplate, messages) && areOPCUAStandardAlarms;
                });

            return areOPCUAStandardAlarms;
        }

        /// <summary>
        /// This method checks whether the alarm has the OPC UA standard acknowledge method.
        /// </summary>
        /// <param name="alarm"> The alarm to check. </param>
        /// <param name="alarmGroup"> The alarm group the alarm to check belong to. </param>
        /// <param name="messages"> In case of failure these are the messages containing more details. messages cannot be null.</param>
        /// <returns> <see langword="true"/> if name of the alarm is a standard OPC UA alarm node, <see langword="false"/> otherwise. </returns>
        private static bool IsOPCUAStandardAlarm(IAlarm alarm, IAlarmGroupObject alarmGroup, IList<IecSymbolPublishingMessage> messages)
        {
            if (alarm == null)
            {
                throw new ArgumentNullException(nameof(alarm));
            }

            if (alarmGroup == null)
            {
                throw new ArgumentNullException(nameof(alarmGroup));
            }

            AcknowledgeMethod? ackMethod = GetAlarmClassObject(alarm, alarmGroup)?.AcknowledgeMethod;
            // Only AllAndComment counts as standard; a missing alarm class also yields false.
            bool isOPCUAStandardAlarm = ackMethod.HasValue && AcknowledgeMethod.AllAndComment == ackMethod.Value;

            if (!isOPCUAStandardAlarm)
            {
                // Without a class the warning shows the Unknown text instead of a method name.
                string exceptedAckMethodString = ackMethod.HasValue ? ackMethod.Value.ToString() : Strings.Unknown;
                string message = string.Format(Strings.NonOPCUAStandardAckMethod_Warning, alarmGroup.MetaObject.Name, alarm.ID, exceptedAckMethodString);
                messages.Add(new IecSymbolPublishingMessage(EMessageId.WrnAlarmWithNonOPCUAStandardAcknowledgeMethod, message, 0, Severity.Warning));
            }

            return isOPCUAStandardAlarm;
        }

        /// <summary>
        /// Returns the alarm class object of the passed alarm or null.
        /// </summary>
        /// <param name="alarm"> The alarm the alarm class belongs to. </param>
        /// <param name="alarmGroupObject"> The alarm group object the alarm belongs to. </param>
        /// <returns> The alarm class object or null. </returns>
        private static IAlarmClassObject GetAlarmClassObject(IAlarm alarm, IAlarmGroupObject alarmGroupObject)
        {
            IAlarmClassObject alarmClass = null;
            // Only IAlarm4 can resolve its class; older alarm interfaces always give null and
            // therefore a warning.
            if (alarm is IAlarm4 alarm4)
            {
                if (alarmGroupObject?.MetaObject != null)
                {
                    IMetaObjectStub application = APEnvironment.ObjectMgrUtilities.FindOwningObject(alarmGroupObject.MetaObject.ProjectHandle, alarmGroupObject.MetaObject.ObjectGuid, typeof(IApplicationObject));
                    // Guid.Empty is passed when the group has no owning application.
                    Guid instanceGuid = application?.ObjectGuid ?? Guid.Empty;
                    alarmClass = alarm4.GetAlarmClass2(alarmGroupObject.MetaObject.ProjectHandle, instanceGuid);
                }
            }

            return alarmClass;
        }

        #endregion
    }
}
