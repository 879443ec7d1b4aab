using System;
using System.Diagnostics;

namespace ELREVIA.IecSymbolPublishing
{
    /// <summary>
    /// Wrapper class for constructing a type T lazily on a user-defined factory functor.
    /// </summary>
    /// <typeparam name="T">Type to be wrapped/ constructed.</typeparam>
    /// <remarks>
    /// This class can be used if it has to be ensured that an object is only constructed once
    /// on demand.
    /// 
    /// This class differs from <see cref="System.Lazy{T}"/> as it enables to reset the underlying
    /// type member.
    /// </remarks>
    public class ResettableLazy<T> where T : class
    {
        public ResettableLazy(Func<T> factory)
        {
            _Factory = factory;
        }

        /// <summary>
        /// Get the wrapped type.
        /// </summary>
        /// <remarks>Setting of this member is not possible, but it can be reset.</remarks>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public T Value
        {
            get
            {
                // The factory runs only while no value is cached; a null result throws and leaves
                // the cache empty, so the next access calls the factory again.
                return _Value ?? (_Value = _Factory() ?? throw new InvalidOperationException());
            }
        }

        /// <summary>
        /// Delete the wrapped object.
        /// </summary>
        /// <remarks>
        /// When called, calling the <see cref="Value"/> get accessor afterwards
        /// will lead to reinvocation of the user-define factory function, thus resulting a new
        /// instance of type T.
        /// </remarks>
        public void Reset()
        {
            // The next access of Value calls the factory again and caches a new instance.
            _Value = null;
        }

        private readonly Func<T> _Factory;
        private T _Value;
    }
}
