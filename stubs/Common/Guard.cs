// Stand-in for Guard of the maker's Enterprise.Common library.
using System;

namespace Enterprise.Common
{
    public static class Guard
    {
        public static void CheckTrue(bool condition, string message)
        {
            if (!condition)
            {
                throw new InvalidOperationException(message);
            }
        }

        public static void CheckTrue<T>(bool condition, Func<T> exceptionFactory) where T : Exception
        {
            if (!condition)
            {
                throw exceptionFactory();
            }
        }

        public static void CheckFalse<T>(bool condition, Func<T> exceptionFactory) where T : Exception
        {
            CheckTrue(!condition, exceptionFactory);
        }

        public static void CheckNotNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }
}
