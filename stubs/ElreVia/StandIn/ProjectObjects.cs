// Stand-in for the host: the host's own project objects (device, application, communication manager, tasks, POUs, alarms) from the project file.
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.AlarmConfigurationObjects;
using _3S.ElreVia.ApplicationObject;
using _3S.ElreVia.Core.Device;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.TargetSettings;
using _3S.ElreVia.DeviceObject;
using _3S.ElreVia.TaskConfig;
using ELREVIA.CommunicationManager;

namespace _3S.ElreVia.StandIn
{
    // What every host object does as an IObject: it accepts any parent and child and any name.
    internal abstract class HostObject : IObject
    {
        public IMetaObject MetaObject { get; set; }

        public IEmbeddedObject[] EmbeddedObjects => new IEmbeddedObject[0];

        public Guid Namespace => Guid.Empty;

        public IUniqueIdGenerator UniqueIdGenerator => null;

        public bool CanRename => true;

        public bool AcceptsChildObject(Type childObjectType)
        {
            return true;
        }

        public bool AcceptsParentObject(IObject parentObject)
        {
            return true;
        }

        public int CheckRelationships(IObject parentObject, IObject[] childObjects)
        {
            return 0;
        }

        public bool CheckName(string stName)
        {
            return !string.IsNullOrWhiteSpace(stName);
        }

        public void HandleRenamed()
        {
        }

        public string GetContentString(ref long nPosition, ref int nLength, bool bWord)
        {
            return string.Empty;
        }

        public string GetPositionText(long nPosition)
        {
            return string.Empty;
        }
    }

    // Identifies the device, and is its target settings: its target from the project file (an empty one when the file has none).
    internal class DeviceIdentification : IDeviceIdentification, ITargetSettings
    {
        public DeviceIdentification(TargetData target)
        {
            Target = target ?? new TargetData();
        }

        public TargetData Target { get; }
    }

    internal class DeviceObject : HostObject, IDeviceObject
    {
        public DeviceObject(DeviceData data)
        {
            DeviceIdentification = new DeviceIdentification(data.Target);
        }

        public IDeviceIdentification DeviceIdentification { get; }
    }

    internal class ApplicationObject : HostObject, IApplicationObject
    {
        public ApplicationObject(ApplicationData data)
        {
            Data = data;
        }

        public ApplicationData Data { get; }
    }

    internal class CommunicationManagerObject : HostObject, ICommunicationManagerObject
    {
    }

    internal class TaskConfigurationObject : HostObject, ITaskConfigObject
    {
        // The name of the task configuration object below the application (the file names only the tasks).
        public const string ObjectName = "Task Configuration";

        public List<TaskObject> TaskObjects { get; } = new List<TaskObject>();

        public IEnumerable<ITaskObject> Tasks => TaskObjects;
    }

    internal class TaskObject : HostObject, ITaskObject
    {
        public TaskObject(string stName)
        {
            Name = stName;
        }

        public string Name { get; }
    }

    // A POU, GVL or DUT of the project file (PouData.Kind tells which).
    internal class PouObject : HostObject
    {
        public PouObject(PouData data)
        {
            Data = data;
        }

        public PouData Data { get; }
    }

    internal class AlarmConfigurationObject : HostObject, IAlarmConfigurationObject3
    {
        public AlarmConfigurationObject(AlarmConfigurationData data)
        {
            GlobalUniqueAlarmIds = data.GlobalUniqueAlarmIds;
            AlarmClasses = data.AlarmClasses;
        }

        public bool GlobalUniqueAlarmIds { get; }

        public List<AlarmClassData> AlarmClasses { get; }
    }

    internal abstract class AlarmGroupBase : HostObject, IAlarmGroupObject4
    {
        protected AlarmGroupBase(AlarmGroupData data, uint nInternalId)
        {
            InternalID = nInternalId;
            AlarmsFast = data.Alarms.Select((alarm, nIndex) => new Alarm(alarm, (uint)nIndex + 1)).ToList();
        }

