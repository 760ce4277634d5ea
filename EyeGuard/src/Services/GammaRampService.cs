/*
 * Builds one 256-entry red, green and blue gamma ramp from blue-light, brightness and warmth
 * levels in 0..1 and writes it to each screen's display device through GDI. ApplyAllMonitors
 * computes the ramp once, then for each screen opens a device context, applies the ramp and
 * deletes the context. ResetToLinear reapplies the neutral levels, and Dispose calls it once.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace EyeGuard.Services;

/// <summary>
/// Applies per-monitor gamma ramps to simulate blue light reduction and warmth.
/// </summary>
public sealed class GammaRampService : IDisposable
{
    private bool _disposed;

    /// <summary>
    /// Sequential layout with three 256-element arrays matches the block of 3 × 256 WORDs that
    /// SetDeviceGammaRamp reads; BuildRamp fills each array to that size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct RAMP
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public ushort[] Red;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public ushort[] Green;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public ushort[] Blue;
    }

    [DllImport("gdi32.dll", SetLastError = true)]
    private static extern bool SetDeviceGammaRamp(IntPtr hDC, ref RAMP lpRamp);

    [DllImport("gdi32.dll", SetLastError = true)]
    private static extern IntPtr CreateDC(string? lpszDriver, string? lpszDevice, string? lpszOutput, IntPtr lpInitData);

    [DllImport("gdi32.dll", SetLastError = true)]
    private static extern bool DeleteDC(IntPtr hdc);

    /// <summary>
    /// Values are 0..1. Blue light: lower ramp intensity for blue channel as user increases intensity.
    /// </summary>
    public void ApplyAllMonitors(double blueLight01, double brightness01, double warmth01)
    {
        RAMP ramp = BuildRamp(blueLight01, brightness01, warmth01);
        foreach (var screen in Screen.AllScreens)
        {
            IntPtr hDC = IntPtr.Zero;
            try
            {
                // A null driver with the screen's device name opens a context for that one
                // display; if it cannot be opened, that screen is skipped and the rest still get
                // the ramp.
                hDC = CreateDC(null, screen.DeviceName, null, IntPtr.Zero);
                if (hDC == IntPtr.Zero)
                {
                    continue;
                }

                SetDeviceGammaRamp(hDC, ref ramp);
            }
            finally
            {
                if (hDC != IntPtr.Zero)
                {
                    DeleteDC(hDC);
                }
            }
        }
    }

    public void ResetToLinear()
    {
        ApplyAllMonitors(0, 1, 0);
    }

    private static RAMP BuildRamp(double blueLight01, double brightness01, double warmth01)
    {
        double bl = Clamp01(blueLight01);
        double br = Clamp01(brightness01);
        double wm = Clamp01(warmth01);

        if (br < 0.04)
        {
            br = 0.04; // Avoid fully black
        }

        ushort[] r = new ushort[256];
        ushort[] g = new ushort[256];
        ushort[] b = new ushort[256];

        for (int i = 0; i < 256; i++)
        {
            double x = i / 255.0;

            // Warmth raises red by up to 12% and green by 2% and lowers blue by 8%, and blue-light
            // reduction scales blue down to as little as 12%. With warmth 1, red reaches full
            // output near i = 228 (x ≥ 1/1.12) and is clamped above that. With blue light 1 and
            // warmth 0, the top blue entry is 0.12 × 65535 ≈ 7864.
            double vr = x * (1.0 + wm * 0.12);
            double vg = x * (1.0 + wm * 0.02);
            double vb = x * (1.0 - bl * 0.88) * (1.0 - wm * 0.08);

            vr *= br;
            vg *= br;
            vb *= br;

            vr = Clamp01(vr);
            vg = Clamp01(vg);
            vb = Clamp01(vb);

            // Scaling by 65535 maps 0..1 onto the full WORD range, so the levels 0, 1, 0 give a
            // straight line of about i × 257.
            r[i] = (ushort)(vr * ushort.MaxValue);
            g[i] = (ushort)(vg * ushort.MaxValue);
            b[i] = (ushort)(vb * ushort.MaxValue);
        }

        return new RAMP { Red = r, Green = g, Blue = b };
    }

    private static double Clamp01(double v)
    {
        if (v < 0) return 0;
        if (v > 1) return 1;
        return v;
    }

    public void Dispose()
    {
        // The flag turns a second Dispose into a no-op, so the reset runs only once.
        if (_disposed) return;
        ResetToLinear();
        _disposed = true;
    }
}
