// Stand-in for the host API namespace `_3S.ElreVia.Core.Options`, declared from the plug-in's calls.
using System;

namespace _3S.ElreVia.Core.Options
{
    public interface IOptionKey
    {
        object this[string stValueName] { get; set; }

        bool HasValue(string stValueName, Type type);

        IOptionKey CreateSubKey(string stName);
    }

    public interface IOptionStorage
    {
        IOptionKey GetRootKey(OptionRoot root);
    }

    public enum OptionRoot
    {
        User,
    }
}
