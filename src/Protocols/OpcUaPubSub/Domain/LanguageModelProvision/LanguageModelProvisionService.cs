/*
 * Supplies language-model data for PubSub communication objects and finds the symbol publishing
 * object linked to one. One shared instance is exposed. The provider override hands each object to
 * a LanguageModelCreator. GetSymbolPublishingObject resolves the object's first sub-object through
 * the object manager of the object's project.
 */
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Domain.LanguageModelProvision.Precompile;
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Infrastructure;
using System;
using System.Linq;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Domain.LanguageModelProvision
{
    internal class LanguageModelProvisionService : AggregatedProjectLmProvider
    {
        internal static readonly Guid LanguageModelNamespaceBaseGuid = new Guid("{50C1C042-2D42-4E86-BB20-EBD51FF5C0A5}");

        internal static LanguageModelProvisionService Instance { get; } = new LanguageModelProvisionService();

        /// <summary>
        /// The object is cast to PubSubCommunicationObject, so an object of any other type throws
        /// InvalidCastException before the creator writes through the given model and builder.
        /// </summary>
        protected override void ProvidePrecompileLmWhenProjectIsLoaded(IObject obj, ILanguageModel lm, ILanguageModelBuilder3 lmb)
        {
            var languageModelCreator = new LanguageModelCreator((PubSubCommunicationObject)obj, lm, lmb);
            languageModelCreator.ProvideLm();
        }

        /// <summary>
        /// Returns null when there is no meta object, or when its first sub-object guid names no
        /// existing object in that project. Only the first sub-object is checked, and an existing
        /// object of another type makes the cast throw.
        /// </summary>
        internal IecSymbolPublishingObject GetSymbolPublishingObject(PubSubCommunicationObject pubSubObj)
        {
            var metaObject = pubSubObj.MetaObject;
            if (metaObject == null)
            {
                return null;
            }

            var guid = metaObject.SubObjectGuids.FirstOrDefault();
            if (!APEnvironment.ObjectMgr.ExistsObject(metaObject.ProjectHandle, guid))
            {
                return null;
            }

            return (IecSymbolPublishingObject)APEnvironment.ObjectMgr.GetObjectToRead(metaObject.ProjectHandle, guid)?.Object;
        }

        protected override Type ObjectType => typeof(PubSubCommunicationObject);
    }
}
