/*
 * Flags for alarm group filter columns; All is Name | FullPath = 0x1 | 0x2 = 0x3.
 */
using System;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
   [Flags]
   public enum EAlarmGroupSetFilter : uint
   {
      None = 0x0,

      Name = 0x1,
      FullPath = 0x2,

      All = 0x3
   }
}
