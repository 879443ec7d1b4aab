// Stand-in for the host API namespace `_3S.ElreVia.Core.Implementation.Commands`, declared from the plug-in's calls.
using System;

namespace _3S.ElreVia.Core.Implementation.Commands
{
    public class BatchTooFewArgumentsException : Exception
    {
        public BatchTooFewArgumentsException(string[] batchCommand, int nActual, int nExpected)
            : base(string.Format("Too few arguments for '{0}': {1} given, at least {2} expected.", string.Join(" ", batchCommand), nActual, nExpected))
        {
        }
    }

    public class BatchTooManyArgumentsException : Exception
    {
        public BatchTooManyArgumentsException(string[] batchCommand, int nActual, int nExpected)
            : base(string.Format("Too many arguments for '{0}': {1} given, at most {2} expected.", string.Join(" ", batchCommand), nActual, nExpected))
        {
        }
    }
}
