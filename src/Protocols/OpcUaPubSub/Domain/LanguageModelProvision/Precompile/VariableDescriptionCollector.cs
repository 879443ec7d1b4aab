/*
 * Turns the variables of an IEC symbol set into a tree of descriptions for the PubSub precompile
 * step. CollectDescriptions walks the published items, looks each variable up in the language
 * model and passes its type to CreateVarDescription, which dispatches by type class. Structures
 * and other user types become branch nodes with one child per member, and arrays become branch
 * nodes with one child per element access. Aliases and subranges are resolved to their underlying
 * types, enumerations record their constant values, and scalars become leaves, with a size for
 * strings. Each LocalScopeFor on the proxy is paired with ParentScope, so type names are resolved
 * in the scope of the declaration being visited.
 */
using System;
using System.Collections.Generic;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Utilities;
using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
using ELREVIA.IecSymbolPublishing.Domain.IecLanguageModel;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;

namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPubSub.Domain.LanguageModelProvision.Precompile
{
	/// <summary>
	/// Leaf description holding a name, an access path and an IEC type class. Size is set only for
	/// strings, by CreateScalarVarDescription, and stays 0 otherwise.
	/// </summary>
	internal class VarDescription
	{
		internal VarDescription(string name, string varPath, TypeClass typeClass)
		{
			this.Name = name;
			this.VariablePath = varPath;
			this.IecTypeClass = typeClass;
		}

		internal TypeClass IecTypeClass { get; }

		internal string VariablePath { get; }

		internal string Name { get; }

		internal int Size { get; set; }
	}

	/// <summary>
	/// Enumeration description whose type class is that of the enum's base type; EnumValues maps
	/// each constant name to its numeric value.
	/// </summary>
	internal class EnumVarDescription : VarDescription 
	{
		internal EnumVarDescription(string name, string typeName, string varPath, TypeClass baseTypeClass) : base(name, varPath, baseTypeClass)
		{
			this.TypeName = typeName;
		}
		
		internal string TypeName { get; }
		
		internal void AddValue(string name, long initialValue)
		{
			_enumValues.Add(name, initialValue);
		}
		
		internal IDictionary<string, long> EnumValues
		{
			get
			{
				return _enumValues;
			}
		}
		
		private readonly LDictionary<string, long> _enumValues = new LDictionary<string, long>();
	}
	
	/// <summary>
	/// Node whose children describe members or array elements; NumberOfElements counts direct
	/// children only, not nested leaves.
	/// </summary>
	internal class BranchVarDescription : VarDescription
	{
		internal BranchVarDescription(string name, string varPath, TypeClass typeClass) : base (name, varPath, typeClass)
		{
		}
		
		internal int NumberOfElements
		{
			get
			{
				return _children.Count;
			}
		}

		internal ICollection<VarDescription> ElementAccesses
		{
			get
			{
				return _children;
			}
		}

		readonly List<VarDescription> _children = new List<VarDescription>();
	}

	internal class UserDefVarDescription : BranchVarDescription
	{
		internal UserDefVarDescription(string name, string varPath, string typeName) : base(name, varPath, TypeClass.Userdef)
		{
			this.TypeName = typeName;
		}

		internal string TypeName { get; }
	}

	internal class ArrayVarDescription : BranchVarDescription
	{
		internal ArrayVarDescription(string name, string varPath, int[] lowerBorders, int[] upperBorders) : base(name, varPath, TypeClass.Array)
		{
			// Each dimension's element count is the upper border minus the lower border plus one,
			// so borders [1..3, 0..4] give dimensions 3 and 5. CreateVarDescription checks that
			// both border arrays have the same length before calling.
			int numDims = lowerBorders.Length;
			uint[] newDims = new uint[numDims];

			for (int i=0; i < numDims; i++)
			{
				newDims[i] = (uint)(upperBorders[i] - lowerBorders[i] + 1);
			}
			// The computed dimensions are exposed through a read-only wrapper.
			ArrayDimensions = Array.AsReadOnly(newDims);
		}

		internal System.Collections.ObjectModel.ReadOnlyCollection<uint> ArrayDimensions { get; }
	}

	internal class VariableDescriptionCollector
	{
		public VariableDescriptionCollector(IecSymbolSet iecSymbolSet, Guid appGuid)
		{
			_iecSymbolSet = iecSymbolSet;
			// The proxy, bound to the application GUID, resolves types, manages scopes and reports
			// errors for every helper below.
			_iecLmProxy = new IecPrecompileLanguageModelProxy(appGuid);

			_lmb = APEnvironment.LMServiceProvider.CreatorService.CreateLanguageModelBuilder();
		}

		internal IEnumerable<VarDescription> VariableDescriptions
		{
			get
			{
				// Empty until CollectDescriptions runs; running it again appends to the same list,
				// because the list is never cleared.
				return _varDescriptions;
			}
		}

		/// <summary>
		/// Adds one description per published item, in the order of the symbol set, named after the
		/// item and accessed by its full path. Only variables can be published; any other item, or a
		/// variable that no longer exists, throws.
		/// </summary>
		internal void CollectDescriptions()
		{
			foreach (IecSymbolSetItem item in _iecSymbolSet.All())
			{
				VariableSymbolSetItem varItem = item as VariableSymbolSetItem;
				if (varItem == null)
				{
					_iecLmProxy.ThrowLmErrorException(StringsPubSub.ErrorLm_SymbolDecl);
				}

				// The variable is looked up by name in the signature that declares it.
				ISignature signature = varItem.GetRelevantSignature();
				IVariable variable = IecLanguageModelService.Instance.FindVariable(signature, varItem.VariableId.Name);
				if (variable == null)
				{
					_iecLmProxy.ThrowLmErrorException(StringsPubSub.Error_VariableNotFound);
				}

				// The declaring signature's scope resolves the type names of the variable.
				_iecLmProxy.LocalScopeFor(signature, variable);
				// Top-level descriptions go straight into _varDescriptions, while nested ones go
				// into their parent's ElementAccesses.
				CreateVarDescription(varItem.Name, varItem.FullPath, variable.Type, _varDescriptions);
				_iecLmProxy.ParentScope();
			}
		}

		private void IterateVariablesOfComplexType(string path, ISignature typeSign, ICollection<VarDescription> varDescColl)
		{
			IVariable[] vars = typeSign.All;

			foreach (IVariable subVar in vars)
			{
				// Each member is visited in its own scope, and its path is the parent path plus a
				// dot and the member's declared name, so path s with member x gives s.x.
				_iecLmProxy.LocalScopeFor(null, subVar);
				CreateVarDescription(subVar.OrgName, path + "." + subVar.OrgName, subVar.Type, varDescColl);
				_iecLmProxy.ParentScope();
			}
		}

		private void CreateVarDescription(string name, string path, IType iecType, ICollection<VarDescription> varDescColl)
		{
			// A missing type produces no description and no error.
			if (iecType == null)
			{
				return;
			}

			switch (iecType.Class)
			{
				case TypeClass.Userdef:
					DescriptionForUserDefType(name, path, iecType, varDescColl);
					break;
				case TypeClass.Array:
					// Arrays of arrays are first merged into a single multidimensional type by the
					// proxy, so one ArrayVarDescription covers all their dimensions.
					IArrayType mergedArray = _iecLmProxy.MergeArrayOfArrayToMultiDimensionalType((IArrayType)iecType);
					int[] lowerBorders;
					int[] upperBorders;
					// If the borders cannot be determined or their counts differ, the array is
					// skipped with no description and no error.
					if (_iecLmProxy.ArrayBordersFor(mergedArray, out lowerBorders, out upperBorders) && (lowerBorders.Length == upperBorders.Length))
					{
						// handle arrays of simple types and arrays of arrays (merged)
						ArrayVarDescription arrDescr = new ArrayVarDescription(name, path, lowerBorders, upperBorders);
						varDescColl.Add(arrDescr);
						// The array node is added before its elements are described, so it
						// precedes them and receives them as its children.
						DescriptionsForArrayAccesses(arrDescr, mergedArray, name, path);
					}
					break;
				case TypeClass.Subrange:
					// A subrange is described as a scalar of its base type; if the cast fails,
					// nothing is added.
					ISubrangeType2 subrangeType = iecType as ISubrangeType2;
					if (subrangeType != null)
					{
						// resolve subranges
						CreateScalarVarDescription(name, path, subrangeType.BaseType, varDescColl);
					}
					break;
				default:
					// everything else is handled as "scalar"
					CreateScalarVarDescription(name, path, iecType, varDescColl);
					break;
			}
		}

		private void DescriptionForUserDefType(string name, string path, IType iecType, ICollection<VarDescription> varDescColl)
		{
			IUserdefType2 userDefType = (IUserdefType2)iecType;
			// The user type is resolved through a global signature lookup, and an unknown type is
			// reported with its name expression.
			ISignature typeSign = _iecLmProxy.FindSignatureGlobal(userDefType);
			if (typeSign == null)
			{
				_iecLmProxy.ThrowLmErrorException(StringsPubSub.ErrorLm_UnknownType, new string[] { userDefType.NameExpression.ToString() });
				return;
			}

			// Enum is checked before Alias; a type with neither flag, such as a structure, falls
			// through to the branch case.
			if (typeSign.GetFlag(SignatureFlag.Enum))
			{
				// enumerations
				_iecLmProxy.LocalScopeFor(typeSign, null);
				CreateEnumDescription(name, path, varDescColl, typeSign);
				_iecLmProxy.ParentScope();
			}
			else if (typeSign.GetFlag(SignatureFlag.Alias))
			{
				// aliases: resolve to actual type
				_iecLmProxy.LocalScopeFor(typeSign, null);
				// The resolved type goes back through CreateVarDescription, so an alias of an
				// array or of another alias is handled like that type, under the alias variable's
				// name and path.
				IType iecTypeResolved = _iecLmProxy.ResolveAlias(typeSign);
				CreateVarDescription(name, path, iecTypeResolved, varDescColl);
				_iecLmProxy.ParentScope();
			}
			else
			{
				// everything else
				UserDefVarDescription userDefVarDescr = new UserDefVarDescription(name, path, typeSign.OrgName);
				varDescColl.Add(userDefVarDescr);
				_iecLmProxy.LocalScopeFor(typeSign, null);
				IterateVariablesOfComplexType(path, typeSign, userDefVarDescr.ElementAccesses);
				_iecLmProxy.ParentScope();
			}
		}

		private void CreateEnumDescription(string name, string path, ICollection<VarDescription> varDescColl, ISignature typeSign)
		{
			IVariable[] vars = typeSign.All;
			// An enumeration without constants is reported as a declaration error.
			if (vars.Length == 0)
			{
				_iecLmProxy.ThrowLmErrorException(Strings.ErrorInDeclaration);
			}
			
			// The base type is taken from the first constant only, and it becomes the
			// description's type class.
			IEnumType2 enumType = vars[0].Type as IEnumType2;
			if (enumType?.BaseType == null)
			{
				_iecLmProxy.ThrowLmErrorException(Strings.ErrorInDeclaration);
				return;
			}
			
			EnumVarDescription enumVarDescr = new EnumVarDescription(name, typeSign.OrgName, path, enumType.BaseType.Class);
			varDescColl.Add(enumVarDescr);
			
			IntegerUnion iu = new IntegerUnion();
			// The counter for constants without an explicit value starts at 0.
			iu.m_long = 0;
			
			// determine values assigned to enum constants
			foreach (IVariable var in vars)
			{
				_iecLmProxy.LocalScopeFor(null, var);
				
				// look for assigned value, otherwise get the current one
				long val;
				// An explicit initial value resets the counter, and later constants without one
				// continue from it, so constants A, B := 5 and C get 0, 5 and 6.
				if (var.Initial != null)
				{
					val = _iecLmProxy.GetIntLiteral(var.Initial);
					iu.m_long = val + 1;
				}
				else
				{
					val = iu.m_long;
					iu.m_long = val + 1;
				}
				enumVarDescr.AddValue(var.OrgName, val);
				_iecLmProxy.ParentScope();
			}
		}

		private void DescriptionsForArrayAccesses(BranchVarDescription arrayDescr, IArrayType arrtype, string varName, string path)
		{
			IList<string> arrayComponentAccesses;
			// If the proxy cannot list the element accesses, the array node stays without
			// children.
			if (!_iecLmProxy.FlatListOfArrayComponentAccesses(arrtype, out arrayComponentAccesses))
			{
				return;
			}
			// Every element is described under the array's own name, with the access text appended
			// in brackets, so path a and access text s give a[s]; elements of user types recurse
			// into member nodes.
			for (int i = 0; i < arrayComponentAccesses.Count; i++)
			{
				// get descriptions for array components (i.e. "arraycomp_1",...,"arraycomp_n")
				CreateVarDescription(varName, path + "[" + arrayComponentAccesses[i] + "]", arrtype.Base, arrayDescr.ElementAccesses);
			}
		}

		private void CreateScalarVarDescription(string name, string fullPath, IType type, ICollection<VarDescription> descrColl)
		{
			VarDescription varDescr = new VarDescription(name, fullPath, type.Class);

			// Only strings get a size, and a size of 0 or less is reported as a declaration error
			// before the description is added.
			if (_iecLmProxy.IsString(type))
			{
				varDescr.Size = _iecLmProxy.SizeOf(type);
				if (varDescr.Size <= 0)
				{
					_iecLmProxy.ThrowLmErrorException(Strings.ErrorInDeclaration);
				}
			}
			descrColl.Add(varDescr);
		}

		private readonly IecSymbolSet _iecSymbolSet;
		private readonly IecPrecompileLanguageModelProxy _iecLmProxy;
		private readonly ILanguageModelBuilder _lmb;
		/// <summary>
		/// Top-level descriptions, in the order of the symbol set items.
		/// </summary>
		private readonly LList<VarDescription> _varDescriptions = new LList<VarDescription>();
	}
}
