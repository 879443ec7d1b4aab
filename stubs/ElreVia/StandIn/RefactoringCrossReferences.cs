// Stand-in for the host: the cross-reference service, which asks the plug-ins' providers for the accesses of a name.
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core.ComponentModel;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Refactoring;

namespace _3S.ElreVia.StandIn
{
    internal class CrossReferenceService : ICrossReferenceService2
    {
        public IAccessInfo2 CreateAccessInfo(ISourcePosition position, AccessFlag accessFlag, Guid contextGuid, Guid objectGuid)
        {
            return new AccessInfo(position, accessFlag, objectGuid);
        }

        public ICrossReferenceNode CreateNode(string stName, IAccessInfo2 accessInfo, IVariable variable, ISignature signature, CrossRefSearchType searchType, CrossRefOccurence occurence, CrossReferenceMatchType matchType)
        {
            return new CrossReferenceNode(stName, (AccessInfo)accessInfo);
        }

        // The accesses of the name ("ST_Point.rX", case ignored) that the plug-ins' additional providers report.
        public IEnumerable<CrossReferenceNode> Find(string stName)
        {
            Predicate<string> matches = stCandidate => string.Equals(stCandidate, stName, StringComparison.OrdinalIgnoreCase);
            return ComponentModel.Singleton.FindPlugInTypes(typeof(ISimpleFilteredAdditionalCrossReferenceProvider))
                .Select(type => (ISimpleFilteredAdditionalCrossReferenceProvider)ComponentModel.Singleton.GetSharedInstance(type))
                .SelectMany(provider => provider.ProvideAdditionalCrossReferences(matches))
                .Cast<CrossReferenceNode>()
                .Where(node => matches(node.Name))
                .ToList();
        }
    }

    // Where an access is: the position in the object and the object.
    internal class AccessInfo : IAccessInfo2
    {
        public AccessInfo(ISourcePosition position, AccessFlag accessFlag, Guid objectGuid)
        {
            Position = position;
            AccessFlag = accessFlag;
            ObjectGuid = objectGuid;
        }

        public ISourcePosition Position { get; }

        public AccessFlag AccessFlag { get; }

        public Guid ObjectGuid { get; }
    }

    internal class CrossReferenceNode : ICrossReferenceNode
    {
        public CrossReferenceNode(string stName, AccessInfo accessInfo)
        {
            Name = stName;
            AccessInfo = accessInfo;
        }

        public string Name { get; }

        public AccessInfo AccessInfo { get; }
    }
}
