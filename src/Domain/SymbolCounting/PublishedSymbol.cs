/*
 * Holds one node of the published-symbol tree: its path segment, kind, type name and child nodes,
 * plus a total count for itself and its subtree. The cardinality factory works that total out, so
 * parents can add up their children's totals.
 */
using System.Diagnostics;

namespace ELREVIA.IecSymbolPublishing.Domain.SymbolCounting
{
    [DebuggerDisplay("{DebuggerDisplay()}")]
    internal class PublishedSymbol
    {
        public static PublishedSymbol CreateFromCardinality(EKindOfSymbol kindOfSymbol, string pathToSymbol, string symbolType, int cardinality, PublishedSymbol[] subItems)
        {
            // Each element counts as one symbol plus all symbols of its members. For a struct with
            // two scalar members, each with a total of 1, and a cardinality of 3, the total is (1
            // + 2) × 3 = 9.
            int iSymbolsPerElement = 1;
            foreach (PublishedSymbol subItem in subItems)
            {
                iSymbolsPerElement += subItem.TotalSymbols;
            }

            return new PublishedSymbol(kindOfSymbol, pathToSymbol, symbolType, iSymbolsPerElement * cardinality, subItems);
        }

        public PublishedSymbol(EKindOfSymbol kindOfSymbol, string pathToSymbol, string symbolType, int totalSymbols, PublishedSymbol[] subItems)
        {
            PathToSymbol = pathToSymbol;
            KindOfSymbol = kindOfSymbol;
            TotalSymbols = totalSymbols;
            SubItems = subItems;
            SymbolType = symbolType;
        }

        internal string PathToSymbol { get; }

        internal EKindOfSymbol KindOfSymbol { get; }

        internal int TotalSymbols { get; }

        internal PublishedSymbol[] SubItems { get; }

        internal string SymbolType { get; }

        private string DebuggerDisplay()
        {
            return PathToSymbol;
        }
    }
}
