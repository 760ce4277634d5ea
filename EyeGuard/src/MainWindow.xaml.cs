/*
 * Code-behind for the main window. On load it wires the tray icon and gives the view model a
 * bring-to-front action. A close becomes a hide unless the tray's Exit asked for shutdown. It also
 * gives the custom title bar drag and close. When a schedule time box loses focus, its text is
 * normalised and written back to both the box and the view model.
 */
namespace EyeGuard {
    
    
    /// <summary>
    /// MainWindow
    /// </summary>
    public partial class MainWindow : System.Windows.Window {

        /// <summary>
        /// MainWindow
        /// </summary>
        public MainWindow()
        {
            this.InitializeComponent();
            Loaded += OnLoaded;
            Closing += OnClosing;
        }

        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Attach reads the window's DataContext for the tray double-click command, so it runs
            // here after the window has loaded.
            Services.TrayService.Attach(TrayIcon, this);

            if (DataContext is ViewModels.MainViewModel vm)
            {
                // Show undoes a hide to the tray, Normal undoes minimising, and Activate brings
                // the window forward.
                vm.BringMainWindowToFront = () =>
                {
                    Show();
                    WindowState = System.Windows.WindowState.Normal;
                    Activate();
                };
            }
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The tray's Exit item sets this before shutting down, so the close goes ahead after
            // saving settings instead of being turned into a hide.
            if (App.ShutdownRequested)
            {
                if (DataContext is ViewModels.MainViewModel shutdownVm)
                {
                    shutdownVm.SaveSettingsSnapshot();
                }
                return;
            }

            // Cancelling and hiding keeps the app running in the tray; with the option off or no
            // view model, the window really closes.
            if (DataContext is ViewModels.MainViewModel vm && vm.MinimizeToTrayOnClose)
            {
                e.Cancel = true;
                Hide();
            }
        }

        private void OnTrayOpenClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Show();
            WindowState = System.Windows.WindowState.Normal;
            Activate();
        }

        private void OnTrayExitClick(object sender, System.Windows.RoutedEventArgs e)
        {
            App.ShutdownRequested = true;
            System.Windows.Application.Current.Shutdown();
        }

        private void OnTitleBarCloseClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        private void OnTitleBarMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                // DragMove throws unless the left button is down, hence the check.
                DragMove();
            }
        }

        private void OnTimeTextBoxPreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            e.Handled = false;
        }

        private void OnTimeTextBoxLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (sender is not System.Windows.Controls.TextBox textBox)
            {
                return;
            }

            string input = textBox.Text.Trim();
            // Empty or invalid input falls back to 18:00 for the start box and 00:00 for any other
            // box.
            string defaultValue = textBox.Name == "TextBoxScheduleStart" ? "18:00" : "00:00";

            // If empty, use default
            if (string.IsNullOrWhiteSpace(input))
            {
                SetTimeTextBoxValue(textBox, defaultValue);
                return;
            }

            // Try to parse in HH:MM format
            var regex = new System.Text.RegularExpressions.Regex(@"^([01]?[0-9]|2[0-3]):([0-5][0-9])$");
            // Accepts H:MM or HH:MM up to 23:59, e.g. "7:05" is rewritten as "07:05", while
            // "07:05" is left as typed.
            if (regex.IsMatch(input))
            {
                // Valid time format
                var parts = input.Split(':');
                int hours = int.Parse(parts[0]);
                int minutes = int.Parse(parts[1]);
                string formattedValue = $"{hours:D2}:{minutes:D2}";

                if (input != formattedValue)
                {
                    SetTimeTextBoxValue(textBox, formattedValue);
                }
                return;
            }

            // Try to parse 4-digit format (HHMM)
            if (input.Length == 4 && int.TryParse(input, out int combined))
            {
                // Four digits are read as HHMM: "2230" gives 22 and 30, so "22:30"; "2460" fails
                // the range check and falls to the default.
                int hours = combined / 100;
                int minutes = combined % 100;

                if (hours >= 0 && hours <= 23 && minutes >= 0 && minutes <= 59)
                {
                    string formattedValue = $"{hours:D2}:{minutes:D2}";
                    SetTimeTextBoxValue(textBox, formattedValue);
                    return;
                }
            }

            // Invalid format, revert to default
            SetTimeTextBoxValue(textBox, defaultValue);
        }

        private void SetTimeTextBoxValue(System.Windows.Controls.TextBox textBox, string value)
        {
            // The box name picks which view model text to update; a box with another name only has
            // its own text changed.
            textBox.Text = value;

            // Update the corresponding property in the view model
            if (DataContext is ViewModels.MainViewModel vm)
            {
                if (textBox.Name == "TextBoxScheduleStart")
                {
                    vm.ScheduleNightStartText = value;
                }
                else if (textBox.Name == "TextBoxScheduleEnd")
                {
                    vm.ScheduleNightEndText = value;
                }
            }
        }
    }
}
