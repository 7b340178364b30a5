/*
 * Tests TimeGuard against a replaced SystemTime clock, and Ensure.ArgumentNotNull in its
 * name-string and lambda forms for null and non-null values.
 */
using System;
using Hardcodet.Commons;
using Hardcodet.Commons.Diagnostics;
using Xunit;

public class CommonsTests
{
    [Fact]
    public void TimeGuardReportsMillisecondsFromSystemTime()
    {
        DateTime start = new DateTime(2026, 1, 1);
        Func<DateTime> clock = SystemTime.Now;
        double reported = 0;
        try
        {
            SystemTime.Now = () => start;
            TimeGuard guard = new TimeGuard(ms => reported = ms);
            // Moving the clock 1.5 seconds between construction and Dispose should make the guard
            // report 1500 ms.
            SystemTime.Now = () => start.AddSeconds(1.5);
            guard.Dispose();
        }
        finally
        {
            // Restoring the shared clock in finally keeps a failing assertion from leaving the
            // fake time in place for other tests.
            SystemTime.Now = clock;
        }
        Assert.Equal(1500.0, reported);
        Assert.Throws<ArgumentNullException>(() => new TimeGuard(null));
    }

    [Fact]
    public void EnsureArgumentNotNullNamesTheArgument()
    {
        string name = null;
        Assert.Equal("name", Assert.Throws<ArgumentNullException>(() => Ensure.ArgumentNotNull(name, "name")).ParamName);
        Assert.Equal("name", Assert.Throws<ArgumentNullException>(() => Ensure.ArgumentNotNull(() => name)).ParamName);
        name = "value";
        // Non-null values must pass both forms without throwing.
        Ensure.ArgumentNotNull(name, "name");
        Ensure.ArgumentNotNull(() => name);
    }
}
