/*
 * Tests JsonSettingsStore against the real settings file. A missing file is created holding the
 * defaults, saved values come back through a new store, and broken JSON loads as defaults.
 */
using System;
using System.IO;
using EyeGuard.Models;
using EyeGuard.Settings;
using Xunit;

namespace EyeGuard.Tests;

/// <summary>
/// The store writes settings.json beside EyeGuard.dll, the test output folder; each test starts
/// without the file and removes it afterwards.
/// </summary>
public sealed class JsonSettingsStoreTests : IDisposable
{
    private readonly JsonSettingsStore _store = new();

    public JsonSettingsStoreTests() => File.Delete(_store.FilePath);

    public void Dispose() => File.Delete(_store.FilePath);

    [Fact]
    public void FirstLoadWritesAndReturnsTheDefaults()
    {
        AppSettings loaded = _store.Load();

        // The first Load must create the file, not just return defaults in memory.
        Assert.True(File.Exists(_store.FilePath));
        Assert.Equal(100, loaded.BrightnessDimmer);
        Assert.Equal(new TimeSpan(18, 0, 0), loaded.ScheduleNightStart);
        Assert.Equal(TimeSpan.Zero, loaded.ScheduleNightEnd);
        Assert.Equal(60, loaded.ScheduleNightBlueLight);
        Assert.Equal(55, loaded.ScheduleNightBrightness);
        Assert.Equal(40, loaded.ScheduleNightWarmth);
        Assert.True(loaded.MinimizeToTrayOnClose);
        Assert.True(loaded.IsDarkMode);
        // A second store reads the file the first load wrote and still finds the default
        // brightness.
        Assert.Equal(100, new JsonSettingsStore().Load().BrightnessDimmer);
    }

    [Fact]
    public void LoadReturnsWhatSaveWrote()
    {
        _store.Save(new AppSettings
        {
            BlueLightIntensity = 35,
            BrightnessDimmer = 70,
            ScheduleEnabled = true,
            ScheduleNightStart = new TimeSpan(21, 30, 0),
            ScheduleNightEnd = new TimeSpan(6, 15, 0),
            StartWithWindows = true,
            MinimizeToTrayOnClose = false
        });

        // A separate store is used, so the values have to come from the file that _store wrote.
        AppSettings loaded = new JsonSettingsStore().Load();

        Assert.Equal(35, loaded.BlueLightIntensity);
        Assert.Equal(70, loaded.BrightnessDimmer);
        Assert.True(loaded.ScheduleEnabled);
        Assert.Equal(new TimeSpan(21, 30, 0), loaded.ScheduleNightStart);
        Assert.Equal(new TimeSpan(6, 15, 0), loaded.ScheduleNightEnd);
        Assert.True(loaded.StartWithWindows);
        Assert.False(loaded.MinimizeToTrayOnClose);
    }

    [Fact]
    public void UnreadableFileLoadsAsDefaults()
    {
        // Text that is not valid JSON, which Load is expected to turn into defaults rather than an
        // error.
        File.WriteAllText(_store.FilePath, "{ not json");

        AppSettings loaded = _store.Load();

        Assert.Equal(100, loaded.BrightnessDimmer);
        Assert.True(loaded.MinimizeToTrayOnClose);
    }
}
