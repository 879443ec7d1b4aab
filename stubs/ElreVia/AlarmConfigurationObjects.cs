// Stand-in for the host API namespace `_3S.ElreVia.AlarmConfigurationObjects`, declared from the plug-in's calls.
using System;
using System.Collections.Generic;
using _3S.ElreVia.Core.Objects;

namespace _3S.ElreVia.AlarmConfigurationObjects
{
    public enum AcknowledgeMethod
    {
        AllAndComment,
        All,
    }

    public interface IAlarm
    {
        string ID { get; }

        uint InternalID { get; }
    }

    public interface IAlarm4 : IAlarm
    {
        IAlarmClassObject GetAlarmClass2(int nProjectHandle, Guid applicationGuid);
    }

    public interface IAlarmClassObject
    {
        AcknowledgeMethod AcknowledgeMethod { get; }
    }

    public interface IAlarmConfigurationObject : IObject
    {
    }

    public interface IAlarmConfigurationObject3 : IAlarmConfigurationObject
    {
        bool GlobalUniqueAlarmIds { get; }
    }

    public interface IAlarmGroupObject : IObject
    {
        uint InternalID { get; }
    }

    public interface IAlarmGroupObject4 : IAlarmGroupObject
    {
        IEnumerable<IAlarm> AlarmsFast { get; }
    }

    public interface IAlarmGroupObject5 : IAlarmGroupObject4
    {
        IEnumerable<IAlarmInstance> AlarmInstances { get; }

        uint GetEffectiveInternalAlarmId(IAlarm alarm);
    }

    public interface IAlarmGroupTemplateObject : IAlarmGroupObject
    {
        string TypeForAlarmDefinition { get; }
    }

    // An instance of an alarm group template (a function block instance) mapped to an alarm group.
    public interface IAlarmInstance
    {
        IAlarmGroupTemplateObject GetAlarmGroupTemplate(int nProjectHandle, Guid alarmConfigurationGuid);
    }

    public interface IAlarmInstance2 : IAlarmInstance
    {
        string VariableInstance { get; }

        uint GetEffectiveInternalAlarmId(IAlarm alarm, int nProjectHandle, Guid alarmConfigurationGuid);
    }
}
