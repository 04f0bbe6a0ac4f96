/*
 * Checks that CountdownTime splits a count of seconds into days, hours, minutes and seconds and
 * keeps the same span as ticks.
 */
using Xunit;

public class CountdownTimeTests
{
    [Fact]
    public void SetTimerFromSecsSplitsIntoDaysHoursMinutesAndSeconds()
    {
        CountdownTime timer = new CountdownTime();
        // 93784 s is 86400 + 7200 + 180 + 4, so one day, two hours, three minutes and four
        // seconds.
        timer.setTimerFromSecs(93784);
        Assert.Equal((1, 2, 3, 4), (timer.days, timer.hours, timer.minutes, timer.secs));
        Assert.Equal(93784L * System.TimeSpan.TicksPerSecond, timer.Ticks);
    }
}
