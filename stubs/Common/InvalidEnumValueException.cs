// Stand-in for InvalidEnumValueException of the maker's Enterprise.Common library.
using System;

namespace Enterprise.Common
{
    public sealed class InvalidEnumValueException : Exception
    {
        public InvalidEnumValueException(object value)
            : base($"Unexpected value '{value}'.")
        {
        }
    }
}
