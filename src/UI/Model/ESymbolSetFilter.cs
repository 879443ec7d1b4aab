/*
 * Symbol set filter column flags, one bit each; All = 0x1|0x2|0x4|0x8|0x10 = 0x1F, every flag set.
 */
using System;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
   [Flags]
   public enum ESymbolSetFilter : uint
   {
      None = 0x0,

      Symbol = 0x1,
      FullPath =  0x2,
      IecType = 0x4,
      SymbolType = 0x8,
      Comment = 0x10,

      All = 0x1F
   }
}
