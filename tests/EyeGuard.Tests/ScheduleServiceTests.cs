/*
 * Checks ScheduleService.IsInNightWindow on whole-hour windows. The start is inside and the end
 * outside, a start later than the end wraps past midnight, and equal start and end cover the whole
 * day.
 */
using System;
using EyeGuard.Services;
using Xunit;

namespace EyeGuard.Tests;

public sealed class ScheduleServiceTests
{
    /// <summary>
    /// The date is fixed, so only the time of day and the window's hours vary.
    /// </summary>
    private static bool IsNight(int hour, int minute, int startHour, int endHour) =>
        ScheduleService.IsInNightWindow(new DateTime(2026, 1, 1, hour, minute, 0),
            TimeSpan.FromHours(startHour), TimeSpan.FromHours(endHour));

    [Theory]
    [InlineData(13, 0, true)]
    [InlineData(12, 59, false)]
    [InlineData(17, 0, false)]
    public void WindowWithinOneDayIncludesStartAndExcludesEnd(int hour, int minute, bool expected) =>
        Assert.Equal(expected, IsNight(hour, minute, 13, 17));

    [Theory]
    [InlineData(23, 0, true)]
    [InlineData(6, 59, true)]
    [InlineData(7, 0, false)]
    [InlineData(12, 0, false)]
    public void WindowWrapsPastMidnight(int hour, int minute, bool expected) =>
        Assert.Equal(expected, IsNight(hour, minute, 22, 7));

    [Fact]
    public void EqualStartAndEndIsNightAllDay()
    {
        Assert.True(IsNight(18, 0, 18, 18));
        Assert.True(IsNight(3, 0, 18, 18));
    }
}
