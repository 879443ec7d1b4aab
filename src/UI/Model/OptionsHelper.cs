/*
 * Persists the filter column mask of four views as user options, one named uint value per view
 * under a single subkey of the user option root. Each getter returns the stored value cast to its
 * enum only when a uint value is present, and otherwise returns the caller's default. Each setter
 * stores the enum as uint.
 */
using _3S.ElreVia.Core.Options;

namespace ELREVIA.IecSymbolPublishing.UI.Model
{
	internal static class OptionsHelper
	{
		private const string SUB_KEY = "{DDAB0009-127D-4AED-96CE-F8A78233F435}";

		private const string SYMBOLSET_FILTER_COLUMNS = "SymbolSetFilterColumns";

		internal static ESymbolSetFilter GetFilterColumns(ESymbolSetFilter eDefault)
		{
			// The value is read and cast only after HasValue confirms it under the uint type.
			return UserOptionKey.HasValue(SYMBOLSET_FILTER_COLUMNS, typeof(uint))
				? (ESymbolSetFilter)(uint)UserOptionKey[SYMBOLSET_FILTER_COLUMNS]
				: eDefault;
		}

		private const string DATATYPESET_FILTER_COLUMNS = "DataTypeSetFilterColumns";

		internal static EDataTypeSetFilter GetFilterColumns(EDataTypeSetFilter eDefault)
		{
			return UserOptionKey.HasValue(DATATYPESET_FILTER_COLUMNS, typeof(uint))
				? (EDataTypeSetFilter)(uint)UserOptionKey[DATATYPESET_FILTER_COLUMNS]
				: eDefault;
		}

		private const string ALARMGROUPSET_FILTER_COLUMNS = "AlarmGroupSetFilterColumns";

		internal static EAlarmGroupSetFilter GetFilterColumns(EAlarmGroupSetFilter eDefault)
		{
			return UserOptionKey.HasValue(ALARMGROUPSET_FILTER_COLUMNS, typeof(uint))
				? (EAlarmGroupSetFilter)(uint)UserOptionKey[ALARMGROUPSET_FILTER_COLUMNS]
				: eDefault;
		}

		private const string VARIABLEMAPPING_FILTER_COLUMNS = "VariableMappingFilterColumns";

		internal static EVariableMappingFilter GetFilterColumns(EVariableMappingFilter eDefault)
		{
			return UserOptionKey.HasValue(VARIABLEMAPPING_FILTER_COLUMNS, typeof(uint))
				? (EVariableMappingFilter)(uint)UserOptionKey[VARIABLEMAPPING_FILTER_COLUMNS]
				: eDefault;
		}

		internal static void SetFilterColumns(ESymbolSetFilter eFilterColumns)
		{
			// Stored as uint so the getters' type check and cast find it again.
			UserOptionKey[SYMBOLSET_FILTER_COLUMNS] = (uint)eFilterColumns;
		}

		internal static void SetFilterColumns(EDataTypeSetFilter eFilterColumns)
		{
			UserOptionKey[DATATYPESET_FILTER_COLUMNS] = (uint)eFilterColumns;
		}

		internal static void SetFilterColumns(EAlarmGroupSetFilter eFilterColumns)
		{
			UserOptionKey[ALARMGROUPSET_FILTER_COLUMNS] = (uint)eFilterColumns;
		}

		internal static void SetFilterColumns(EVariableMappingFilter eFilterColumns)
		{
			UserOptionKey[VARIABLEMAPPING_FILTER_COLUMNS] = (uint)eFilterColumns;
		}

		/// <summary>
		/// Resolved again from the option storage on each access rather than cached.
		/// </summary>
		private static IOptionKey UserOptionKey => APEnvironment.OptionStorage.GetRootKey(OptionRoot.User).CreateSubKey(SUB_KEY);
	}
}
