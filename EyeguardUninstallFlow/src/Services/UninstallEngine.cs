using EyeGuard.Helpers;
using EyeGuard.Services;
using EyeGuard.Settings;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace EyeguardUninstallFlow.Services
{
    /// <summary>
    /// Removes what the EyeGuard program leaves on this computer. Each step is reported before it
    /// runs; a step that fails throws.
    /// </summary>
    public static class UninstallEngine
    {
        public static Task RunUninstallAsync(IProgress<string> progress)
        {
            return Task.Run(() =>
            {
                progress.Report("Closing Eyeguard...");
                foreach (var process in Process.GetProcessesByName("EyeGuard"))
                {
                    using (process)
                    {
                        process.Kill();
                        process.WaitForExit();
                    }
                }

                // A killed EyeGuard cannot restore the colours in its own exit path.
                progress.Report("Restoring screen colours...");
                new GammaRampService().ResetToLinear();

                progress.Report("Removing Eyeguard from Windows startup...");
                StartupHelper.SetStartWithWindows(false);

                progress.Report("Deleting Eyeguard settings...");
                File.Delete(new JsonSettingsStore().FilePath);
            });
        }
    }
}
