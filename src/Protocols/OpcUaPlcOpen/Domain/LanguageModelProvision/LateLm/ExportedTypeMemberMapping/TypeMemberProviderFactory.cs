/*
 * Picks the export member provider for a symbol type from its IEC type info. Enums get an
 * ExportedEnumTypeMemberProvider, user-defined types get an ExportedUserdefTypeMemberProvider
 * built from the data type entry found by symbol type name, and all other types get the shared
 * NullTypeMemberProvider. The first two overloads only unpack a variable symbol item or a member
 * entry.
 */
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.LateLm.ExportedTypeMemberMapping
{
	internal static class TypeMemberProviderFactory
	{
		internal static IExportedTypeMemberProvider CreateProviderFor(VariableSymbolSetItem varSymbolItem, LateLmContext lmContext)
		{
			return CreateProviderFor(varSymbolItem.SymbolType, varSymbolItem.IecType, lmContext);
		}

		internal static IExportedTypeMemberProvider CreateProviderFor(MemberDataTypeEntry typeMember, LateLmContext lmContext)
		{
			return CreateProviderFor(typeMember.SymbolType, typeMember.IecType, lmContext);
		}

		internal static IExportedTypeMemberProvider CreateProviderFor(string symbolTypeName, IecTypeInfo iecTypeInfo, LateLmContext lmContext)
		{
			// The enum check runs first, so it decides the provider for any type that is both an
			// enum and user-defined.
			if (iecTypeInfo.IsEnum)
			{
				return new ExportedEnumTypeMemberProvider(symbolTypeName);
			}
			if (iecTypeInfo.IsUserdefType)
			{
				var userdefType = lmContext.IecDataTypeSet.TryGetDataTypeByName(symbolTypeName);
				return new ExportedUserdefTypeMemberProvider(userdefType, lmContext);
			}
			return NullTypeMemberProvider.Instance;
		}

	}
}
