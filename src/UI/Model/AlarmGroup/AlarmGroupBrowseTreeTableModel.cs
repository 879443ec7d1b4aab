using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.UI.Renderer;
using ELREVIA.CommunicationShared;

namespace ELREVIA.IecSymbolPublishing.UI.Model.AlarmGroup
{
    /// <summary>
    /// Read-only picker model: a single root named after the application, with an alarm groups
    /// category below it only when groups exist.
    /// </summary>
    internal class AlarmGroupBrowseTreeTableModel : AbstractTreeTableModel, ITableModelSupportsAdjustColumnWidths
    {
        /// <summary>
        /// Share of the view width given to the columns by ColumnWidthAdjuster.
        /// </summary>
        private const int DEFAULT_COLUMN_WITH_PERCENTAGE = 93;
        internal const int COLUMNIDX_NAME = 0;
        private ColumnWidthAdjuster _columnWidthAdjuster;

        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmGroupBrowseTreeTableModel"/> class, 
        /// which is used for browsing OPC UA alarm groups in the current <see cref="IPrimaryProject"/> 
        /// by the <see cref="UI.Controls.AlarmGroup.AlarmGroupBrowseDialog"/> dialog.
        /// </summary>
        private AlarmGroupBrowseTreeTableModel()
            :
            this(true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmGroupBrowseTreeTableModel"/> class without a column.
        /// </summary>
        /// <param name="alarmGroupBrowseTreeTableModel">An instance of <see cref="AlarmGroupBrowseTreeTableModel"/>.</param>
        private AlarmGroupBrowseTreeTableModel(AlarmGroupBrowseTreeTableModel alarmGroupBrowseTreeTableModel)
            :
            this(false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmGroupBrowseTreeTableModel"/> class.
        /// </summary>
        /// <param name="bAddColumn">true, if the name column should be added, false otherwise.</param>
        private AlarmGroupBrowseTreeTableModel(bool bAddColumn)
        {
            if (bAddColumn)
            {
                // This column is shown but not filterable (last argument false), unlike the one in
                // AlarmGroupSetTreeTableModel.
                UnderlyingModel.AddColumn(Strings.ttv_AlarmGroups_ColumnHeader, HorizontalAlignment.Left, new ViewNodeDisplayTextRenderer(false), TextBoxTreeTableViewEditor.TextBox, true);
            }
        }

        #region TreeTableModel
        /// <summary>
        /// Specifies the <see cref="TreeTableView"/> instance used for displaying this <see cref="TreeTableModel"/>.
        /// </summary>
        /// <param name="ttv">The current <see cref="TreeTableView"/> instance used for displaying this <see cref="TreeTableModel"/>.</param>
        public void SetTreeTableView(TreeTableView ttv)
        {
            // The adjuster is created only on the first call; later calls reuse it and bind to the
            // first view only.
            if (_columnWidthAdjuster == null)
                _columnWidthAdjuster = new ColumnWidthAdjuster(ttv, DEFAULT_COLUMN_WITH_PERCENTAGE);
            // Applied at once so the column fits before the first resize event.
            _columnWidthAdjuster.SetColumnsWidths();
        }
        #endregion

        #region ITableModelSupportsAdjustColumnWidths
        /// <summary>
        /// Sets column widths (adjusting each column whenever there is more or less space).
        /// </summary>
        public void SetColumnsWidths()
        {
            // Before a view has been set there is no adjuster, and the call does nothing.
            if (_columnWidthAdjuster != null)
                _columnWidthAdjuster.SetColumnsWidths();
        }
        #endregion ITableModelSupportsAdjustColumnWidths

        #region Fill
        /// <summary>
        /// Adds a new root on each call; call Clear first, or repeated fills show duplicate roots.
        /// </summary>
        internal void Fill (Guid owningAppGuid)
        {
            string stOwningAppTypeName = APEnvironment.LMServiceProvider.LanguageModelProviderService.GetApplicationNameByGuid(owningAppGuid);
            AlarmGroupBrowseTreeTableNode root = AlarmGroupBrowseTreeTableNode.CreateAlarmGroupBrowseTreeTableCategoryNode(null, stOwningAppTypeName);

            List<IMetaObject> alarmGroupMetaObjects = GetAlarmGroupMetaObjects(owningAppGuid);

            // With no alarm groups, only the empty application root is shown and there is no empty
            // category node.
            if (alarmGroupMetaObjects.Any())
            {
                AlarmGroupBrowseTreeTableNode alarmGroupsNode = AlarmGroupBrowseTreeTableNode.CreateAlarmGroupBrowseTreeTableCategoryNode(root, Strings.Node_AlarmGroups);

                foreach (IMetaObject alarmGroupMetaObject in alarmGroupMetaObjects)
                {
                    AlarmGroupBrowseTreeTableNode alarmGroupTreeTable = AlarmGroupBrowseTreeTableNode.CreateAlarmGroupBrowseTreeTableNode(alarmGroupsNode, alarmGroupMetaObject);

                    // Children are appended in the order the object manager returns them; this
                    // model does not sort.
                    alarmGroupsNode.AddChild(alarmGroupTreeTable);
                }

                root.AddChild(alarmGroupsNode);
            }

            UnderlyingModel.AddRootNode(root);
        }

        internal void Clear()
        {
            UnderlyingModel.ClearRootNodes();
        }

        /// <summary>
        /// Gets all the OPC UA <see cref="IMetaObject"/>s for alarm groups in current primary project.
        /// </summary>
        /// <param name="owningAppGuid">The <see cref="Guid"/> of the application defining the alarm configuration to browse.</param>
        /// <returns>A list with the OPC UA <see cref="IMetaObject"/>s for alarm groups in current primary project.</returns>
        private static List<IMetaObject> GetAlarmGroupMetaObjects(Guid owningAppGuid)
        {
            int? iPrimaryProjectHandle = APEnvironment.Engine?.Projects?.PrimaryProject?.Handle;
            if (!iPrimaryProjectHandle.HasValue)
                throw new InvalidOperationException("No primary project loaded.");

            return GetAlarmGroupMetaObjects(iPrimaryProjectHandle.Value, owningAppGuid);
        }

       
        /// <summary>
        /// Gets all the OPC UA <see cref="IMetaObject"/>s for all alarm groups in specified <see cref="IProject"/>.
        /// </summary>
        /// <param name="projectHandle">Represents the project.</param>
        /// <param name="owningAppGuid">Application guid for which we search the alarm configurations.</param>
        /// <returns>A list with the OPC UA<see cref="IMetaObject"/>s for all alarm groups in specified <see cref="IProject"/>.</returns>
        private static List<IMetaObject> GetAlarmGroupMetaObjects(int projectHandle, Guid owningAppGuid)
        {
            List<IMetaObject> alarmGroupMetaObjects = new List<IMetaObject>();

            // The owning application must exist in the project, because a null result here throws
            // on SubObjectGuids.
            IMetaObject instanceObject = APEnvironment.ObjectMgr.GetObjectToRead(projectHandle, owningAppGuid);
            foreach (Guid objectGuid in instanceObject.SubObjectGuids)
            {
                IMetaObject childObject = APEnvironment.ObjectMgr.GetObjectToRead(projectHandle, objectGuid);

                if (UtilsService.IsAlarmConfiguration(childObject))
                {
                    alarmGroupMetaObjects.AddRange(GetAlarmGroupMetaObjecs(projectHandle, childObject));
                    // Only the first alarm configuration below the application is searched;
                    // further ones are ignored.
                    break;
                }
            }

            return alarmGroupMetaObjects;
        }

        /// <summary>
        /// Gets all the OPC UA <see cref="IMetaObject"/>s for all alarm groups in specified <see cref="IProject"/>.
        /// </summary>
        /// <param name="projectHandle">Represents the project.</param>
        /// <param name="alarmConfigurationMetaObject">An instance of <see cref="IMetaObject"/>.</param>
        /// <returns>A list with the OPC UA<see cref="IMetaObject"/>s for all alarm groups in specified <see cref="IProject"/>.</returns>
        private static List<IMetaObject> GetAlarmGroupMetaObjecs(int projectHandle, IMetaObject alarmConfigurationMetaObject)
        {
            List<IMetaObject> alarmGroupMetaObjects = new List<IMetaObject>();

            foreach (Guid objectGuid in alarmConfigurationMetaObject.SubObjectGuids)
            {
                IMetaObject childObject = APEnvironment.ObjectMgr.GetObjectToRead(projectHandle, objectGuid);

                // Only direct children of the configuration are collected; nested objects are not
                // searched.
                if (UtilsService.IsAlarmGroup(childObject))
                {
                    alarmGroupMetaObjects.Add(childObject);
                }
            }

            return alarmGroupMetaObjects;
        }

        #endregion Fill

        #region Creation
        /// <summary>
        /// Creates a new instance of the <see cref="AlarmGroupBrowseTreeTableModel"/> class.
        /// </summary>
        /// <returns>A new instance of the <see cref="AlarmGroupBrowseTreeTableModel"/> class.</returns>
        internal static AlarmGroupBrowseTreeTableModel CreateAlarmGroupBrowseTreeTableModel()
        {
            return new AlarmGroupBrowseTreeTableModel(true);
        }
        #endregion Creation
    }
}
