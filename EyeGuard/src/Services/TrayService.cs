using System.Drawing;
using System.Windows;
using EyeGuard.ViewModels;
using H.NotifyIcon;

namespace EyeGuard.Services;

/// <summary>
/// Completes the tray icon declared in MainWindow.xaml; its Open and Exit menu items are wired there.
/// </summary>
public static class TrayService
{
    public static void Attach(TaskbarIcon trayIcon, Window window)
    {
        // No icon art ships, so the tray shows a system icon.
        trayIcon.Icon = SystemIcons.Application;
        trayIcon.ToolTipText = "iGuard";
        if (window.DataContext is MainViewModel vm)
        {
            trayIcon.DoubleClickCommand = vm.ShowMainWindowCommand;
        }
    }
}
