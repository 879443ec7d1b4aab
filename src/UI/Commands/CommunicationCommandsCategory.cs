/*
 * Supplies the localized name and description of a command category and exposes the category's
 * identifier, which is read at run time from the TypeGuid attribute on the class, so the GUID is
 * written in one place only.
 */
using _3S.ElreVia.Core.Commands;
using _3S.ElreVia.Core.Components;
using System;

namespace ELREVIA.IecSymbolPublishing.UI.Commands
{
  [TypeGuid("{EA272175-5915-44C4-9D1D-8EECC5543FE5}")]
  public sealed class CommunicationCommandsCategory : ICommandCategory
  {
    /// <summary>
    /// <see cref="ICommandCategory.Description"/>
    /// </summary>
    public string Description
    {
      get
      {
        return Strings.CommunicationCommandCategoryDescription;
      }
    }

    /// <summary>
    /// <see cref="ICommandCategory.Text"/>
    /// </summary>
    public string Text
    {
      get
      {
        return Strings.CommunicationCommandCategoryName;
      }
    }

    public static Guid TypeGuid
    {
      get
      {
        // Takes the first TypeGuidAttribute declared directly on this class, with inherited
        // attributes excluded; the indexer throws if the attribute is absent.
        return ((TypeGuidAttribute)typeof(CommunicationCommandsCategory).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;
      }
    }
  }
}
