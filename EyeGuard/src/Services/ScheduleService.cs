/*
 * Runs a caller's callback once at Start and then every minute on the WPF dispatcher. It also
 * offers a static test for whether a time of day lies in a night window that may wrap past
 * midnight.
 */
using System;
using System.Windows.Threading;

namespace EyeGuard.Services;

public sealed class ScheduleService : IDisposable
{
    private readonly DispatcherTimer _timer;
    private readonly Action _onTick;

    public ScheduleService(Action onTick)
    {
        _onTick = onTick ?? throw new ArgumentNullException(nameof(onTick));
        _timer = new DispatcherTimer { Interval = TimeSpan.FromMinutes(1) };
        _timer.Tick += (_, _) => _onTick();
    }

    public void Start()
    {
        _timer.Start();
        _onTick();
    }

    public void Stop()
    {
        _timer.Stop();
    }

    public void Dispose()
    {
        _timer.Stop();
    }

    /// <summary>
    /// True when <paramref name="nowLocal"/> falls inside [nightStart, nightEnd), including wraparound midnight.
    /// </summary>
    public static bool IsInNightWindow(DateTime nowLocal, TimeSpan nightStart, TimeSpan nightEnd)
    {
        TimeSpan t = nowLocal.TimeOfDay;
        // When start equals end, the wrap branch is used and returns true at any time. For
        // 22:00–07:00, 23:00 and 06:59 are inside and 07:00 is not.
        if (nightStart < nightEnd)
        {
            return t >= nightStart && t < nightEnd;
        }

        return t >= nightStart || t < nightEnd;
    }
}
