/*
 * Builds the text form of a condition node ID for one alarm, in the "nsu=<namespace>;s=" or ";b="
 * expanded node ID syntax. A factory picks the numeric alarm ID from either a plain alarm group or
 * an alarm instance. The constructor stores that ID with the namespace, alarm configuration, group
 * and node ID kind. ToString packs the node type, configuration GUID, group ID and alarm ID into
 * 28 bytes, XORs every byte after the first four with a fixed mask, and Base64-encodes the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using _3S.ElreVia.AlarmConfigurationObjects;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Objects;

namespace ELREVIA.IecSymbolPublishing
{
       class ConditionID
        {

           /// <summary>
           /// Kept as references: the configuration GUID and the group's InternalID are read each
           /// time ToString runs, not at construction.
           /// </summary>
           private readonly IAlarmConfigurationObject m_alarmConfig;
           private readonly IAlarmGroupObject m_alarmGroup;
           private readonly InfoModel_NodeType m_nodeType;
           /// <summary>
           /// Effective alarm ID, chosen by one of the GetAlarmId overloads before the constructor
           /// runs.
           /// </summary>
           private readonly uint m_alarmID;

           private readonly string m_namespaceUriString;

           /// <summary>
           /// Only NodeIdType.String yields "s="; every other value yields "b=".
           /// </summary>
           private readonly NodeIdType m_nodeIdType;

        private ConditionID()
           {

           }
               private ConditionID(ConditionID conditionID) : this()
       {
           
       }
        private ConditionID(string ns, IAlarmConfigurationObject alarmConfig, IAlarmGroupObject alarmGroup, uint alarmId, NodeIdType nodeIdType)
        {
            // Node type is always Condition; its value fills bytes 0-3, which the mask leaves
            // unchanged.
            m_nodeType = InfoModel_NodeType.InfoModel_NodeType_Condition;
            m_namespaceUriString = ns;

            m_alarmConfig = alarmConfig;
            m_alarmGroup = alarmGroup;
            m_alarmID = alarmId;
            m_nodeIdType = nodeIdType;
        }

        public override string ToString()
        {
            return GetConditonIdString(this);
        }

        private static string GetConditonIdString(ConditionID conditionID)
        {
            // Only the letter differs between kinds; the body is the same Base64 text. 28 bytes
            // encode to 40 characters ending in "==".
            string nodeIDTypeIdent = conditionID.m_nodeIdType == NodeIdType.String ? "s" : "b";
            return "nsu=" + conditionID.m_namespaceUriString + ";" + nodeIDTypeIdent + "=" + Convert.ToBase64String(MaskConditionIDToBytes(conditionID));
        }

        private static byte[] MaskConditionIDToBytes(ConditionID conditionID)
        {
            var conditionIDByteArray = CondtionIdEntryToBytes(conditionID);
            return MaskConditionIDByteArray(conditionIDByteArray);
        }
        private static byte[] MaskConditionIDByteArray(byte[] conditionIDByteArray)
        {
            // The constant's four bytes, in the platform's byte order, repeat across the buffer:
            // byte ii uses mask[ii % 4], so byte 4 uses mask[0], byte 5 uses mask[1] and byte 27
            // uses mask[3].
            var mask = BitConverter.GetBytes(0x144083E9u);
            // ToArray copies the array, so the caller's buffer stays unmasked.
            var maskedConditionID = conditionIDByteArray.ToArray();
            // Starting at index 4 leaves the node type bytes as they are; only the GUID, group ID
            // and alarm ID are XORed.
            for (Int32 ii = 4; ii < maskedConditionID.Length; ii++)
            {
                maskedConditionID[ii] = (byte)(maskedConditionID[ii] ^ mask[ii % mask.Length]);
            }
            return maskedConditionID;
        }

        private static byte[] CondtionIdEntryToBytes(ConditionID conditionID)
        {
            return CondtionIdEntryToBytes(Convert.ToUInt32(conditionID.m_nodeType), conditionID.m_alarmConfig.MetaObject.ObjectGuid, conditionID.m_alarmGroup.InternalID, conditionID.m_alarmID);
        }

        private static byte[] CondtionIdEntryToBytes(UInt32 nodeType, Guid alarmManagerObjectGuid, UInt32 alarmGroupId, UInt32 alarmID)
        {
            // Layout: bytes 0-3 hold the node type, 4-19 the GUID in ToByteArray order, 20-23 the
            // group InternalID and 24-27 the alarm ID. The integers use BitConverter's platform
            // byte order.
            var conditionIDByteArray = new Byte[28];

            BitConverter.GetBytes(nodeType).CopyTo(conditionIDByteArray, 0);
            alarmManagerObjectGuid.ToByteArray().CopyTo(conditionIDByteArray, 4);
            BitConverter.GetBytes(alarmGroupId).CopyTo(conditionIDByteArray, 20);
            BitConverter.GetBytes(alarmID).CopyTo(conditionIDByteArray, 24);

            return conditionIDByteArray;
        }

        private static uint GetAlarmId(IAlarmConfigurationObject alarmConfig, IAlarmGroupObject alarmGroup, IAlarm alarm)
        {
            uint alarmId = 0;

            // Groups exposing IAlarmGroupObject5 compute their own effective ID; otherwise the
            // result depends on the configuration's GlobalUniqueAlarmIds flag.
            if (alarmGroup is IAlarmGroupObject5 agm5)
                alarmId = agm5.GetEffectiveInternalAlarmId(alarm);
            else
            {

                if (alarmConfig is IAlarmConfigurationObject3 alarmConfigurationObject3 && alarmConfigurationObject3.GlobalUniqueAlarmIds)
                    alarmId = ((alarmGroup.InternalID << 16) | alarm.InternalID);
                else
                    alarmId = alarm.InternalID;
            }
            return alarmId;
        }
        private static uint GetAlarmId(IAlarmInstance2 alarmInstance, IAlarmConfigurationObject alarmConfig, IAlarm alarm)
        {
            // Instance alarms take the ID the instance computes itself, relative to the primary
            // project and this configuration's GUID.
            return alarmInstance.GetEffectiveInternalAlarmId(alarm, APEnvironment.Engine.Projects.PrimaryProject.Handle, alarmConfig.MetaObject.ObjectGuid);
        }

        /// <summary>
        /// Factory for alarms defined directly in a group.
        /// </summary>
        internal static  ConditionID CreatedConditionID(string ns, IAlarmConfigurationObject alarmConfig, IAlarmGroupObject alarmGroup, IAlarm alarm, NodeIdType nodeIdType)
        {
           var alarmId = GetAlarmId(alarmConfig, alarmGroup, alarm);
           return new ConditionID(ns, alarmConfig, alarmGroup, alarmId, nodeIdType);
        }

        /// <summary>
        /// Factory for alarms reached through an alarm instance; the group passed in still supplies
        /// bytes 20-23 of the ID.
        /// </summary>
        internal static ConditionID CreatedConditionID(string ns, IAlarmInstance2 alarmInstance, IAlarmConfigurationObject alarmConfig, IAlarmGroupObject alarmGroup, IAlarm alarm, NodeIdType nodeIdType)
        {
            var alarmId = GetAlarmId(alarmInstance, alarmConfig, alarm);
            return new ConditionID(ns, alarmConfig, alarmGroup, alarmId, nodeIdType);
        }
    }
}
