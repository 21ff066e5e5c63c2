// Stand-in for ExceptionHandling of the maker's Enterprise.Common library.
using System;
using System.IO;

namespace Enterprise.Common
{
    public static class ExceptionHandling
    {
        private const int SharingViolation = 32;
        private const int LockViolation = 33;
        private const int WouldBlock = 11;

        public static T CriticalExceptionSafeHandle<T>(Func<T> action, Func<Exception, T> handler)
        {
            try
            {
                return action();
            }
            catch (Exception exception) when (!IsCritical(exception))
            {
                return handler(exception);
            }
        }

        public static void CriticalExceptionSafeHandle(Action action, Action<Exception> handler)
        {
            CriticalExceptionSafeHandle<object>(() =>
            {
                action();
                return null;
            },
            exception =>
            {
                handler(exception);
                return null;
            });
        }

        public static T SafeHandleFileBlockedError<T>(Func<T> action, Func<Exception, T> handler)
        {
            try
            {
                return action();
            }
            catch (IOException exception) when (IsFileInUse(exception))
            {
                return handler(exception);
            }
        }

        private static bool IsCritical(Exception exception)
        {
            return exception is OutOfMemoryException || exception is StackOverflowException || exception is AccessViolationException;
        }

        // Windows reports a file in use as a sharing or lock violation, Unix as EWOULDBLOCK of its lock.
        private static bool IsFileInUse(IOException exception)
        {
            int code = exception.HResult & 0xFFFF;
            return code == SharingViolation || code == LockViolation || exception.HResult == WouldBlock;
        }
    }
}
