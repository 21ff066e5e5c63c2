/*
 * Holds three fixed lists of MelnotecResult values, one each for antivirus, antiphishing and wmuf
 * scans. The antivirus and antiphishing lists contain the same seven values in the same order,
 * while the wmuf list holds only Detected and Disinfected.
 */
namespace Enterprise.Melnotec.Interface
{
    using Enterprise.Common;
    using Enterprise.Common.Melnotec;

    public static class MelnotecResultsCollectionExtensions
    {
        public static readonly MelnotecResult[] AntivirusExpectedDetects =
        {
            MelnotecResult.BlstCorrupted,
            MelnotecResult.Detected,
            MelnotecResult.Disinfected,
            MelnotecResult.KnownVirus,
            MelnotecResult.PasswordProtected,
            MelnotecResult.Suspicious,
            MelnotecResult.Undefined,
        };

        public static readonly MelnotecResult[] AntiphishingExpectedDetects =
        {
            MelnotecResult.BlstCorrupted,
            MelnotecResult.Detected,
            MelnotecResult.Disinfected,
            MelnotecResult.KnownVirus,
            MelnotecResult.PasswordProtected,
            MelnotecResult.Suspicious,
            MelnotecResult.Undefined,
        };

        /// <summary>
        /// Narrower than the other two lists: password-protected, suspicious and undefined results
        /// are not in it.
        /// </summary>
        public static readonly MelnotecResult[] WmufExpectedDetects =
        {
            MelnotecResult.Detected,
            MelnotecResult.Disinfected,
        };
    }
}
