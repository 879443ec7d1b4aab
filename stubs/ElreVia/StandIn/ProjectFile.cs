// Stand-in for the host: the project file the stand-in host loads (its own plain JSON format, not the
// host's). Read with Newtonsoft.Json; names in the file are the property names in camel case.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using _3S.ElreVia.AlarmConfigurationObjects;
using Newtonsoft.Json;

namespace _3S.ElreVia.StandIn
{
    public class ProjectFile
    {
        public string Name { get; set; }

        public List<DeviceData> Devices { get; set; } = new List<DeviceData>();

        public static ProjectFile Load(string stPath)
        {
            return JsonConvert.DeserializeObject<ProjectFile>(File.ReadAllText(stPath));
        }
    }

    public class DeviceData
    {
        public string Name { get; set; }

        public TargetData Target { get; set; } = new TargetData();

        public List<ApplicationData> Applications { get; set; } = new List<ApplicationData>();
    }

    // The device's target settings.
    public class TargetData
    {
        public string Processor { get; set; } = "x86";

        public string CodeGenerator { get; set; }

        public string RuntimeVersion { get; set; }

        public Dictionary<string, string> Settings { get; set; } = new Dictionary<string, string>();
    }

    public class ApplicationData
    {
        public string Name { get; set; }

        // Name of the communication manager object below the application; none when empty.
        public string CommunicationManager { get; set; }

        public List<string> Tasks { get; set; } = new List<string>();

        public List<PouData> Pous { get; set; } = new List<PouData>();

        public List<PouData> Gvls { get; set; } = new List<PouData>();

        public List<PouData> Duts { get; set; } = new List<PouData>();

        // The POUs, GVLs and DUTs, in that order.
        [JsonIgnore]
        public IEnumerable<PouData> Declarations => Pous.Concat(Gvls).Concat(Duts);

        public AlarmConfigurationData AlarmConfiguration { get; set; }

        // The application's compiler defines, e.g. symbol_config_no_check_alignment.
        public List<string> Defines { get; set; } = new List<string>();
    }

    // A POU (Kind PROGRAM, FUNCTION_BLOCK, FUNCTION), a GVL, or a DUT (Kind STRUCT, ENUM).
    public class PouData
    {
        public string Name { get; set; }

        public string Kind { get; set; }

        // FUNCTION: the return type; ENUM: the base type (INT when empty); FUNCTION_BLOCK, STRUCT: EXTENDS.
        public string ReturnType { get; set; }

        public string BaseType { get; set; }

        public string Extends { get; set; }

        public Dictionary<string, string> Attributes { get; set; } = new Dictionary<string, string>();

        public List<VariableData> Variables { get; set; } = new List<VariableData>();

        public List<EnumValueData> Values { get; set; } = new List<EnumValueData>();
    }

    public class VariableData
    {
        public string Name { get; set; }

        // IEC type text: INT, STRING(80), ARRAY[0..9] OF REAL, ST_Point, POINTER TO INT, ...
        public string Type { get; set; }

        // VAR, VAR_INPUT, VAR_OUTPUT, VAR_IN_OUT, VAR_GLOBAL, VAR_STAT, VAR_TEMP; VAR when empty (VAR_GLOBAL in a GVL).
        public string Scope { get; set; }

        public string Initial { get; set; }

        public string Comment { get; set; }

        public Dictionary<string, string> Attributes { get; set; } = new Dictionary<string, string>();
    }

    public class EnumValueData
    {
        public string Name { get; set; }

        // Null for a value that follows the one before, as in (Red := 0, Green, Blue).
        public long? Value { get; set; }
    }

    public class AlarmConfigurationData
    {
        public string Name { get; set; } = "AlarmConfiguration";

        // Alarm IDs are unique across the configuration's alarm groups (not only within each group).
        public bool GlobalUniqueAlarmIds { get; set; }

        public List<AlarmGroupData> AlarmGroups { get; set; } = new List<AlarmGroupData>();

        // Alarm group templates: the alarms each instance of a function block raises.
        public List<AlarmGroupData> AlarmGroupTemplates { get; set; } = new List<AlarmGroupData>();

        public List<AlarmClassData> AlarmClasses { get; set; } = new List<AlarmClassData>();
    }

    // An alarm class; the file names its acknowledge method ("AllAndComment", "All").
    public class AlarmClassData : IAlarmClassObject
    {
        public string Name { get; set; }

        public AcknowledgeMethod AcknowledgeMethod { get; set; }
    }

    public class AlarmGroupData
    {
        public string Name { get; set; }

        public List<AlarmData> Alarms { get; set; } = new List<AlarmData>();

        // A template: the function block type its alarms are defined for.
        public string FunctionBlock { get; set; }

        // An alarm group: the function block instances (of a template) whose alarms it holds.
        public List<AlarmInstanceData> Instances { get; set; } = new List<AlarmInstanceData>();
    }

    public class AlarmInstanceData
    {
        public string Template { get; set; }

        // The instance variable, e.g. "PLC_PRG.fbMotor".
        public string Variable { get; set; }
    }

    public class AlarmData
    {
        public string Id { get; set; }

        public string Message { get; set; }

        // The name of one of the alarm configuration's alarm classes.
        public string AlarmClass { get; set; }
    }
}
