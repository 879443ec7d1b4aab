namespace ELREVIA.IecSymbolPublishing.Application
{
    using System;
    using System.Linq;
    using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
    using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
    using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
    using ELREVIA.IecSymbolPublishing.Infrastructure;
    using ELREVIA.IecSymbolPublishing.UI.Presenter;
    using _3S.ElreVia.ApplicationObject;
    using _3S.ElreVia.Core.Components;
    using _3S.ElreVia.Core.Objects;
    using _3S.ElreVia.ObjectManagerUtilities;

    /// <summary> CommManagerTestAutomation support service. </summary>
    [TypeGuidAttribute("{11111111-665b-4dc8-9d55-8bfbe6c943d2}")]
    public class TestAutomationSupportService : ITestAutomationSupportService2, ITestAutomationSupportService
    {
        #region Methods

        /// <summary>
        /// This method returns the specific <see cref="IecSymbolPublishingObject"/> or throws exception if passed meta object don't contain it.
        /// </summary>
        /// <param name="moIecSymbolPublishing"> Meta object of type <see cref="IecSymbolPublishingObject"/>. </param>
        /// <returns> Specific <see cref="IecSymbolPublishingObject"/>. </returns>
        private IecSymbolPublishingObject GetIecSymbolPublishingObject(IMetaObject moIecSymbolPublishing)
        {
            if (moIecSymbolPublishing?.Object is IecSymbolPublishingObject ipo)
            {
                return ipo;
            }
            else
            {
                throw new ArgumentException("MetaObject passed must be an IecSymbolPublishingObject", nameof(moIecSymbolPublishing));
            }
        }
        #endregion

        #region ITestAutomationSupportService2 Members

        /// <inheritdoc />
        public void AddSymbol(IMetaObject moIecSymbolPublishing, string stPath)
        {
            // Get IecSymbolPublishingObject
            IecSymbolPublishingObject ipo = GetIecSymbolPublishingObject(moIecSymbolPublishing);

            // Get PrecompileInfoItems of application the IecSymbolPublishing object belongs to
            IMetaObjectStub application = APEnvironment.ObjectMgrUtilities.FindOwningObject(
                moIecSymbolPublishing.ProjectHandle,
                moIecSymbolPublishing.ObjectGuid,
                typeof(IApplicationObject)
            );
            // The owning application is assumed to exist; without one this line throws
            // NullReferenceException.
            var pouInfoItems = IecSymbolCollectorService.InstanceCollector.CollectIecSymbols(application.ObjectGuid);

            // Find PrecompileInfoItem by the stPath passed
            string[] stPathParts = stPath.Split('.');
            PrecompileInfoItem precompileInfoItem = null;
            // Each dotted part is matched by name among the children of the previous match,
            // starting from the top-level items. For "PLC_PRG.fb.x" that is three levels, and
            // precompileInfoItem ends as the item for x.
            for (int i = 0; i < stPathParts.Length; i++)
            {
                precompileInfoItem = pouInfoItems.FirstOrDefault((PrecompileInfoItem pii) => pii.Name == stPathParts[i]);
                if (precompileInfoItem == null)
                {
                    // An empty part, as from a trailing dot, also fails here because no item has
                    // an empty name.
                    throw new ArgumentException("Invalid path <" + stPath + "> passed. Component <" + stPathParts[i] + "> not found");
                }

                pouInfoItems = precompileInfoItem.Children;
            }

            // Get AddDataTypeResults for the PrecompileInfoItem
            var apef = new APEnvironmentFacade(null);
            // ToList runs the add once; First below throws if it produced no results.
            var addDataTypeResult = ipo.IecDataTypeSet.AddDataTypeWithAllMembers(precompileInfoItem).ToList();

            // Determine SymbolType. Take the SymbolType of the first DataTypeEntry of the AddDataTypeResults or
            // if the first AddDataTypeResult has no DataTypeEntry, the default symbol type
            string symbolType = addDataTypeResult.First().Entry?.SymbolType ?? precompileInfoItem.GetDefaultSymbolName();

            // Publish the PrecompileInfoItem with symbol type
            int itemId = ipo.IecSymbolSet.NextId();
            ipo.IecSymbolSet.AddItem(precompileInfoItem, symbolType, itemId, apef);
        }

        /// <inheritdoc />
        public void ChangeSymbolType(IMetaObject moIecSymbolPublishing, string stPublishedSymbol, string stSymbolType)
        {
            // Get IecSymbolPublishingObject
            IecSymbolPublishingObject ipo = GetIecSymbolPublishingObject(moIecSymbolPublishing);

            // Determine the symbol by name
            IecSymbolSetItem symbol = ipo.IecSymbolSet.All().FirstOrDefault((IecSymbolSetItem issi) => issi.Name == stPublishedSymbol);
            if (symbol == null)
            {
                throw new ArgumentException("Symbol <" + stPublishedSymbol + "> not found");
            }

            // Determine symbol type by name
            UserDefDataTypeEntry dataTypeEntry = ipo.IecDataTypeSet.TryGetDataTypeByName(stSymbolType);
            if (dataTypeEntry == null)
            {
                throw new ArgumentException("Symbol type <" + stSymbolType + "> not found");
            }

            // Set the new symbol type
            symbol.SymbolType = stSymbolType;
        }

        /// <inheritdoc />
        public void UseUsermanagmentForAccessRights(IMetaObject moIecSymbolPublishing, bool bUseUsermanagmentForAccessRights)
        {
            // Set the flag UseUsermanagmentForAccessRights of the IecSymbolPublishingObject
            IecSymbolPublishingObject ipo = GetIecSymbolPublishingObject(moIecSymbolPublishing);
            ipo.UseUsermanagmentForAccessRights = bUseUsermanagmentForAccessRights;
        }

        /// <inheritdoc />
        public void NodeIdAsString(IMetaObject moIecSymbolPublishing, bool nodeIdAsString)
        {
            // Set the flag NodeIdAsString of the IecSymbolPublishingObject
            IecSymbolPublishingObject ipo = GetIecSymbolPublishingObject(moIecSymbolPublishing);
            ipo.NodeIdAsString = nodeIdAsString;
        }
        #endregion
    }
}
