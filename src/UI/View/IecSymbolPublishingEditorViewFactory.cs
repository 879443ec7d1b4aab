using System;
using System.Drawing;
using System.Linq;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using ELREVIA.IecSymbolPublishing.UI.Presenter;
using ELREVIA.IecSymbolPublishing.UI.View;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Views;

namespace ELREVIA.IecSymbolPublishing.UI.View
{
    /// <summary>
    /// Provides the factory service for the symbol publishing editor view
    /// </summary>
    [TypeGuid("{9C506519-BF29-4E44-B991-34CB533DD4DB}")]
    public class IecSymbolPublishingEditorViewFactory : IModelessEditorViewFactory
    {
        /// <summary>
        /// Gets the guid that was assigned to this type.
        /// </summary>
        public static readonly Guid Guid = new Guid("{9C506519-BF29-4E44-B991-34CB533DD4DB}");
        
        #region IEditorViewFactory Members

        /// <summary>
        /// Gets the description of this editor view factory.
        /// </summary>
        public string Description
        {
            // An empty string is returned rather than null, so callers can show or concatenate the
            // description without a null check.
            get { return String.Empty; }
        }

        /// <summary>
        /// Gets the large icon which is to be shown for this editor view.
        /// </summary>
        public Icon LargeIcon
        {
            // The small icon is reused for the large one, so both sizes always show the same
            // image.
            get { return this.SmallIcon; }
        }

        /// <summary>
        /// Gets the editor view's name.
        /// </summary>
        public string Name
        {
            get { return Strings.IecSymbolPublishingObject_FactoryName; }
        }

        /// <summary>
        /// Gets the small icon which is to be shown for this editor view.
        /// </summary>
        public Icon SmallIcon
        {
            get { return Icons.IecSymbolPublisher; }
        }
        
        ///<summary>Determines whether given type is supported.</summary>
        ///<param name="objectType">Type of the embedded object.</param>
        ///<param name="embeddedObjectTypes"> preset of embedded object types</param>
        ///<returns>
        ///<b>true</b> if the given type is supported
        ///</returns>
        public bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes)
        {
            // this DOES also accept when the given objectType is the very same as the embedded type
            // so you could either filter on the objectType which returns true ONLY if it
            // is the very same as the supported type or true if supported type is assignable from
            // the given objectType.

            return typeof(IecSymbolPublishingObject).IsAssignableFrom(objectType);
        }

        ///<summary>Creates the editor view.</summary>
        ///<returns>The new editor view.</returns>
        public IEditorView Create()
        {
            // Every call returns a new view instance, so each opened object gets its own editor
            // view and no state is shared between them.
            return new IecSymbolPublishingEditorView();
        }
        #endregion
    }
}
