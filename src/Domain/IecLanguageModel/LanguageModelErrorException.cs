/*
 * Carries a language model error message together with the project handle, object guid and source
 * position it belongs to. IecPrecompileLanguageModelProxy.ThrowLmErrorException builds these
 * values from its current stack frame.
 */
using System;
using System.Runtime.Serialization;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Infrastructure;
using _3S.ElreVia.Core.LanguageModel;

namespace ELREVIA.IecSymbolPublishing.Domain.IecLanguageModel
{
    [Serializable]
    public class LanguageModelErrorException : ApplicationException
    {
        public LanguageModelErrorException(string msg, string projectId, Guid objectGuid, ISourcePosition pos) : base(msg)
        {
            // The project id is turned into a handle through ProjectInfoService when the exception
            // is created. The id string itself is not kept.
            ProjectHandle = ProjectInfoService.Instance.GetProjectById(projectId);
            ObjectGuid = objectGuid;
            Position = pos;
        }

        public int ProjectHandle { get; }
        public Guid ObjectGuid { get; }
        public ISourcePosition Position { get; }

        // This constructor is needed for serialization.
        protected LanguageModelErrorException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
