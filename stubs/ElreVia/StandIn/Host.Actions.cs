// Stand-in for the host: what the host's user does in the IDE (Add Object through the factory's wizard, the object tree).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using _3S.ElreVia.Core.ComponentModel;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Views;

namespace _3S.ElreVia.StandIn
{
    public partial class Host
    {
        // The plug-in's object factories, by their TypeGuid.
        private static readonly Guid OpcUaServerFactory = new Guid("{3DB2165F-AC88-4AFB-B1B7-16508FB94CA5}");
        private static readonly Guid SymbolSetFactory = new Guid("{40C5CEFF-4D88-4FC5-B539-848F65ABC5DC}");
        private static readonly Guid PubSubFactory = new Guid("{E4C83938-5ECB-4D6D-A8CF-50D0D81682DE}");

        static partial void AddObjectActions(Dictionary<string, HostAction> actions)
        {
            actions["add-opcua"] = new HostAction("add-opcua", 0, (host, arguments) => host.AddObject(host.CommunicationManagerPath(), OpcUaServerFactory, null));
            actions["add-symbolset"] = new HostAction("add-symbolset NAME", 1, (host, arguments) => host.AddSymbolSet(arguments[0]));
            actions["add-pubsub"] = new HostAction("add-pubsub NAME", 1, (host, arguments) => host.AddObject(host.CommunicationManagerPath(), PubSubFactory, arguments[0]));
            actions["tree"] = new HostAction("tree", 0, (host, arguments) => host.PrintTree());
        }

        private void AddSymbolSet(string stName)
        {
            string stServerPath = FindChildPath(CommunicationManagerPath(), OpcUaServerFactory);
            if (stServerPath == null)
            {
                Out.WriteLine("add-symbolset: there is no OPC UA server (add-opcua adds one)");
                return;
            }
            AddObject(stServerPath, SymbolSetFactory, stName);
        }

        // The communication manager of the project's first application.
        public string CommunicationManagerPath()
        {
            DeviceData device = Project.Devices.First(d => d.Applications.Count > 0);
            ApplicationData application = device.Applications[0];
            return device.Name + "/" + application.Name + "/" + application.CommunicationManager;
        }

        // "Add Object" below the object at the parent path with the plug-in's factory of that type GUID: the factory must
        // accept the parent, the name goes through the factory's wizard page (its check), then the object is created, added
        // and handed back to the factory. A name of null keeps the wizard's proposal. Returns the new object's GUID, or
        // Guid.Empty when the factory is not offered there or the name is refused (both printed).
        public Guid AddObject(string stParentPath, Guid factoryTypeGuid, string stName)
        {
            IObjectFactory factory = Factory(factoryTypeGuid);
            Guid parentGuid = GuidAtPath(stParentPath);
            if (parentGuid == Guid.Empty)
            {
                throw new ArgumentException("No object " + stParentPath);
            }
            IMetaObject parent = Objects.GetObjectToRead(ProjectHandle, parentGuid);
            if (!factory.AcceptsParentObject(parent.Object))
            {
                Out.WriteLine("Add Object: \"" + factory.Name + "\" is not offered below " + stParentPath);
                return Guid.Empty;
            }

            Control nameControl = factory.ObjectNameControl;
            nameControl.Text = ProposedName(parent, factory.ObjectBaseName);
            if (stName != null && !(nameControl is TextBoxBase textBox && textBox.ReadOnly))
            {
                nameControl.Text = stName;
            }
            string stMessage = null;
            Control failedControl = null;
            if (factory.WizardPage is IValidateableControl page && !page.Validate(ref stMessage, ref failedControl))
            {
                MessageService.Show("Error", stMessage);
                return Guid.Empty;
            }
            string stObjectName = nameControl.Text;
            if (ChildNamed(parent, stObjectName) != Guid.Empty)
            {
                MessageService.Show("Error", "An object named \"" + stObjectName + "\" already exists below " + stParentPath);
                return Guid.Empty;
            }

            Guid objectGuid = GuidOf(stParentPath + "/" + stObjectName);
            Objects.AddObject(ProjectHandle, parentGuid, objectGuid, factory.Create(), stObjectName, -1);
            Out.WriteLine("Added " + factory.Name + " \"" + stObjectName + "\" below " + stParentPath);
            factory.ObjectCreated(ProjectHandle, objectGuid);
            return objectGuid;
        }

