// Stand-in for the string algorithms of the maker's Enterprise.Common library.
using System;

namespace Enterprise.Common.ExtensionAlgorithms
{
    public static class StringAlgorithms
    {
        public static bool EqualsIgnoreCase(this string value, string other)
        {
            return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
        }
    }
}
