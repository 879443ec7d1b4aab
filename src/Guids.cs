/*
 * Holds two fixed GUID constants as static read-only fields shared within the assembly.
 */
using System;

namespace ELREVIA.IecSymbolPublishing
{
    static class Guids
    {
        internal static readonly Guid EDIT_UNDO = new Guid("{9ECCAF22-3293-4165-943E-88C2C40B4A58}");
        internal static readonly Guid EDIT_REDO = new Guid("{871B29A1-9E9F-47f9-A5CE-D56C40976743}");
    }
}
