/*
 * Message category for symbol publishing, with a shared instance, a localized name and its own
 * icon; summary messages file under this instance.
 */
using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Messages;
using System.Drawing;

namespace ELREVIA.IecSymbolPublishing.Infrastructure.Messages
{
   [TypeGuid("{66E8FFED-C9FF-4417-BC33-232E9D505535}")]
   public class IecSymbolPublishingMessageCategory: IMessageCategory
   {
      internal static IecSymbolPublishingMessageCategory Instance { get; } = new IecSymbolPublishingMessageCategory();

      public string Text
         => Strings.MessageCategory_Name;
      public Icon Icon
         => Icons.IecSymbolPublisher;
   }
}
