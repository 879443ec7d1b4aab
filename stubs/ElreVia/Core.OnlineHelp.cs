// Stand-in for the host API namespace `_3S.ElreVia.Core.OnlineHelp`, declared from the plug-in's calls.
using System;

namespace _3S.ElreVia.Core.OnlineHelp
{
    [AttributeUsage(AttributeTargets.Class)]
    public class AssociatedOnlineHelpTopicAttribute : Attribute
    {
        public AssociatedOnlineHelpTopicAttribute(string stTopic)
        {
        }
    }
}
