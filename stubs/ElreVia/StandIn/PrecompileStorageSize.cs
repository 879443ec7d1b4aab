// Stand-in for the host: storage sizes of types, laid out with natural alignment.
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.LanguageModelManager.InternalInterfaces;

namespace _3S.ElreVia.StandIn
{
    // Each member at a multiple of its alignment (scalars: their size), the total padded to the largest one.
    internal static class StorageSize
    {
        // Size in bytes; user-defined names are looked up in the given set when the type does not know
        // its signature (types the plug-in builds itself).
        public static int Of(ICompiledType type, PrecompileSet set)
        {
            return Layout(type, set, new HashSet<PrecompileSignature>()).Size;
        }

        public static int OfSignature(PrecompileSignature signature)
        {
            return LayoutOf(signature, new HashSet<PrecompileSignature>()).Size;
        }

        // The offset of each member of a structure or function block in its instance (its bases' members first).
        public static Dictionary<PrecompileVariable, int> MemberOffsets(PrecompileSignature signature)
        {
            var offsets = new Dictionary<PrecompileVariable, int>();
            LayoutOf(signature, new HashSet<PrecompileSignature>(), offsets);
            return offsets;
        }

        private struct SizeAndAlignment
        {
            public SizeAndAlignment(int size, int alignment)
            {
                Size = size;
                Alignment = Math.Max(1, alignment);
            }

            public int Size;
            public int Alignment;
        }

        private static SizeAndAlignment Scalar(int size)
        {
            return new SizeAndAlignment(size, size);
        }

        private static SizeAndAlignment Layout(IType type, PrecompileSet set, HashSet<PrecompileSignature> open)
        {
            switch (type)
            {
                case null:
                    return new SizeAndAlignment(0, 1);
                case StringType stringType:
                    return stringType.IsWide ? new SizeAndAlignment(2 * (stringType.Characters + 1), 2) : new SizeAndAlignment(stringType.Characters + 1, 1);
                case IArrayType arrayType:
                    SizeAndAlignment element = Layout(arrayType.Base, set, open);
                    long count = 1;
                    foreach (IArrayDimension dimension in arrayType.Dimensions)
                    {
                        long lower = (dimension.LowerBorder as _IExpression)?.Literal(null)?.SignedLong ?? 0;
                        long upper = (dimension.UpperBorder as _IExpression)?.Literal(null)?.SignedLong ?? lower - 1;
                        count *= Math.Max(0, upper - lower + 1);
                    }
                    return new SizeAndAlignment((int)(element.Size * count), element.Alignment);
                case IEnumType2 enumType:
                    return Layout(enumType.BaseType, set, open);
                case ISubrangeType2 subrangeType:
                    return Layout(subrangeType.BaseType, set, open);
                case PointerType _:
                    return Scalar(set?.PointerSize ?? 4);
                case IUserdefType2 userdefType:
                    PrecompileSignature signature = PrecompileSet.SignatureOfType(userdefType, set);
                    return signature == null ? new SizeAndAlignment(0, 1) : LayoutOf(signature, open);
            }
            if (type is ICompiledType && !(type is LanguageModelType))
            {
                // A type of another implementation: read it from its IEC text.
                return Layout(TypeParser.Parse(type.ToString()), set, open);
            }
            return Scalar(ElementarySize(type.Class));
        }

        // {attribute 'pack_mode' := 'n'} caps the alignment of the members at n bytes.
        private static SizeAndAlignment LayoutOf(PrecompileSignature signature, HashSet<PrecompileSignature> open, Dictionary<PrecompileVariable, int> offsets = null)
        {
            if (!open.Add(signature))
            {
                return new SizeAndAlignment(0, 1);
            }
            try
            {
                if (signature.GetFlag(SignatureFlag.Enum))
                {
                    // An enumeration is stored as its base type.
                    return Layout((signature.AllVariables.FirstOrDefault()?.Type as IEnumType2)?.BaseType, signature.Set, open);
                }
                if (signature.POUType == Operator.tokFUNCTION)
                {
                    return new SizeAndAlignment(0, 1);
                }
                IEnumerable<PrecompileVariable> members = signature.Set.WithBases(signature).SelectMany(declaring => declaring.AllVariables).Cast<PrecompileVariable>();
                int offset = 0;
                int alignment = 1;
                int pack = signature.Attributes.TryGetValue("pack_mode", out string stPack) && int.TryParse(stPack, out int nPack) && nPack > 0 ? nPack : int.MaxValue;
                foreach (PrecompileVariable member in members.Where(member => !member.HasFlag(VarFlag.VAR_TEMP | VarFlag.VAR_STAT)))
                {
                    // VAR_IN_OUT holds a reference to the caller's variable.
                    SizeAndAlignment layout = member.HasFlag(VarFlag.VAR_IN_OUT) ? Scalar(signature.Set.PointerSize) : Layout(member.Type, signature.Set, open);
                    int memberAlignment = Math.Min(layout.Alignment, pack);
                    offset = Align(offset, memberAlignment);
                    if (offsets != null)
                    {
                        offsets[member] = offset;
                    }
                    offset += layout.Size;
                    alignment = Math.Max(alignment, memberAlignment);
                }
                return new SizeAndAlignment(Align(offset, alignment), alignment);
            }
            finally
            {
                open.Remove(signature);
            }
        }

        private static int Align(int offset, int alignment)
        {
            return (offset + alignment - 1) / alignment * alignment;
        }

        private static int ElementarySize(TypeClass typeClass)
        {
            switch (typeClass)
            {
                case TypeClass.BOOL:
                case TypeClass.BYTE:
                case TypeClass.SINT:
                case TypeClass.USINT:
                    return 1;
                case TypeClass.WORD:
                case TypeClass.INT:
                case TypeClass.UINT:
                    return 2;
                case TypeClass.DWORD:
                case TypeClass.DINT:
                case TypeClass.UDINT:
                case TypeClass.REAL:
                case TypeClass.TIME:
                case TypeClass.DATE:
                case TypeClass.DT:
                case TypeClass.TOD:
                    return 4;
                case TypeClass.LWORD:
                case TypeClass.LINT:
                case TypeClass.ULINT:
                case TypeClass.LREAL:
                case TypeClass.LTIME:
                    return 8;
                default:
                    return 0;
            }
        }
    }
}
