using System;
using System.Globalization;
using System.Reflection;
using EyeGuard.ViewModels;
using Xunit;

namespace EyeGuard.Tests;

/// <summary>
/// The view model can't be built here (its schedule timer needs WPF), so its private static time
/// formatting and parsing are called directly.
/// </summary>
public sealed class MainViewModelTimeTextTests
{
    private static object? Call(string name, object?[] args) =>
        typeof(MainViewModel).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, args);

    [Fact]
    public void LoadedTimeParsesBackWhenTheCultureSeparatesTimeWithoutAColon()
    {
        CultureInfo previous = CultureInfo.CurrentCulture;
        var culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        culture.DateTimeFormat.TimeSeparator = ".";
        CultureInfo.CurrentCulture = culture;
        try
        {
            var text = (string)Call("FormatTime", new object?[] { new TimeSpan(22, 30, 0) })!;
            var args = new object?[] { text, null };

            Assert.Equal("22:30", text);
            Assert.True((bool)Call("TryParseTime", args)!);
            Assert.Equal(new TimeSpan(22, 30, 0), args[1]);
        }
        finally
        {
            CultureInfo.CurrentCulture = previous;
        }
    }
}
