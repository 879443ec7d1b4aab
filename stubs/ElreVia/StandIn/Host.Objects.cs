// Stand-in for the host: registers the object manager, its utilities and the archives, and loads the project file's objects.
using System;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.ObjectManagerUtilities;

namespace _3S.ElreVia.StandIn
{
    public partial class Host
    {
        internal ObjectManager Objects { get; private set; }

        partial void RegisterObjectServices()
        {
            var objects = new ObjectManager();
            var utilities = new ObjectManagerUtilities(objects);
            Objects = objects;
            Register<IObjectManager8>(() => objects);
            Register<IObjectManager>(() => objects);
            Register<IObjectManagerUtilities3>(() => utilities);
            Register<IObjectManagerUtilities>(() => utilities);
            Register<IArchiveWriter>(() => new ArchiveWriter());
            Register<IArchiveReader>(() => new ArchiveReader());
        }

        // The devices are the objects directly below the project; each object's GUID comes from its path of names.
        partial void LoadProject()
        {
            foreach (DeviceData device in Project.Devices)
            {
                Guid deviceGuid = AddProjectObject(Guid.Empty, device.Name, new DeviceObject(device));
                foreach (ApplicationData application in device.Applications)
                {
                    LoadApplication(deviceGuid, device.Name + "/" + application.Name, application);
                }
            }
            Objects.FinishLoadProject(ProjectHandle);
        }

        private void LoadApplication(Guid deviceGuid, string stPath, ApplicationData application)
        {
            Guid applicationGuid = AddProjectObject(deviceGuid, stPath, new ApplicationObject(application));
            if (!string.IsNullOrEmpty(application.CommunicationManager))
            {
                AddProjectObject(applicationGuid, stPath + "/" + application.CommunicationManager, new CommunicationManagerObject());
            }
            if (application.Tasks.Count > 0)
            {
                var taskConfiguration = new TaskConfigurationObject();
                string stTaskConfigurationPath = stPath + "/" + TaskConfigurationObject.ObjectName;
                Guid taskConfigurationGuid = AddProjectObject(applicationGuid, stTaskConfigurationPath, taskConfiguration);
                foreach (string stTask in application.Tasks)
                {
                    var task = new TaskObject(stTask);
                    taskConfiguration.TaskObjects.Add(task);
                    AddProjectObject(taskConfigurationGuid, stTaskConfigurationPath + "/" + stTask, task);
                }
            }
            foreach (PouData pou in application.Declarations)
            {
                AddProjectObject(applicationGuid, stPath + "/" + pou.Name, new PouObject(pou));
            }
            if (application.AlarmConfiguration != null)
            {
                string stAlarmConfigurationPath = stPath + "/" + application.AlarmConfiguration.Name;
                Guid alarmConfigurationGuid = AddProjectObject(applicationGuid, stAlarmConfigurationPath, new AlarmConfigurationObject(application.AlarmConfiguration));
                for (int nIndex = 0; nIndex < application.AlarmConfiguration.AlarmGroups.Count; nIndex++)
                {
                    AlarmGroupData alarmGroup = application.AlarmConfiguration.AlarmGroups[nIndex];
                    AddProjectObject(alarmConfigurationGuid, stAlarmConfigurationPath + "/" + alarmGroup.Name, new AlarmGroupObject(alarmGroup, (uint)nIndex + 1));
                }
                int nGroupCount = application.AlarmConfiguration.AlarmGroups.Count;
                for (int nIndex = 0; nIndex < application.AlarmConfiguration.AlarmGroupTemplates.Count; nIndex++)
                {
                    AlarmGroupData template = application.AlarmConfiguration.AlarmGroupTemplates[nIndex];
                    AddProjectObject(alarmConfigurationGuid, stAlarmConfigurationPath + "/" + template.Name, new AlarmGroupTemplateObject(template, (uint)(nGroupCount + nIndex) + 1));
                }
            }
        }

        // Adds the object named by the last part of its path below the parent; returns its GUID.
        private Guid AddProjectObject(Guid parentGuid, string stPath, IObject obj)
        {
            Guid objectGuid = GuidOf(stPath);
            Objects.Add(ProjectHandle, parentGuid, objectGuid, obj, stPath.Substring(stPath.LastIndexOf('/') + 1), -1);
            return objectGuid;
        }
    }
}
