/*
 * Holds a helper that wraps a URL in a minimal mail-style message, and the exception that Shell
 * maps to ProductNotReady.
 */
using System;
using Enterprise.Common;

namespace Enterprise.Melnotec
{
    public static class MelnotecUtils
    {
        public static string WrapUrlInMime(string url)
        {
            // The blank line separates the two header lines from the body, which is the URL alone.
            return "From: sender@melnotec" + "\n" + "To: recipient@scanner" + "\n" + "\n" + url;
        }
    }

    public sealed class ProductIsNotReadyException : Exception
    {
        public ProductIsNotReadyException(string message) : base(message)
        {
        }
    }
}
