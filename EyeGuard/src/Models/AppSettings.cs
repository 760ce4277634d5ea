using System;

namespace EyeGuard.Models;

/// <summary>
/// The settings saved to settings.json; the defaults match MainViewModel's, since a first run
/// saves and loads them.
/// </summary>
public sealed class AppSettings
{
    public double BlueLightIntensity { get; set; }
    public double BrightnessDimmer { get; set; } = 100;
    public double ColorTemperatureWarmth { get; set; }
    public bool ScheduleEnabled { get; set; }
    public TimeSpan ScheduleNightStart { get; set; } = new(18, 0, 0);
    public TimeSpan ScheduleNightEnd { get; set; } = TimeSpan.Zero;
    public double ScheduleNightBlueLight { get; set; } = 60;
    public double ScheduleNightBrightness { get; set; } = 55;
    public double ScheduleNightWarmth { get; set; } = 40;
    public bool StartWithWindows { get; set; }
    public bool MinimizeToTrayOnClose { get; set; } = true;
    public bool IsDarkMode { get; set; } = true;
}
