/*
 * Delegates that each receive a symbol set, a data type set or an alarm group entry set to modify,
 * and return a bool; they are the parameters of the environment facade's Modify methods.
 */
using ELREVIA.IecSymbolPublishing.Domain.AlarmGroupEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
   public delegate bool GenericSymbolSetModifyingAction(IecSymbolSet symbolSet);

   public delegate bool GenericDataTypeSetModifyingAction(IecDataTypeSet dataTypeSet);

   public delegate bool GenericAlarmGroupSetModifyingAction(AlarmGroupEntrySet alarmGroupEntrySet);
}
