/*
 * Answers the member-export questions for an enum type named at construction. Every variable
 * counts as exported under its original IEC name with read-only access, and no nested provider is
 * handed back. No method is exported, and the offset and size are always -1.
 */
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess;
using _3S.ElreVia.Core.LanguageModel;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.LateLm.ExportedTypeMemberMapping
{
	internal class ExportedEnumTypeMemberProvider : IExportedTypeMemberProvider
	{
		public string ExportedTypeId => string.Empty;
		public string ExportedTypeName { get; }
		public int ExportedTypeSize => -1;

		internal ExportedEnumTypeMemberProvider(string exportedEnumName)
		{
			ExportedTypeName = exportedEnumName;
		}

		/// <summary>
		/// The result is true for any variable, and the out provider is always null.
		/// </summary>
		public bool IsExported(IVariable iecVar, IScope5 localVarScope, out IExportedTypeMemberProvider typeMemberProvider)
		{
			typeMemberProvider = null;
			return true;
		}

		public bool IsMethodExported(ISignature iecPou, out IExportedTypeMemberProvider typeMemberProvider)
		{
			typeMemberProvider = null;
			return false;
		}

		public string ExportedNameFor(IVariable iecVar)
		{
			return iecVar.OrgName;
		}

		public int GetClientMemoryOffset(IVariable iecVar)
		{
			return -1;
		}

		public SymbolAccess GetSymbolAccessOf(IVariable iecVar)
		{
			return SymbolAccess.ReadOnly;
		}
	}
}
