/*
 * Batch-only command that exports the condition IDs of a named symbol set to a file. ExecuteBatch
 * checks for three arguments and finds the symbol set by name in the primary project. It then
 * hands the set, the path and the format to ConditionIdExportService.ExportConditionIds.
 */
using System;
using System.Drawing;
using _3S.ElreVia;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Commands;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.ObjectManagerUtilities;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using ELREVIA.IecSymbolPublishing.UI.Commands;

namespace ELREVIA.IecSymbolPublishing
{
    [TypeGuid("{0b21fe6a-6da4-48ac-8447-3d9100e60413}")]
    public class ConditionIdExportCommand : IStandardCommand
    {
        public string[] CreateBatchArguments()
        {
            // No arguments are proposed; the batch caller supplies them.
            return new string[0];
        }

        public void AddedToUI() { }
        public void RemovedFromUI() { }
        public Guid Category => CommunicationCommandsCategory.TypeGuid;
        public string Name => Strings.ExportConditionIds;
        public string Description => Name;
        public string ToolTipText => Name;
        public Icon SmallIcon => null;
        public Icon LargeIcon => SmallIcon;
        /// <summary>
        /// Disabled and hidden in every context, so the command is reached only through
        /// ExecuteBatch.
        /// </summary>
        public bool Enabled => false;
        public bool IsVisible( bool bContextMenu ) { return false; }
        /// <summary>
        /// Path under which batch callers address this command.
        /// </summary>
        public string[] BatchCommand => new[] { "CommunicationManager", "OPC UA Server", "SymbolSet", "Alarm Groups", "ExportConditionIds" };
        /// <summary>
        /// Returns null both when no primary project is loaded and when no symbol set has that
        /// name, so the caller reports either case as not found.
        /// </summary>
        private IecSymbolPublishingObject GetSymbolSet(string name)
        {
            var primaryProject = APEnvironment.Engine.Projects.PrimaryProject;
            if (primaryProject == null)
            {
                return null;
            }
            int projectHandle = primaryProject.Handle;
            IMetaObject metaObject = APEnvironment.ObjectMgrUtilities.FindObject(projectHandle, typeof(IecSymbolPublishingObject),
                name);
            if (metaObject != null)
            {
                return metaObject.Object as IecSymbolPublishingObject;
            }
            return null;
        }

        public void ExecuteBatch(string[] arguments)
        {
            // A null array returns silently, unlike short or blank arguments, which throw.
            if (arguments == null)
                return;
            
            // Expected order: symbol set name, target path, format; any extra entries are ignored.
            if (arguments.Length < 3 || string.IsNullOrWhiteSpace(arguments[0]) ||
                string.IsNullOrWhiteSpace(arguments[1]) || string.IsNullOrWhiteSpace(arguments[2]))
            {
                throw new ArgumentException(
                    $"invalid arguments, should be: name of symbol set, path to export to, format (.csv/.json)");
            }

            IecSymbolPublishingObject spo = GetSymbolSet(arguments[0]);
            if (spo == null)
            {
                throw new ArgumentException($"Symbols set not found: {arguments[0]}");
            }

            // The format must be exactly ".json" or ".csv"; anything else throws from the service
            // after the export data has been built.
            ConditionIdExportService.ExportConditionIds(spo, arguments[1], arguments[2]);
               
        }
    }
}
