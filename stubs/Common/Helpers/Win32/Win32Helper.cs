// Stand-in for Win32Helper of the maker's Enterprise.Common library.
using System;

namespace Enterprise.Common.Helpers.Win32
{
    public static class Win32Helper
    {
        public static bool IsElevated()
        {
            return Environment.IsPrivilegedProcess;
        }
    }
}
