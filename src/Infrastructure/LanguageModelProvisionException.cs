/*
 * Exception that carries a hint text in Hint, kept apart from the base message, which is passed as
 * empty.
 */
using System;

namespace ELREVIA.IecSymbolPublishing.Infrastructure
{
    internal class LanguageModelProvisionException : ApplicationException
    {
        internal LanguageModelProvisionException(string stHint)
            : base(string.Empty)
        {
            Hint = stHint;
        }

        internal string Hint { get; private set; }
    }
}
