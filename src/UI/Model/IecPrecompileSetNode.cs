/*
 * Tree node that wraps one precompile item and exposes its path and readable IEC type as display
 * strings. Both strings fall back to empty when the item or its type is missing.
 */
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using System;
using System.Diagnostics;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
    [DebuggerDisplay("{Name}")]
    public class IecPrecompileSetNode : TreeNodeWithName
    {
        public IecPrecompileSetNode(PrecompileInfoItem precompileItem)
        {
            PrecompileItem = precompileItem;
        }

        public PrecompileInfoItem PrecompileItem { get; private set; }

        public string FullPath { get { return PrecompileItem?.FullPath ?? String.Empty; } }

        public string IecType { get { return PrecompileItem?.IecType?.UserReadableName ?? String.Empty; } }

        /// <summary>
        /// Library id nodes are created with a null item, so this returns false for them; otherwise
        /// the item's own type check decides.
        /// </summary>
        internal bool IsTopLevelTypeValid()
        {
            return null != PrecompileItem && PrecompileItem.IsTypeValid();
        }
    }
}
