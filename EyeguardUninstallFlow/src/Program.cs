/*
 * Starts a WPF application whose only window is the uninstall confirmation.
 */
using EyeguardUninstallFlow.Models;
using System;
using System.Windows;

namespace EyeguardUninstallFlow
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            new Application().Run(new UninstallConfirmWindow(UninstallReason.UserRequested));
        }
    }
}
