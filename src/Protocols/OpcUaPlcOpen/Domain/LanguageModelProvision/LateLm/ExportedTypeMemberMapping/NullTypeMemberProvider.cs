/*
 * Answers export queries for variables that have no symbol type mapping: it exports nothing,
 * grants no access, and passes the variable's own original name and data offset through.
 */
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess;

using _3S.ElreVia.Core.LanguageModel;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using _3S.ElreVia.Utilities;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.LateLm.ExportedTypeMemberMapping
{
	public class NullTypeMemberProvider : IExportedTypeMemberProvider
	{
		/// <summary>
		/// A single shared instance exists; the constructor is private.
		/// </summary>
		internal static NullTypeMemberProvider Instance { get; } = new NullTypeMemberProvider();
		private NullTypeMemberProvider() { }
		public string ExportedTypeId => string.Empty;
		public string ExportedTypeName => string.Empty;
		/// <summary>
		/// Reports -1, unlike the 0 that ExportedUserdefTypeMemberProvider reports when its layout
		/// is missing.
		/// </summary>
		public int ExportedTypeSize => -1;
		public bool IsExported(IVariable iecVar, IScope5 localVarScope, out IExportedTypeMemberProvider typeMemberProvider) { typeMemberProvider = null; return false; }
		public bool IsMethodExported(ISignature iecPou, out IExportedTypeMemberProvider typeMemberProvider) { typeMemberProvider = null; return false; }
		public string ExportedNameFor(IVariable iecVar) { return iecVar.OrgName; }
		public int GetClientMemoryOffset(IVariable iecVar) { return iecVar.DataLocation.Offset; }
		public SymbolAccess GetSymbolAccessOf(IVariable iecVar) { return SymbolAccess.None; }
	}
}
