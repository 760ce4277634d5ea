/*
 * Holds the filter, schedule and app options bound by the UI and turns them into the gamma filter
 * applied to the screens. Each observable field gets a generated property whose change hook
 * reapplies the effective filter and saves a full settings snapshot, so each edit takes effect and
 * persists at once. The night values apply while the schedule is enabled and the clock is inside
 * the night window; otherwise the daytime values apply, and a one-minute ScheduleService re-checks
 * this. ApplyLoadedSettings must run after construction to load values and start the schedule.
 */
using System;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EyeGuard.Helpers;
using EyeGuard.Models;
using EyeGuard.Services;
using EyeGuard.Settings;

namespace EyeGuard.ViewModels;

public partial class MainViewModel : ObservableObject
{
    private readonly JsonSettingsStore _store;
    private readonly ScreenFilterService _filter;
    private readonly ScheduleService _schedule;

    [ObservableProperty] private double _blueLightIntensity;
    [ObservableProperty] private double _colorTemperatureWarmth;
    [ObservableProperty] private bool _scheduleEnabled;
    [ObservableProperty] private double _brightnessDimmer = 100;
    [ObservableProperty] private string _scheduleNightStartText = "18:00";
    [ObservableProperty] private string _scheduleNightEndText = "00:00";
    [ObservableProperty] private double _scheduleNightBlueLight = 60;
    [ObservableProperty] private double _scheduleNightBrightness = 55;
    [ObservableProperty] private double _scheduleNightWarmth = 40;
    [ObservableProperty] private bool _startWithWindows;
    [ObservableProperty] private bool _minimizeToTrayOnClose = true;
    [ObservableProperty] private bool _isDarkMode = true;

    /// <summary>
    /// Set by the window host; ShowMainWindow does nothing while it is null.
    /// </summary>
    public Action? BringMainWindowToFront { get; set; }

    public MainViewModel(JsonSettingsStore store, ScreenFilterService filter)
    {
        _store = store ?? throw new ArgumentNullException(nameof(store));
        _filter = filter ?? throw new ArgumentNullException(nameof(filter));
        // The timer is created here but starts only in ApplyLoadedSettings.
        _schedule = new ScheduleService(OnScheduleTick);
    }

    public void ApplyLoadedSettings(AppSettings s)
    {
        // Each assignment that changes a value runs its change hook, which reapplies the filter
        // and saves, so loading also rewrites the settings file.
        BlueLightIntensity = s.BlueLightIntensity;
        BrightnessDimmer = s.BrightnessDimmer;
        ColorTemperatureWarmth = s.ColorTemperatureWarmth;
        ScheduleEnabled = s.ScheduleEnabled;
        ScheduleNightStartText = FormatTime(s.ScheduleNightStart);
        ScheduleNightEndText = FormatTime(s.ScheduleNightEnd);
        ScheduleNightBlueLight = s.ScheduleNightBlueLight;
        ScheduleNightBrightness = s.ScheduleNightBrightness;
        ScheduleNightWarmth = s.ScheduleNightWarmth;
        StartWithWindows = s.StartWithWindows;
        MinimizeToTrayOnClose = s.MinimizeToTrayOnClose;
        ThemeManager.ApplyTheme(isDarkMode: true);

        // The hook runs only when the value changes, so this check also syncs the startup setting
        // when the loaded flag equals the old property value but differs from StartupHelper's
        // reported state.
        if (StartWithWindows != StartupHelper.IsStartWithWindowsEnabled())
        {
            StartupHelper.SetStartWithWindows(StartWithWindows);
        }

        // Start already runs the tick once, which applies the filter.
        _schedule.Start();
        ApplyEffectiveFilter();
    }

    private static string FormatTime(TimeSpan t)
    {
        // Anchoring to midnight lets the span use DateTime's HH:mm format; a span of a day or more
        // wraps, e.g. 25:30 shows as 01:30. The invariant culture keeps the colon that TryParseTime
        // splits on.
        var dt = DateTime.Today.Add(t);
        return dt.ToString("HH:mm", CultureInfo.InvariantCulture);
    }

    private void OnScheduleTick()
    {
        ApplyEffectiveFilter();
    }

    public void ApplyEffectiveFilter()
    {
        // Unparsable times fall back to 22:00–07:00, not to the 18:00–00:00 field defaults. With
        // 18:00–00:00, start is not below end, so the wrap test is used: 23:30 counts as night and
        // 00:00 as day.
        if (!TryParseTime(ScheduleNightStartText, out TimeSpan nightStart))
        {
            nightStart = new TimeSpan(22, 0, 0);
        }

        if (!TryParseTime(ScheduleNightEndText, out TimeSpan nightEnd))
        {
            nightEnd = new TimeSpan(7, 0, 0);
        }

        DateTime now = DateTime.Now;
        if (ScheduleEnabled && ScheduleService.IsInNightWindow(now, nightStart, nightEnd))
        {
            _filter.Apply(ScheduleNightBlueLight, ScheduleNightBrightness, ScheduleNightWarmth);
        }
        else
        {
            _filter.Apply(BlueLightIntensity, BrightnessDimmer, ColorTemperatureWarmth);
        }
    }

