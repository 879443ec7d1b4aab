// Stand-in for the host API namespace `_3S.ElreVia`, declared from the plug-in's calls.
using System;
using System.Collections.Generic;
using _3S.ElreVia.Core.Objects;

namespace _3S.ElreVia
{
    public enum AccessFlag
    {
        Read,
    }

    public enum CrossReferenceMatchType
    {
        Weak,
    }

    public enum CrossRefOccurence
    {
        DeclarationProperty,
    }

    public enum CrossRefSearchType
    {
        HiddenInterface,
    }

    public interface IAccessInfo2
    {
    }

    public interface ICrossReferenceNode
    {
    }

    // Implemented by the plug-in's IecSymbolPublishingObject; the host reads it for OPC UA tag licensing.
    public interface IOpcUaTagLicensedSoftwareMetricsProvider2
    {
        ulong TagCount { get; }

        ulong? GetMaybeUnavailableTagCount(IMetaObject metaObject);

        ulong? GetMaybeUnavailableTagCount(IMetaObject metaObject, bool isExcludeFromBuild);
    }

    public interface IProvidesOpcUaNamespaceURI
    {
        string OpcUaNamespaceURI { get; }
    }

    // Implemented by the plug-in's IecSymbolPublishingObjectCrossReferenceProvider.
    public interface ISimpleFilteredAdditionalCrossReferenceProvider
    {
        IEnumerable<ICrossReferenceNode> ProvideAdditionalCrossReferences(Predicate<string> prefiltering);
    }

    // Compares by identity, whatever Equals the objects override.
    internal sealed class ReferenceComparer : IEqualityComparer<object>
    {
        internal static readonly ReferenceComparer Instance = new ReferenceComparer();

        public new bool Equals(object x, object y) => ReferenceEquals(x, y);

        public int GetHashCode(object obj) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
    }
}
