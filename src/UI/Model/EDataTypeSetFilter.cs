/*
 * Flags for data type filter columns; All is SymbolType | IecType = 0x1 | 0x2 = 0x3.
 */
using System;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
   [Flags]
   public enum EDataTypeSetFilter : uint
   {
      None = 0x0,

      SymbolType = 0x1,
      IecType = 0x2,

      All = 0x3
   }
}
