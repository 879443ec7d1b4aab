/*
 * Read-only message carrying text, project, object GUID and source position for language model
 * problems. The internal constructor takes an explicit position and severity, with offset and
 * length set to zero. The public one copies position, offset and length from an ISourcePosition
 * and always uses Warning severity.
 */
using _3S.ElreVia.Core.Components;

namespace ELREVIA.IecSymbolPublishing.Infrastructure.Messages
{
   /// <summary>
   /// A message for Language Model errors/warnings associated with a ELREVIA object.
   /// </summary>
   [TypeGuid("{DCD230F7-3EAB-4E83-BB34-34C80BA02448}")]
   public class LanguageModelErrorMessage: _3S.ElreVia.Core.Messages.IMessage
   {
      /// <summary>
      /// Leaves every property at its default value.
      /// </summary>
      public LanguageModelErrorMessage() { }

      internal LanguageModelErrorMessage(string msg, int project, System.Guid objectGuid,
         long lPosition, _3S.ElreVia.Core.Messages.Severity eSeverity)
      {
         Text = msg;
         ProjectHandle = project;
         ObjectGuid = objectGuid;
         Position = lPosition;
         PositionOffset = 0;
         Length = 0;
         Severity = eSeverity;
      }

      /// <summary>
      /// pos must be non-null, since its members are read directly.
      /// </summary>
      public LanguageModelErrorMessage(string msg, int project, System.Guid objectGuid, _3S.ElreVia.Core.LanguageModel.ISourcePosition pos)
      {
         Text = msg;
         ProjectHandle = project;
         ObjectGuid = objectGuid;
         Position = pos.Position;
         PositionOffset = pos.PositionOffset;
         Length = pos.Length;
         Severity = _3S.ElreVia.Core.Messages.Severity.Warning;
      }
      #region IMessage Members

      public int ProjectHandle { get; }
      public string Text { get; }
      public System.Guid ObjectGuid { get; }
      public _3S.ElreVia.Core.Messages.Severity Severity { get; }
      public long Position { get; }
      public short PositionOffset { get; }
      public short Length { get; }

      #endregion
   }
}
