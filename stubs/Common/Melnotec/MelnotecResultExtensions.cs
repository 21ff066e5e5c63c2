// Stand-in for the MelnotecResult extensions of the maker's Enterprise.Common library.
namespace Enterprise.Common.Melnotec
{
    public static class MelnotecResultExtensions
    {
        public static bool IsErroneous(this MelnotecResult result)
        {
            return result == MelnotecResult.FatalError || result == MelnotecResult.ThreateningError || result == MelnotecResult.Interrupted;
        }
    }
}