    private static bool TryParseTime(string? text, out TimeSpan time)
    {
        time = default;
        if (string.IsNullOrWhiteSpace(text))
        {
            return false;
        }

        // Exactly one colon is required, with hours 0–23 and minutes 0–59; single digits are
        // accepted, so 7:5 parses as 07:05, while 24:00 and 18:00:00 fail.
        string[] parts = text.Trim().Split(':');
        if (parts.Length != 2)
        {
            return false;
        }

        if (!int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.CurrentCulture, out int h))
        {
            return false;
        }

        if (!int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.CurrentCulture, out int m))
        {
            return false;
        }

        if (h is < 0 or > 23 || m is < 0 or > 59)
        {
            return false;
        }

        time = new TimeSpan(h, m, 0);
        return true;
    }

    public void SaveSettingsSnapshot()
    {
        // Invalid text is stored as the same fallback times that ApplyEffectiveFilter uses, so a
        // half-typed time is saved as 22:00 or 07:00.
        if (!TryParseTime(ScheduleNightStartText, out TimeSpan nightStart))
        {
            nightStart = new TimeSpan(22, 0, 0);
        }

        if (!TryParseTime(ScheduleNightEndText, out TimeSpan nightEnd))
        {
            nightEnd = new TimeSpan(7, 0, 0);
        }

        var s = new AppSettings
        {
            BlueLightIntensity = BlueLightIntensity,
            BrightnessDimmer = BrightnessDimmer,
            ColorTemperatureWarmth = ColorTemperatureWarmth,
            ScheduleEnabled = ScheduleEnabled,
            ScheduleNightStart = nightStart,
            ScheduleNightEnd = nightEnd,
            ScheduleNightBlueLight = ScheduleNightBlueLight,
            ScheduleNightBrightness = ScheduleNightBrightness,
            ScheduleNightWarmth = ScheduleNightWarmth,
            StartWithWindows = StartWithWindows,
            MinimizeToTrayOnClose = MinimizeToTrayOnClose,
            IsDarkMode = IsDarkMode
        };
        _store.Save(s);
    }

    [RelayCommand]
    private void ShowMainWindow()
    {
        BringMainWindowToFront?.Invoke();
    }

    [RelayCommand]
    private void ExitApplication()
    {
        App.ShutdownRequested = true;
        System.Windows.Application.Current.Shutdown();
    }

    /// <summary>
    /// The three daytime hooks run the same pair of calls; ApplyEffectiveFilter uses these values
    /// only outside the night window or while the schedule is off.
    /// </summary>
    partial void OnBlueLightIntensityChanged(double value)
    {
        ApplyEffectiveFilter();
        SaveSettingsSnapshot();
    }

    partial void OnBrightnessDimmerChanged(double value)
    {
        ApplyEffectiveFilter();
        SaveSettingsSnapshot();
    }

    partial void OnColorTemperatureWarmthChanged(double value)
    {
        ApplyEffectiveFilter();
        SaveSettingsSnapshot();
    }

    partial void OnScheduleEnabledChanged(bool value)
    {
        // Enabling the schedule replaces unparsable times with 18:00 and 00:00; those assignments
        // run their own hooks, so the filter is applied and saved again before the final calls
        // below.
        if (value)
        {
            bool validStart = !string.IsNullOrWhiteSpace(ScheduleNightStartText)
                              && TryParseTime(ScheduleNightStartText, out _);
            bool validEnd = !string.IsNullOrWhiteSpace(ScheduleNightEndText)
                            && TryParseTime(ScheduleNightEndText, out _);
            if (!validStart)
            {
                ScheduleNightStartText = "18:00";
            }

            if (!validEnd)
            {
                ScheduleNightEndText = "00:00";
            }
        }

        ApplyEffectiveFilter();
        SaveSettingsSnapshot();
    }

    partial void OnScheduleNightStartTextChanged(string value)
    {
        ApplyEffectiveFilter();
        SaveSettingsSnapshot();
    }

    partial void OnScheduleNightEndTextChanged(string value)
    {
        ApplyEffectiveFilter();
        SaveSettingsSnapshot();
    }

    partial void OnScheduleNightBlueLightChanged(double value)
    {
        ApplyEffectiveFilter();
        SaveSettingsSnapshot();
    }

    partial void OnScheduleNightBrightnessChanged(double value)
    {
        ApplyEffectiveFilter();
        SaveSettingsSnapshot();
    }

    partial void OnScheduleNightWarmthChanged(double value)
    {
        ApplyEffectiveFilter();
        SaveSettingsSnapshot();
    }

    partial void OnStartWithWindowsChanged(bool value)
    {
        // Unlike the other hooks, this one updates the system startup setting and leaves the
        // filter alone.
        StartupHelper.SetStartWithWindows(value);
        SaveSettingsSnapshot();
    }

    partial void OnMinimizeToTrayOnCloseChanged(bool value)
    {
        // Only persisted; this option does not affect the filter.
        SaveSettingsSnapshot();
    }
}
