/*
 * Variable mapping filter column flags, one bit each; All = 0x1|0x2|0x4|0x8 = 0xF, covering all
 * four.
 */
using System;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
   [Flags]
   public enum EVariableMappingFilter : uint
   {
      None = 0x0,

      ExportedName = 0x1,
      IecName = 0x2,
      DataType = 0x4,
      ExportedType = 0x8,

      All = 0xF
   }
}
