using System;
using System.Windows;
using System.Windows.Threading;
using EyeGuard.Services;
using EyeGuard.Settings;
using EyeGuard.ViewModels;

namespace EyeGuard;

/// <summary>
/// 애플리케이션 라이프사이클 및 리소스 복구 경로 담당.
/// </summary>
public partial class App : Application
{
    private static System.Threading.Mutex? _singleInstanceMutex;

    /// <summary>
    /// The Local\ prefix scopes the mutex to the current session, so each logged-on user can run
    /// one instance.
    /// </summary>
    private static readonly string SingleInstanceMutexName =
        @"Local\VistaShield_SingleInstance_8B3E9C2D-4F1A-4E6B-9D0C-1A2B3C4D5E6F";

    private GammaRampService? _gammaRampService;
    private ScreenFilterService? _screenFilterService;
    private JsonSettingsStore? _settingsStore;

    /// <summary>
    /// 앱을 완전히 종료해야 할 때만 true.
    /// </summary>
    public static bool ShutdownRequested { get; set; }

    protected override void OnStartup(StartupEventArgs e)
    {
        if (!TryAcquireSingleInstanceMutex())
        {
            MessageBox.Show(
                "iGuard가 이미 실행 중입니다.\n작업 표시줄 또는 알림 영역(트레이)에서 기존 창을 확인하세요.",
                "iGuard",
                MessageBoxButton.OK,
                MessageBoxImage.Information);
            Shutdown();
            return;
        }

        // Called only after the single-instance check, so a second instance never raises Startup.
        base.OnStartup(e);

        _settingsStore = new JsonSettingsStore();
        var settings = _settingsStore.Load();

        // 다크 테마를 조기에 적용하여 UI 로딩 중 흰색 배경 노출 방지
        ThemeManager.ApplyTheme(true);

        _gammaRampService = new GammaRampService();
        _screenFilterService = new ScreenFilterService(_gammaRampService);

        var viewModel = new MainViewModel(_settingsStore, _screenFilterService);
        viewModel.ApplyLoadedSettings(settings);

        var mainWindow = new MainWindow { DataContext = viewModel };
        MainWindow = mainWindow;
        mainWindow.Show();
    }

    /// <returns>이번에 새로 만든 Mutex 소유자이면 true. 이미 실행 중이면 false.</returns>
    private static bool TryAcquireSingleInstanceMutex()
    {
        try
        {
            // Requesting initial ownership makes this instance hold the mutex at once; createdNew
            // false means another instance made it, so it is disposed without release.
            _singleInstanceMutex = new System.Threading.Mutex(true, SingleInstanceMutexName, out var createdNew);
            if (!createdNew)
            {
                _singleInstanceMutex.Dispose();
                _singleInstanceMutex = null;
                return false;
            }

            return true;
        }
        catch
        {
            // 예상 밖 오류 시 이중 실행 방지를 포기하고 진행
            return true;
        }
    }

    protected override void OnExit(ExitEventArgs e)
    {
        try
        {
            // Reset runs before disposing the gamma service, because the filter applies colours
            // through it.
            _screenFilterService?.ResetToDefault();
            _gammaRampService?.Dispose();
        }
        catch
        {
            // 앱 종료 경로는 실패해도 프로세스 종료를 막지 않는다.
        }

        // Released only after colours are restored, so a new instance cannot start while this one
        // still resets the display.
        ReleaseSingleInstanceMutex();

        base.OnExit(e);
    }

    private static void ReleaseSingleInstanceMutex()
    {
        if (_singleInstanceMutex is null)
        {
            return;
        }

        try
        {
            // ReleaseMutex throws ApplicationException when the calling thread does not own the
            // mutex.
            _singleInstanceMutex.ReleaseMutex();
        }
        catch (ApplicationException)
        {
            // 현재 스레드가 소유하지 않은 경우 무시
        }
        catch
        {
            // 종료 경로는 실패해도 프로세스 종료를 막지 않는다.
        }

        try
        {
            _singleInstanceMutex.Dispose();
        }
        catch
        {
            // ignore
        }
        finally
        {
            _singleInstanceMutex = null;
        }
    }
}
