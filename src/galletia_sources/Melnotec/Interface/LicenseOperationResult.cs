/*
 * Result of a license operation: a result code and, optionally, the days until expiration. The day
 * count is clamped to the range 1 to 127.
 */
using System;
using Enterprise.Common;

namespace Enterprise.Melnotec.Interface
{
    public sealed class LicenseOperationResult
    {
        private const int MaximumDaysTillExpirationToReturn = 127;
        private const int MinimumDaysTillExpirationToReturn = 1;

        /// <summary>
        /// With this constructor DayTillExpiration keeps its default of 0, which the clamping
        /// constructor can never produce.
        /// </summary>
        public LicenseOperationResult(LicenseOperationResultCode resultCode)
        {
            ResultCode = resultCode;
        }

        public LicenseOperationResult(LicenseOperationResultCode resultCode, int daysTillExpiration)
            : this(resultCode)
        {
            DayTillExpiration = AdjustDaysTillExpiration(daysTillExpiration);
        }

        public LicenseOperationResultCode ResultCode { get; private set; }

        public int DayTillExpiration { get; private set; }

        private static int AdjustDaysTillExpiration(int daysTillExpiration)
        {
            // Negative input fails the guard; zero is allowed but is then raised to the minimum.
            Guard.CheckTrue(daysTillExpiration >= 0, "daysTillExpiration >= 0");

            // Caps the value, then raises it to at least 1. For example, 200 becomes 127, 30 stays
            // 30, and 0 becomes 1.
            int maximum = Math.Min(daysTillExpiration, MaximumDaysTillExpirationToReturn);
            return Math.Max(maximum, MinimumDaysTillExpirationToReturn);
        }
    }
}
