using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EyeGuard.Services;

/// <summary>
/// Sets application-wide brushes under the system colour keys that the default control styles
/// read, so every window follows the theme without styles of its own.
/// </summary>
public static class ThemeManager
{
    public static void ApplyTheme(bool isDarkMode)
    {
        var background = new SolidColorBrush(isDarkMode ? Color.FromRgb(0x20, 0x20, 0x20) : Colors.White);
        var text = new SolidColorBrush(isDarkMode ? Color.FromRgb(0xF0, 0xF0, 0xF0) : Colors.Black);
        var button = new SolidColorBrush(isDarkMode ? Color.FromRgb(0x3A, 0x3A, 0x3A) : Color.FromRgb(0xDD, 0xDD, 0xDD));

        ResourceDictionary resources = Application.Current.Resources;
        resources[SystemColors.WindowBrushKey] = background;
        resources[SystemColors.WindowTextBrushKey] = text;
        resources[SystemColors.ControlTextBrushKey] = text;
        // The default button background is fixed, not a system colour, so it gets a style.
        var buttonStyle = new Style(typeof(Button));
        buttonStyle.Setters.Add(new Setter(Control.BackgroundProperty, button));
        resources[typeof(Button)] = buttonStyle;
    }
}
