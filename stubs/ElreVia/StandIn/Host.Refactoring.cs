// Stand-in for the host: the refactoring rename of a POU, type or variable, and the cross-reference query.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Refactoring;

namespace _3S.ElreVia.StandIn
{
    public partial class Host
    {
        static partial void AddRefactoringActions(Dictionary<string, HostAction> actions)
        {
            actions["rename"] = new HostAction("rename OLD NEW", 2, (host, arguments) => host.Rename(arguments[0], arguments[1]));
            actions["crossref"] = new HostAction("crossref NAME", 1, (host, arguments) => host.PrintCrossReferences(arguments[0]));
        }

        private void RegisterRefactoringServices()
        {
            Register<IRefactoringService>(() => new RefactoringService());
            Register<ICrossReferenceService2>(() => new CrossReferenceService());
        }

        // The GUID of the object that holds the POU, GVL or DUT: an object keeps its GUID when renamed. Before the
        // project is loaded, the GUID of its path.
        internal static Guid ObjectGuidOf(PouData pou, string stPath)
        {
            MetaObject holder = Current?.Objects?.GetDescendants(Guid.Empty).FirstOrDefault(metaObject => (metaObject.Object as PouObject)?.Data == pou);
            return holder?.ObjectGuid ?? GuidOf(stPath);
        }

        // Renames a POU, GVL or DUT ("ST_Point") or one of its variables ("ST_Point.rX"). Each object that a plug-in's
        // refactoring support takes gets the rename while the language model still has the old name; then the project
        // takes the new name (with the types that name it), the precompile model is rebuilt, the changed objects are
        // stored and RefactoringCommitted is raised. False when a name is refused (printed).
        public bool Rename(string stOld, string stNew)
        {
            string[] names = stOld.Split('.');
            bool bFound = FindDeclaration(names[0], out string stApplicationPath, out ApplicationData application, out PouData pou);
            VariableData variable = bFound && names.Length == 2 ? pou.Variables.FirstOrDefault(v => IecNameEquals(v.Name, names[1])) : null;
            if (!bFound || names.Length > 2 || (names.Length == 2 && variable == null))
            {
                Out.WriteLine("rename: there is no POU, GVL, DUT or variable " + stOld);
                return false;
            }
            IEnumerable<string> takenNames = variable == null
                ? application.Declarations.Where(p => p != pou).Select(p => p.Name)
                : pou.Variables.Where(v => v != variable).Select(v => v.Name);
            if (!Regex.IsMatch(stNew, "^[A-Za-z_][A-Za-z0-9_]*$") || takenNames.Any(stName => IecNameEquals(stName, stNew)))
            {
                Out.WriteLine("rename: " + stNew + " is no IEC identifier or is taken already");
                return false;
            }

            PrecompileSignature signature = PrecompileModel.GetApplicationSet(GuidOf(stApplicationPath)).FindSignature(pou.Name);
            RenameOperation operation = variable == null
                ? (RenameOperation)new RenameSignatureOperation(pou.Name, stNew, signature)
                : new RenameVariableOperation(variable.Name, stNew, signature);
            List<IMetaObject> changedObjects = PerformRefactoring(operation, stOld);

            if (variable == null)
            {
                Guid pouGuid = ObjectGuidOf(pou, stApplicationPath + "/" + pou.Name);
                foreach (PouData declaration in application.Declarations)
                {
                    declaration.Extends = ReplaceIdentifier(declaration.Extends, pou.Name, stNew);
                    declaration.ReturnType = ReplaceIdentifier(declaration.ReturnType, pou.Name, stNew);
                    declaration.BaseType = ReplaceIdentifier(declaration.BaseType, pou.Name, stNew);
                    declaration.Variables.ForEach(v => v.Type = ReplaceIdentifier(v.Type, pou.Name, stNew));
                }
                pou.Name = stNew;
                PrecompileModel.Load(Project);
                Objects.RenameObject(ProjectHandle, pouGuid, stNew);
            }
            else
            {
                variable.Name = stNew;
                PrecompileModel.Load(Project);
            }
            foreach (IMetaObject changedObject in changedObjects)
            {
                Objects.SetObject(changedObject, true, null);
                Out.WriteLine("Refactored " + ObjectPath(changedObject.ObjectGuid));
            }
            Out.WriteLine("Renamed " + stOld + " to " + stNew);
            SharedService<RefactoringService>(typeof(IRefactoringService)).RaiseRefactoringCommitted();
            return true;
        }

