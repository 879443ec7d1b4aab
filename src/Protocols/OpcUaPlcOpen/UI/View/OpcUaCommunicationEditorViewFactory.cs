/*
 * Registers the OPC UA communication editor view with the host and offers it only while
 * SymbolSetCompatibilityMode is on.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using _3S.ElreVia.Core.Views;
using _3S.ElreVia.Core.Components;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Infrastructure;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.UI.View
{
	[TypeGuid("{8CAC38A6-9B2F-47F1-BD42-0C328AD371BB}")]
	public class OpcUaCommunicationEditorViewFactory : IModelessEditorViewFactory
	{
		#region IModelessEditorViewFactory Members

		public string Description
		{
			get
			{
				return string.Empty;
			}
		}

		public Icon LargeIcon
		{
			get
			{ 
				return SmallIcon; 
			}
		}

		public string Name
		{
			get
			{
				return StringsOpcUa.ProtocolObject_FactoryName;
			}
		}

		public Icon SmallIcon
		{
			get
			{
				return Icons.PubSubComm;
			}
		}

		public bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes)
		{
			// Both conditions must hold. IsAssignableFrom also accepts subclasses of
			// OpcUaCommunicationObject, and embeddedObjectTypes is not consulted.
			return SupportedFeatures.Instance.SymbolSetCompatibilityMode
					&& typeof(OpcUaCommunicationObject).IsAssignableFrom(objectType);
		}

		public IEditorView Create()
		{
			if (SupportedFeatures.Instance.SymbolSetCompatibilityMode)
			{
				return new OpcUaCommunicationEditorView();
			}
			// Outside compatibility mode no view is created, and the caller receives null.
			return null;
		}

		#endregion
	}
}
