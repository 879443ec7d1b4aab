/*
 * Modeless editor factory for the PubSub object. It accepts that object type and any subclass,
 * without looking at the embedded object types. Each Create call returns a new
 * PubSubCommunicationEditorView, which builds its own presenter. Name and icons come from the
 * PubSub string and icon resources.
 */
using System;
using System.Drawing;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Infrastructure;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Views;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.UI.View
{
    [TypeGuid("{49FF626A-5767-4F78-A499-42DA26DE344D}")]
    public class PubSubCommunicationEditorViewFactory : IModelessEditorViewFactory
    {
        #region IModelessEditorViewFactory implementation
        
        public string Description => string.Empty;

        public Icon LargeIcon => SmallIcon;

        public string Name => StringsPubSub.PubSubCommunicationObject_FactoryName;

        public Icon SmallIcon => Icons.PubSubComm;

        public bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes)
        {
            return typeof(PubSubCommunicationObject).IsAssignableFrom(objectType);
        }

        /// <summary>
        /// Until SetObject is called on the view's presenter, the view has no object and Reload
        /// shows nothing.
        /// </summary>
        public IEditorView Create()
        {
            return new PubSubCommunicationEditorView();
        }
        #endregion
    }
}
