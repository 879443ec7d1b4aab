/*
 * The presenter's access to the application environment. It provides the application Guid and the
 * ToRead properties for the symbol, data type, alarm group and available data type sets. Its three
 * Modify methods each take a delegate that edits the matching set and returns a bool. It also
 * shows a localized error together with a message key, and duplicates a data type set.
 */
using System;
using _3S.ElreVia.Core.Application;
using _3S.ElreVia.Core.Objects;
using ELREVIA.IecSymbolPublishing.Domain.AlarmGroupEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
   public interface IAPEnvironmentFacade
   {
      Guid GetApplicationGuid();

      IecSymbolSet IecSymbolSetToRead { get; }

      IecDataTypeSet IecDataTypeSetToRead { get; }

      AlarmGroupEntrySet AlarmGroupEntrySetToRead { get; }

      AvailableDataTypeSet AvailableDataTypeSetToRead { get; }

      void ModifySymbolSet(GenericSymbolSetModifyingAction action);
      
      void ModifyDataTypeSet(GenericDataTypeSetModifyingAction action);

      void ModifyAlarmGroupSet(GenericAlarmGroupSetModifyingAction action);

      void ShowErrorMessage(string stLocalizedErrorMessage, string stMessageKey);

      IecDataTypeSet DuplicateIecDataTypeSet(IecDataTypeSet iecDataTypeSet);
   }
}
