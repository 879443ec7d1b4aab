/*
 * Message category for OPC UA PubSub messages, with a shared instance, a localized name and its
 * own icon.
 */
using ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Messages;
using System.Drawing;

namespace ELREVIA.IecSymbolPublishing.Infrastructure.Messages
{
   [TypeGuid("{57B4C699-2F92-4961-A2B3-4E5EA963A70A}")]
   public class PubSubMessageCategory: IMessageCategory
   {
      public static PubSubMessageCategory Instance { get; } = new PubSubMessageCategory();

      public string Text
         => StringsPubSub.MessageCategory_Name;
      public Icon Icon
         => Icons.PubSubComm;
   }
}
