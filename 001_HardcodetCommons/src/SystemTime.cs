using System;


namespace Hardcodet.Commons
{
    /// <summary>
    /// The clock that time-based helpers such as TimeGuard read. A caller or a test may replace it.
    /// </summary>
    public static class SystemTime
    {
        /// <summary>
        /// Returns the current time; <see cref="DateTime.Now"/> unless set otherwise.
        /// </summary>
        public static Func<DateTime> Now = () => DateTime.Now;
    }
}
