using System;


namespace Hardcodet.Commons.Diagnostics
{
    /// <summary>
    /// Measures elapsed time from construction until Dispose, so a using block reports how long its
    /// body took. Each Dispose call reports again from the same start time.
    /// </summary>
    public class TimeGuard : IDisposable
    {
        /// <summary>
        /// The action that is performed when the stopwatch is stopped.
        /// It gets passed the timespan that the evalution took.
        /// </summary>
        private readonly Action<double> action;

        /// <summary>
        /// Stores the time when we have been constructed.
        /// </summary>
        private readonly DateTime startTime;

        /// <summary>
        /// Creates a new <see cref="TimeGuard"/>. It automatically starts when constructed.
        /// </summary>
        public TimeGuard(Action<double> setDelta)
        {
            // Rejecting null here keeps Dispose from failing later at the end of the timed block.
            if (setDelta == null)
                throw new ArgumentNullException("setDelta");

            this.action = setDelta;
            startTime = SystemTime.Now();
        }

        public void Dispose()
        {
            DateTime endTime = SystemTime.Now();
            // The callback receives fractional milliseconds, e.g. a 1.5 second span gives 1500.0.
            action(endTime.Subtract(startTime).TotalMilliseconds);
        }
    }
}
