/*
 * Packs an editor location into one long used as a message position, and unpacks it again. Bits
 * 0–4 hold the editor position, bits 5–8 the sub position, bits 9–10 the configuration aspect, and
 * bits from 11 up the id.
 */
namespace ELREVIA.IecSymbolPublishing.Infrastructure.Messages
{
   public class PositionCalculator
   {
      internal static PositionCalculator Instance { get; } = new();
#pragma warning disable S1186 // Methods should not be empty
      public PositionCalculator()
#pragma warning restore S1186 // Methods should not be empty
      { }

      internal long CalculatePosition(EConfigurationAspect eConfigurationAspect, int iId, EEditorPosition eEditorPosition, EEditorSubPosition eEditorSubPosition)
      {
         // Example: position 2, sub 1, aspect 1 and id 3 give 2 | 32 | 512 | 6144 = 6690; each
         // value must fit its bit range, or it overlaps the next field.
         return (long)eEditorPosition | (byte)eEditorSubPosition << 5 | (byte)eConfigurationAspect << 9 | (long)iId << 11;
      }

      internal void EvaluatePosition(long lPosition, out EConfigurationAspect eConfigurationAspect, out int iId, out EEditorPosition eEditorPosition, out EEditorSubPosition eEditorSubPosition)
      {
         eConfigurationAspect = (EConfigurationAspect)((lPosition & 0x600) >> 9);
         // The mask keeps bits 11 to 42, so 6690 yields id 3.
         iId = (int)((lPosition & 0x7FF_FFFFF800) >> 11);
         eEditorPosition = (EEditorPosition)(lPosition & 0x1F);
         eEditorSubPosition = (EEditorSubPosition)((lPosition & 0x1E0) >> 5);
      }
   }
}
