/*
 * Declares the libraries that a PubSub communication object needs, as two placeholder library
 * references, each with a default resolution. RequiredLibraries builds both each time it is read,
 * through helper methods that each ask APEnvironment for a new placeholder object.
 */
using System;
using System.Collections.Generic;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.LibManObject;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Infrastructure;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Domain.LanguageModelProvision.Precompile
{
	[TypeGuid("{B9ECD94D-84F3-428A-8786-A0C2DC03EAED}")]
	public class RequiredLibraryConsumer : IRequiredLibraryConsumer
	{
		public string Consumer
		{
			get
			{
				// Constant name identifying this consumer.
				return "OPC UA PubSub Protocol Lm Provider";
			}
		}

		public Type ManagedObjectType
		{
			get
			{
				return typeof(PubSubCommunicationObject);
			}
		}

		public IEnumerable<IRequiredLibrary> RequiredLibraries
		{
			get
			{
				// The PubSub library comes first, then the network base services.
				return new IRequiredLibrary[]
				{
					this.OpcUaPubSubSL(),
					this.NetBaseSrv()
				};
			}
		}

		private IRequiredPlaceholderLibrary OpcUaPubSubSL()
		{
			IRequiredPlaceholderLibrary requiredPlaceholderLibrary = APEnvironment.CreateRequiredPlaceholderLibrary();
			// The placeholder name and the default resolution text are fixed strings; changing
			// either changes which library reference is requested.
			requiredPlaceholderLibrary.Placeholder = "OPC_UA_PubSub_SL";
			requiredPlaceholderLibrary.DefaultResolution = "OPC UA PubSub SL, 1.0.0.0 (3S - Smart Software Solutions GmbH)";
			return requiredPlaceholderLibrary;
		}

		private IRequiredPlaceholderLibrary NetBaseSrv()
		{
			IRequiredPlaceholderLibrary requiredPlaceholderLibrary = APEnvironment.CreateRequiredPlaceholderLibrary();
			requiredPlaceholderLibrary.Placeholder = "NetBaseSrv";
			requiredPlaceholderLibrary.DefaultResolution = "Net Base Services, 3.5.17.0 (3S - Smart Software Solutions GmbH)";
			return requiredPlaceholderLibrary;
		}
	}
}
