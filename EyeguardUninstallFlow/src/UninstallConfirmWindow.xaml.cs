/*
 * Confirms an uninstall and shows its progress in one window. The delete button stays disabled
 * until both confirmation checkboxes are ticked, and clicking it swaps the confirm panel for a
 * progress view with a spinning animation. Status strings from the uninstall engine reach the log
 * text through a Progress<string>. Whether the engine finishes or throws, the window shows a final
 * message, waits 1.5 seconds and shuts down the whole application, while the continue button only
 * closes the window.
 */
using EyeguardUninstallFlow.Models;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace EyeguardUninstallFlow
{
    public partial class UninstallConfirmWindow : Window
    {
        private readonly UninstallReason _reason;
        /// <summary>
        /// Looked up from the window resources in the constructor, started in ShowProgress and
        /// stopped by both end-of-flow helpers.
        /// </summary>
        private Storyboard? _spinStoryboard;

        public UninstallConfirmWindow(UninstallReason reason)
        {
            InitializeComponent();
            _reason = reason;
            // disable delete button initially
            DeleteButton.IsEnabled = false;
            ContinueButton.IsEnabled = true;

            _spinStoryboard = (Storyboard)Resources["SpinStoryboard"];
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ProgressView.Visibility == Visibility.Visible)
                return; // disable dragging during progress
            // DragMove is called only while the left button is held, since WPF throws if it runs
            // without it.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        private void Checkbox_Changed(object sender, RoutedEventArgs e)
        {
            try
            {
                // Re-evaluated on every checkbox change, so unticking either box disables delete
                // again.
                DeleteButton.IsEnabled = CanEnableDelete();
            }
            catch (Exception)
            {
                // swallow
            }
        }

        private bool CanEnableDelete()
        {
            // require YES and NO checkboxes to be checked
            return YesCheckbox.IsChecked == true && NoCheckbox.IsChecked == true;
        }

        private void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private async void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // extra guard
            if (!CanEnableDelete()) return;

            ShowProgress();

            // Created on the UI thread, so it captures that thread's context and
            // UpdateProgressText runs there even if the engine reports from a background thread.
            var progress = new Progress<string>(UpdateProgressText);
            try
            {
                // Call the uninstall engine (async)
                await EyeguardUninstallFlow.Services.UninstallEngine.RunUninstallAsync(progress);
            }
            catch (Exception ex)
            {
                // show error and then close after small pause
                await ShowCompleteAndCloseAsync(ex.Message);
                // Keeps the success message from also appearing after a failure.
                return;
            }

            // On success:
            await ShowFinalMessageExitAsync("Eyeguard has been removed. Please restart your desktop apps to clear the Eyeguard extension from memory.",
                                            "Eyeguard Removed",
                                            success: true);
        }

        // ---------- UI helpers ----------

        private void ShowProgress()
        {
            ConfirmPanel.Visibility = Visibility.Collapsed;
            ProgressView.Visibility = Visibility.Visible;
            // Passing true makes the storyboard controllable, which the later Stop(this) calls
            // need in order to take effect.
            _spinStoryboard?.Begin(this, true);
        }

        private void UpdateProgressText(string message)
        {
            LogText.Text = message;
        }

        private async Task ShowCompleteAndCloseAsync(string msg)
        {
            // Stop spinner and show the message
            _spinStoryboard?.Stop(this);
            LogText.Text = msg;

            // give user a brief moment to read, then close app
            await Task.Delay(1500);
            // Ends the application, not only this window; on this error path the message appears
            // only in the log text, with no message box.
            Application.Current.Shutdown();
        }

        private async Task ShowFinalMessageExitAsync(string msg, string title, bool success)
        {
            _spinStoryboard?.Stop(this);

            LogText.Text = msg;

            // Let user read for a moment
            await Task.Delay(1500);
            // The box is modal, so Shutdown runs only after the user dismisses it; success picks
            // the information icon over the error icon.
            MessageBox.Show(msg, title, MessageBoxButton.OK, success ? MessageBoxImage.Information : MessageBoxImage.Error);
            Application.Current.Shutdown();
        }
    }
}
