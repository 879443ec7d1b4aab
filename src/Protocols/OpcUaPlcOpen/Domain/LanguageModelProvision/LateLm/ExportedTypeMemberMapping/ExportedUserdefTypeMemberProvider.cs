/*
 * Answers export questions for the members of one user-defined symbol type: which IEC struct
 * members are exported, under which name and access rights, and at which offset in the client-side
 * layout. The constructor resolves the compiled implicit struct for the type and builds a lookup
 * of checked member entries. IsExported, ExportedNameFor and GetSymbolAccessOf read that lookup by
 * the variable's Name, while GetClientMemoryOffset reads the compiled struct.
 */
using System.Linq;
using ELREVIA.OpcUaSymbolPublishing.Domain.LanguageModelProvision.IecVarAccess;

using _3S.ElreVia.Core.LanguageModel;
using ELREVIA.IecSymbolPublishing.Domain;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using _3S.ElreVia.Utilities;
using ELREVIA.IecSymbolPublishing.Infrastructure;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.Domain.LanguageModelProvision.LateLm.ExportedTypeMemberMapping
{
	internal class ExportedUserdefTypeMemberProvider : IExportedTypeMemberProvider
	{
		public string ExportedTypeId => _symbolType.Id.ToString();
		public string ExportedTypeName => _symbolType.SymbolType;
		/// <summary>
		/// Reports 0 when no implicit struct was found in the compiled set.
		/// </summary>
		public int ExportedTypeSize => (_clientSideLayoutSign == null) ? 0 : _clientSideLayoutSign.Size;

		internal ExportedUserdefTypeMemberProvider(UserDefDataTypeEntry symbolTypeOfMember, LateLmContext lmContext)
		{
			_lmContext = lmContext;
			_symbolType = symbolTypeOfMember;
			_childrenToSymbolTypeMapper = new LDictionary<string, MemberDataTypeEntry>();
			// Both steps read _lmContext and _symbolType, so those two fields must be assigned
			// first.
			_clientSideLayoutSign = GetImplicitStuctForSymbolType();
			CreateMemberLut();
		
	}

		private void CreateMemberLut()
		{
			var members = _lmContext.IecDataTypeSet.GetMemberEntriesFor(_symbolType);
			// Only checked members are added; keys are upper-cased invariant, and a later member
			// with the same upper-cased name replaces an earlier one.
			foreach (var child in members.Where(child => child.Checked))
			{
				_childrenToSymbolTypeMapper[child.Name.ToUpperInvariant()] = child;
			}
		}

		public bool IsExported(IVariable iecVar, IScope5 localVarScope, out IExportedTypeMemberProvider typeMemberProvider)
		{
			// An unmatched variable leaves the out value at the shared NullTypeMemberProvider; a
			// match gets a nested provider that the factory chooses from the member's type.
			typeMemberProvider = NullTypeMemberProvider.Instance;
			MemberDataTypeEntry memberEntry;
			if (_childrenToSymbolTypeMapper.TryGetValue(iecVar.Name, out memberEntry))
			{
				typeMemberProvider = TypeMemberProviderFactory.CreateProviderFor(memberEntry, _lmContext);
				return (typeMemberProvider != null);
			}
			return false;
		}

		public bool IsMethodExported(ISignature iecPou, out IExportedTypeMemberProvider typeMemberProvider)
		{
			// Methods of user-defined symbol types are never exported.
			typeMemberProvider = null;
			return false;
		}
		public string ExportedNameFor(IVariable iecVar)
		{
			MemberDataTypeEntry memberEntry;
			if (_childrenToSymbolTypeMapper.TryGetValue(iecVar.Name, out memberEntry))
			{
				return memberEntry.NameExported;
			}
			return string.Empty;
		}

		public int GetClientMemoryOffset(IVariable iecVar)
		{
			// Offsets come from the member's DataLocation in the compiled implicit struct. A
			// member missing from that struct raises LanguageModelProvisionException, whose
			// message carries the re-add hint only when the type is an alias.
			if (_clientSideLayoutSign == null) return 0;

			var memberVar = _clientSideLayoutSign[iecVar.Name];
			if (memberVar != null) return memberVar.DataLocation.Offset;

			var addEnhancement = string.Empty;
			var userdefType = _lmContext.IecDataTypeSet.TryGetDataTypeByName(ExportedTypeName);
			if (userdefType != null && userdefType.IecType.IsAlias)
			{
				addEnhancement = string.Format(Strings.ReAddSymbolTypeHint, ExportedTypeName);
			}
			throw new LanguageModelProvisionException(addEnhancement);
		}

		private ISignature GetImplicitStuctForSymbolType()
		{
			var structName = ELREVIA.IecSymbolPublishing.Domain.LanguageModelProvision.Precompile.SymbolTypeLmCreator.GetImplicitStructName(_symbolType.SymbolType, _lmContext.LmBaseName);
			return _lmContext.CompiledSet.GetSignature(structName);
		}

		public SymbolAccess GetSymbolAccessOf(IVariable iecVar)
		{
			MemberDataTypeEntry memberEntry;
			if (_childrenToSymbolTypeMapper.TryGetValue(iecVar.Name, out memberEntry))
			{
				return MapAccessRightsToSymbolAccess(memberEntry.AccessRights);
			}
			return SymbolAccess.None;
		}

		internal static SymbolAccess MapAccessRightsToSymbolAccess(EAccessRight accessRights)
		{
			// Any value outside the four listed cases maps to SymbolAccess.None.
			switch (accessRights)
			{
				case EAccessRight.None:
					return SymbolAccess.None;
				case EAccessRight.Read:
					return SymbolAccess.ReadOnly;
				case EAccessRight.Write:
					return SymbolAccess.WriteOnly;
				case EAccessRight.ReadWrite:
					return SymbolAccess.ReadWrite;
			}
			return SymbolAccess.None;
		}

		private readonly LateLmContext _lmContext;
		private readonly UserDefDataTypeEntry _symbolType;
		private readonly LDictionary<string, MemberDataTypeEntry> _childrenToSymbolTypeMapper;
		private readonly ISignature _clientSideLayoutSign;
	}
}
