/*
 * Summary entry for the message view that is not tied to any object or position. It reports the
 * primary project's handle, or -1 when there is none, and shows an error or warning icon by
 * severity. Its details handler opens a context menu whose item re-adds every message of its
 * category, moving them to the top of the view.
 */
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Messages;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ELREVIA.IecSymbolPublishing.Infrastructure.Messages
{
   [TypeGuid("{66D26A62-0400-4094-8A47-A29BE00CF123}")]
   internal class IecSymbolPublishingSummaryMessage: IMessage4
   {
      /// <summary>
      /// Loaded once from the embedded resource ELREVIA.IecSymbolPublishing.Resources.Error.ico
      /// through the engine's resource manager.
      /// </summary>
      private static readonly Icon ICON_ERROR = GetIcon("Error");
      private static readonly Icon ICON_WARNING = Icons.Warning;
      private static Icon GetIcon(string stIconName)
      {
         return APEnvironment.Engine.ResourceManager.GetIcon(typeof(IecSymbolPublishingSummaryMessage), string.Format("ELREVIA.IecSymbolPublishing.Resources.{0}.ico", stIconName));
      }

      /// <summary>
      /// Stays null after the parameterless constructor; only the internal constructor sets it to
      /// the symbol publishing category.
      /// </summary>
      private IMessageCategory? Category { get; set; }

      public IecSymbolPublishingSummaryMessage()
      { }

      internal IecSymbolPublishingSummaryMessage(string stMessage, Severity eSeverity)
      {
         Text = stMessage;
         Category = IecSymbolPublishingMessageCategory.Instance;
         Severity = eSeverity;
      }

      #region IMessage members
      public int ProjectHandle
      {
         get
         {
            var primaryProject = APEnvironment.Engine.Projects.PrimaryProject;
            return (primaryProject is not null) ? primaryProject.Handle : -1;
         }
      }
      public System.Guid ObjectGuid
         => System.Guid.Empty;
      public long Position
         => 0;
      public short PositionOffset
         => 0;
      public short Length
         => 0;
      public string Text { get; private set; } = string.Empty;
      public Severity Severity { get; private set; }
      #endregion

      #region IMessage4 members
      /// <summary>
      /// Every severity other than Warning, Information included, shows the error icon.
      /// </summary>
      public Icon Icon
         => Severity != Severity.Warning ? ICON_ERROR : ICON_WARNING;
      public virtual uint? Number
         => null;
      public virtual string Prefix
         => string.Empty;

      public MessageDetailsHandler DetailsHandler
      {
         get
         {
            return (msg, data) =>
            {
               // Expand your own Message category in Message View
               MenuItem contextMenuItem = new MenuItem(Strings.ShowMessages);
               contextMenuItem.Click += delegate
               {
                  // Move my IMessages to top of Message View
                  IMessage[] rgMessages = APEnvironment.MessageStorage.GetMessages(Category);
                  // The messages are fetched before clearing and re-added in their stored order,
                  // and that re-adding is what moves them up.
                  APEnvironment.MessageStorage.ClearMessages(Category);
                  foreach(IMessage m in rgMessages)
                  {
                     APEnvironment.MessageStorage.AddMessage(Category, m);
                  }
               };

               ContextMenu contextMenu = new ContextMenu();
               contextMenu.MenuItems.Add(contextMenuItem);

               // The menu appears only when the active view is a WinForms Control, placed at the
               // cursor converted to that control's coordinates.
               if(APEnvironment.Engine.Frame.ActiveView is Control control)
                  contextMenu.Show(control, control.PointToClient(Cursor.Position));
            };
         }
      }

      /// <summary>
      /// The message itself is handed to the details handler as its data.
      /// </summary>
      public object? DetailsHandlerData
         => this;

      public Color FontColor
         => Color.Empty;
      #endregion

   }
}
