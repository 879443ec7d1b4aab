// Stand-in for `ELREVIA.CommunicationManager`, declared from the plug-in's calls.
using _3S.ElreVia.Core.Objects;

namespace ELREVIA.CommunicationManager
{
    public interface ICommunicationManagerObject : IObject
    {
    }

    public interface ICommunicationProtocolObject : IObject
    {
    }
}