        // The GUID of the object at a path of names below the project ("Device/Application/Communication"), or Guid.Empty.
        public Guid GuidAtPath(string stPath)
        {
            string[] names = stPath.Split('/');
            Guid guid = RootGuids().FirstOrDefault(root => NameOf(root).Equals(names[0], StringComparison.OrdinalIgnoreCase));
            for (int i = 1; i < names.Length && guid != Guid.Empty; i++)
            {
                guid = ChildNamed(Objects.GetObjectToRead(ProjectHandle, guid), names[i]);
            }
            return guid;
        }

        // The path of the first child of the parent that the factory of that type GUID makes, or null.
        public string FindChildPath(string stParentPath, Guid factoryTypeGuid)
        {
            Type objectType = Factory(factoryTypeGuid).ObjectType;
            IMetaObject parent = Objects.GetObjectToRead(ProjectHandle, GuidAtPath(stParentPath));
            IMetaObject child = parent.SubObjectGuids.Select(guid => Objects.GetObjectToRead(ProjectHandle, guid))
                .FirstOrDefault(metaObject => objectType.IsInstanceOfType(metaObject.Object));
            return child == null ? null : stParentPath + "/" + child.Name;
        }

        // Prints the project's objects, indented: name, type, and what the object offers (OPC UA namespace URI, tag count).
        public void PrintTree()
        {
            Out.WriteLine(Project.Name);
            foreach (Guid guid in RootGuids())
            {
                PrintObject(guid, 1);
            }
        }

        private void PrintObject(Guid objectGuid, int nDepth)
        {
            IMetaObject metaObject = Objects.GetObjectToRead(ProjectHandle, objectGuid);
            IObject obj = metaObject.Object;
            IObjectFactory factory = PlugInInstances<IObjectFactory>().FirstOrDefault(f => f.ObjectType == obj.GetType());
            string stLine = new string(' ', 2 * nDepth) + metaObject.Name + " (" + (factory?.Name ?? obj.GetType().Name) + ")";
            if (obj is IProvidesOpcUaNamespaceURI namespaceProvider)
            {
                stLine += "  namespace: " + namespaceProvider.OpcUaNamespaceURI;
            }
            if (obj is IOpcUaTagLicensedSoftwareMetricsProvider2 metricsProvider)
            {
                try
                {
                    ulong? nTagCount = metricsProvider.GetMaybeUnavailableTagCount(metaObject);
                    stLine += "  tags: " + (nTagCount?.ToString() ?? "excluded from build");
                }
                catch (Exception exception)
                {
                    // The plug-in failed to count (e.g. a set below PubSub): shown, the tree goes on.
                    stLine += "  tags: failed (" + exception.GetType().Name + ")";
                }
            }
            Out.WriteLine(stLine);
            foreach (Guid childGuid in metaObject.SubObjectGuids)
            {
                PrintObject(childGuid, nDepth + 1);
            }
        }

        private static IObjectFactory Factory(Guid factoryTypeGuid)
        {
            Type factoryType = ComponentModel.Singleton.FindPlugInType(factoryTypeGuid);
            if (factoryType == null || !typeof(IObjectFactory).IsAssignableFrom(factoryType))
            {
                throw new ArgumentException("The plug-in has no object factory " + factoryTypeGuid.ToString("B"));
            }
            return (IObjectFactory)ComponentModel.Singleton.GetSharedInstance(factoryType);
        }

        // The objects at the top of the project: its devices.
        private System.Collections.Generic.IEnumerable<Guid> RootGuids()
        {
            return Project.Devices.Select(device => GuidOf(device.Name)).Where(guid => Objects.ExistsObject(ProjectHandle, guid));
        }

        private static string NameOf(Guid objectGuid)
        {
            return Current.Objects.GetMetaObjectStub(ProjectHandle, objectGuid).Name;
        }

        // The child with that name (IEC names ignore case), or Guid.Empty.
        private static Guid ChildNamed(IMetaObject parent, string stName)
        {
            return parent.SubObjectGuids.FirstOrDefault(guid => NameOf(guid).Equals(stName, StringComparison.OrdinalIgnoreCase));
        }

        // What the wizard proposes: the factory's base name, numbered when a sibling has it already.
        private static string ProposedName(IMetaObject parent, string stBaseName)
        {
            string stName = stBaseName;
            for (int i = 1; ChildNamed(parent, stName) != Guid.Empty; i++)
            {
                stName = stBaseName + i;
            }
            return stName;
        }
    }
}