        // Hands the rename to every plug-in refactoring support, for each object it supports; returns the objects that
        // changed (to store). The stand-in does not search an object for uses of the name: it hands each object one
        // reference, the renamed declaration, and the plug-in finds the uses itself.
        private List<IMetaObject> PerformRefactoring(RenameOperation operation, string stOld)
        {
            List<ISupportExternalRefactoring> supports = PlugInInstances<ISupportExternalRefactoring>().ToList();
            var changedObjects = new List<IMetaObject>();
            foreach (MetaObject stored in Objects.GetDescendants(Guid.Empty).ToList())
            {
                Type[] embeddedObjectTypes = stored.Object.EmbeddedObjects.Select(embedded => embedded.GetType()).ToArray();
                foreach (ISupportExternalRefactoring support in supports.Where(s => s.Supports(operation.GetType(), stored.ObjectType, embeddedObjectTypes)))
                {
                    IMetaObject toModify = changedObjects.FirstOrDefault(m => m.ObjectGuid == stored.ObjectGuid) ?? Objects.GetObjectToModify(ProjectHandle, stored.ObjectGuid);
                    var accessInfo = new AccessInfo(new SourcePosition(0, 0, 0), AccessFlag.Read, stored.ObjectGuid);
                    var node = new CrossReferenceNode(stOld, accessInfo);
                    var crossReferences = new CrossRefCollection(new[] { new KeyValuePair<ICrossReferenceNode, IRefactoringOperation>(node, operation) });
                    if (support.Perform(new RefactoringExecutionPerformerEventArgs(ProjectHandle), toModify, crossReferences) && !changedObjects.Contains(toModify))
                    {
                        changedObjects.Add(toModify);
                    }
                }
            }
            return changedObjects;
        }

        // Prints the accesses of the name ("ST_Point.rX") that the cross-reference service finds: name, access, the
        // object, and the object's own text for the position.
        public void PrintCrossReferences(string stName)
        {
            List<CrossReferenceNode> nodes = SharedService<CrossReferenceService>(typeof(ICrossReferenceService2)).Find(stName).ToList();
            Out.WriteLine("Cross references of " + stName + ": " + nodes.Count);
            foreach (CrossReferenceNode node in nodes)
            {
                IObject obj = Objects.GetObjectToRead(ProjectHandle, node.AccessInfo.ObjectGuid).Object;
                Out.WriteLine("  " + node.Name + "  " + node.AccessInfo.AccessFlag + "  " + ObjectPath(node.AccessInfo.ObjectGuid) + "  " + obj.GetPositionText(node.AccessInfo.Position.Position));
            }
        }

        private bool FindDeclaration(string stName, out string stApplicationPath, out ApplicationData application, out PouData pou)
        {
            foreach (DeviceData device in Project.Devices)
            {
                foreach (ApplicationData candidate in device.Applications)
                {
                    pou = candidate.Declarations.FirstOrDefault(p => IecNameEquals(p.Name, stName));
                    if (pou != null)
                    {
                        stApplicationPath = device.Name + "/" + candidate.Name;
                        application = candidate;
                        return true;
                    }
                }
            }
            stApplicationPath = null;
            application = null;
            pou = null;
            return false;
        }

        private static bool IecNameEquals(string stFirst, string stSecond)
        {
            return string.Equals(stFirst, stSecond, StringComparison.OrdinalIgnoreCase);
        }

        // The type text with each whole identifier stOld replaced ("ARRAY[0..9] OF ST_Point").
        private static string ReplaceIdentifier(string stText, string stOld, string stNew)
        {
            return stText == null ? null : Regex.Replace(stText, "(?<![A-Za-z0-9_])" + Regex.Escape(stOld) + "(?![A-Za-z0-9_])", stNew, RegexOptions.IgnoreCase);
        }

        // The names from the project's top down to the object, joined with '/' ("Device/Application"); the GUID when
        // there is no such object.
        internal string ObjectPath(Guid objectGuid)
        {
            var names = new List<string>();
            for (IMetaObjectStub stub = Objects.GetMetaObjectStub(ProjectHandle, objectGuid); stub != null; stub = Objects.GetMetaObjectStub(ProjectHandle, stub.ParentObjectGuid))
            {
                names.Insert(0, stub.Name);
            }
            return names.Count == 0 ? objectGuid.ToString("B") : string.Join("/", names);
        }
    }
}
