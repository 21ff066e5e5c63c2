// Stand-in for Actions of the maker's Enterprise.Common library.
using System;

namespace Enterprise.Common
{
    public static class Actions
    {
        public static readonly Action DoNothing = () => { };
    }
}
