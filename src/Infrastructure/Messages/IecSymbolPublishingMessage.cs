/*
 * Message for symbol publishing errors and notices. The id-based constructor prefixes the text
 * with "SP" and a four-digit number taken from the position of the id's lowest set bit. The
 * meta-object constructor stores the text unprefixed with id None and takes project and object
 * from the meta object. The parameterless constructor leaves every property at its default.
 */
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;

namespace ELREVIA.IecSymbolPublishing.Infrastructure.Messages
{
   [TypeGuid("{CCF979A7-743D-4A5C-8639-B752B12FC903}")]
   [System.Diagnostics.DebuggerDisplay("{Severity}: {" + nameof(IecSymbolPublishingMessage.Text) + "}")]
   public class IecSymbolPublishingMessage: IMessage
   {
      public IecSymbolPublishingMessage() { }

      /// <summary>
      /// MessageId is assigned before the text is set because building the prefix reads it.
      /// </summary>
      internal IecSymbolPublishingMessage(EMessageId eMessageId, string stText, long lPosition, _3S.ElreVia.Core.Messages.Severity eSeverity = Severity.Error)
      {
         MessageId = eMessageId;
         SetPlainMessageWithoutMessageIdPrefix(stText);
         Position = lPosition;
         Severity = eSeverity;
      }

      /// <summary>
      /// Text stays unprefixed here, and PlainMessageWithoutMessageIdPrefix stays null.
      /// </summary>
      internal IecSymbolPublishingMessage(string stText, IMetaObject mo, _3S.ElreVia.Core.Messages.Severity eSeverity = Severity.Information)
      {
         Text = stText;
         Position = 0;
         Severity = eSeverity;
         MessageId = EMessageId.None;
         CompleteMessage(mo);
      }

      internal string PlainMessageWithoutMessageIdPrefix { get; private set; }
      internal void SetPlainMessageWithoutMessageIdPrefix(string plainMessageWithoutMessageIdPrefix)
      {
         PlainMessageWithoutMessageIdPrefix = plainMessageWithoutMessageIdPrefix;
         Text = GetMessageIdPrefix(MessageId) + ": " + plainMessageWithoutMessageIdPrefix;
      }

      internal static string GetMessageIdPrefix(EMessageId eMessageId)
      {
         // Example: an id with value 8 has its lowest set bit at index 3, giving "SP0003".
         return string.Format("SP{0:0000}", DeriveMessageNumberFromMessageId(eMessageId));
      }

      private static int DeriveMessageNumberFromMessageId(EMessageId eMessageId)
      {
         // Zero has no set bit, so the loop below would never end; it maps to number 0 instead.
         if((long)eMessageId == 0)
         {
            return 0;
         }

         var iCnt = 0;
         var lShifter = (long)eMessageId;
         // Counts trailing zero bits: 0x20 shifts five times and gives 5; with several bits set,
         // only the lowest one counts.
         while((lShifter & 0x01) == 0)
         {
            lShifter = lShifter >> 1;
            iCnt++;
         };
         return iCnt;
      }


      #region IMessage Members

      public int ProjectHandle { get; private set; }
      public string Text { get; private set; } = null;
      public System.Guid ObjectGuid { get; private set; } = System.Guid.Empty;
      public Severity Severity { get; }
      public long Position { get; }
      public short PositionOffset { get; }
      public short Length { get; }

      internal EMessageId MessageId { get; }

      internal void CompleteMessage(IMetaObject mo)
      {
         // With a null meta object the project handle stays 0 and the object GUID stays empty.
         if(mo != null)
         {
            ProjectHandle = mo.ProjectHandle;
            ObjectGuid = mo.ObjectGuid;
         }
      }
      #endregion
   }
}