        public uint InternalID { get; }

        public IEnumerable<IAlarm> AlarmsFast { get; }
    }

    internal class AlarmGroupObject : AlarmGroupBase, IAlarmGroupObject5
    {
        private readonly List<AlarmInstance> _instances;

        public AlarmGroupObject(AlarmGroupData data, uint nInternalId)
            : base(data, nInternalId)
        {
            _instances = data.Instances.Select((instance, nIndex) => new AlarmInstance(instance, (uint)nIndex + 1)).ToList();
        }

        public IEnumerable<IAlarmInstance> AlarmInstances => _instances;

        public uint GetEffectiveInternalAlarmId(IAlarm alarm)
        {
            var configuration = MetaObject == null ? null : Host.Current.Objects.GetObjectToRead(MetaObject.ProjectHandle, MetaObject.ParentObjectGuid)?.Object as IAlarmConfigurationObject3;
            return configuration != null && configuration.GlobalUniqueAlarmIds ? (InternalID << 16) | alarm.InternalID : alarm.InternalID;
        }
    }

    internal class AlarmGroupTemplateObject : AlarmGroupBase, IAlarmGroupTemplateObject
    {
        public AlarmGroupTemplateObject(AlarmGroupData data, uint nInternalId)
            : base(data, nInternalId)
        {
            TypeForAlarmDefinition = data.FunctionBlock;
        }

        public string TypeForAlarmDefinition { get; }
    }

    // A function block instance whose template's alarms an alarm group holds.
    internal class AlarmInstance : IAlarmInstance2
    {
        private readonly string _stTemplate;
        private readonly uint _nNumber;

        public AlarmInstance(AlarmInstanceData data, uint nNumber)
        {
            _stTemplate = data.Template;
            VariableInstance = data.Variable;
            _nNumber = nNumber;
        }

        public string VariableInstance { get; }

        // The template of that name below the alarm configuration.
        public IAlarmGroupTemplateObject GetAlarmGroupTemplate(int nProjectHandle, Guid alarmConfigurationGuid)
        {
            IMetaObject configuration = Host.Current.Objects.GetObjectToRead(nProjectHandle, alarmConfigurationGuid);
            return configuration?.SubObjectGuids.Select(guid => Host.Current.Objects.GetObjectToRead(nProjectHandle, guid))
                .Where(metaObject => metaObject.Name == _stTemplate).Select(metaObject => metaObject.Object).OfType<IAlarmGroupTemplateObject>().FirstOrDefault();
        }

        // Apart from the group's own alarms: the instance's number (in its group) in the upper 16 bits.
        public uint GetEffectiveInternalAlarmId(IAlarm alarm, int nProjectHandle, Guid alarmConfigurationGuid)
        {
            return (_nNumber << 16) | alarm.InternalID;
        }
    }

    internal class Alarm : IAlarm4
    {
        private readonly string _stAlarmClass;

        public Alarm(AlarmData data, uint nInternalId)
        {
            ID = data.Id;
            Message = data.Message;
            InternalID = nInternalId;
            _stAlarmClass = data.AlarmClass;
        }

        // The alarm class of that name in the application's alarm configuration; none when the alarm names none or an unknown one.
        public IAlarmClassObject GetAlarmClass2(int nProjectHandle, Guid applicationGuid)
        {
            IMetaObject application = Host.Current.Objects.GetObjectToRead(nProjectHandle, applicationGuid);
            AlarmConfigurationObject configuration = application?.SubObjectGuids.Select(guid => Host.Current.Objects.GetObjectToRead(nProjectHandle, guid).Object)
                .OfType<AlarmConfigurationObject>().FirstOrDefault();
            return configuration?.AlarmClasses.FirstOrDefault(alarmClass => alarmClass.Name == _stAlarmClass);
        }

        public string ID { get; }

        public string Message { get; }

        public uint InternalID { get; }
    }
}
