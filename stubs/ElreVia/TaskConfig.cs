// Stand-in for the host API namespace `_3S.ElreVia.TaskConfig`, declared from the plug-in's calls.
using System.Collections.Generic;
using _3S.ElreVia.Core.Objects;

namespace _3S.ElreVia.TaskConfig
{
    public interface ITaskConfigObject
    {
        IEnumerable<ITaskObject> Tasks { get; }
    }
}
