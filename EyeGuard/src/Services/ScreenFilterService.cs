using System;

namespace EyeGuard.Services;

/// <summary>
/// Maps discrete UI percentages to gamma ramp parameters.
/// </summary>
public sealed class ScreenFilterService
{
    private readonly GammaRampService _gamma;

    public ScreenFilterService(GammaRampService gamma)
    {
        _gamma = gamma ?? throw new ArgumentNullException(nameof(gamma));
    }

    /// <summary>
    /// Percentages 0..100: blue light reduction, brightness, warmth.
    /// </summary>
    public void Apply(double blueLightPercent, double brightnessPercent, double warmthPercent)
    {
        double bl = Clamp100(blueLightPercent) / 100.0;
        double br = Clamp100(brightnessPercent) / 100.0;
        double wm = Clamp100(warmthPercent) / 100.0;
        _gamma.ApplyAllMonitors(bl, br, wm);
    }

    public void ResetToDefault()
    {
        _gamma.ResetToLinear();
    }

    private static double Clamp100(double v) => v < 0 ? 0 : (v > 100 ? 100 : v);
}
