// Stand-in for NotEmptyAttribute of the maker's Enterprise.Common library: a marker for parameters that must not be empty.
using System;

namespace Enterprise.Common.Aop
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class NotEmptyAttribute : Attribute
    {
    }
}
