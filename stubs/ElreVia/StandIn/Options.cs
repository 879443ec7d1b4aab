// Stand-in for the host: the option storage, kept in memory for the run.
using System;
using System.Collections.Generic;
using _3S.ElreVia.Core.Options;

namespace _3S.ElreVia.StandIn
{
    internal class OptionStorage : IOptionStorage
    {
        // The root keys are the sub keys of this one, by the roots' names.
        private readonly OptionKey _roots = new OptionKey();

        public IOptionKey GetRootKey(OptionRoot root)
        {
            return _roots.CreateSubKey(root.ToString());
        }

        private class OptionKey : IOptionKey
        {
            private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
            private readonly Dictionary<string, OptionKey> _subKeys = new Dictionary<string, OptionKey>();

            // A value that was never set reads as null.
            public object this[string stValueName]
            {
                get => _values.TryGetValue(stValueName, out object value) ? value : null;
                set => _values[stValueName] = value;
            }

            public bool HasValue(string stValueName, Type type)
            {
                return _values.TryGetValue(stValueName, out object value) && type.IsInstanceOfType(value);
            }

            // Opens the sub key, creating it the first time.
            public IOptionKey CreateSubKey(string stName)
            {
                if (!_subKeys.TryGetValue(stName, out OptionKey key))
                {
                    key = new OptionKey();
                    _subKeys[stName] = key;
                }
                return key;
            }
        }
    }
}
