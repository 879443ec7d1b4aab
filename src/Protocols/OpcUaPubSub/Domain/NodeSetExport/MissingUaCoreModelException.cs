/*
 * Exception raised when the OPC UA core information model is missing from the model repository.
 * Both serialization members only pass through to ApplicationException, because the type adds no
 * state of its own.
 */
using System;
using System.Runtime.Serialization;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Domain.NodeSetExport
{
    [Serializable]
    public class MissingUaCoreModelException : ApplicationException
    {
        public MissingUaCoreModelException(string msg) : base(msg)
        { }

        protected MissingUaCoreModelException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
