// Stand-in for CountdownTimer of the maker's Enterprise.Common library.
using System;
using System.Diagnostics;

namespace Enterprise.Common.Threading
{
    public sealed class CountdownTimer
    {
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
        private readonly TimeSpan _duration;

        public CountdownTimer(TimeSpan duration)
        {
            _duration = duration;
        }

        public TimeSpan GetNonNegativeRemainingTime()
        {
            TimeSpan remaining = _duration - _stopwatch.Elapsed;
            return remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
        }
    }
}
