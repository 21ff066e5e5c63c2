// Stand-in for ConcurrentAttribute of the maker's Enterprise.Common library: a marker for classes used from several threads.
using System;

namespace Enterprise.Common.Threading
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ConcurrentAttribute : Attribute
    {
    }
}
