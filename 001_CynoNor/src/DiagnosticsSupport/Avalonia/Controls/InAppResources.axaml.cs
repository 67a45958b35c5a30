/*
 * Resource dictionary that loads its XAML, then sets SystemAccentColor from the platform's first
 * accent color, or RoyalBlue when unavailable.
 */
using Avalonia;
using Avalonia.Styling;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Platform;

namespace CynoNor.DiagnosticsSupport.Avalonia.Controls;

internal class InAppResources : ResourceDictionary
{
    public InAppResources()
    {
        AvaloniaXamlLoader.Load(this);

        var systemAccent = Application.Current?.PlatformSettings?.GetColorValues().AccentColor1 ?? Colors.RoyalBlue;
        // Assigned after loading, so it overrides any SystemAccentColor the XAML defines.
        this["SystemAccentColor"] = systemAccent;
    }
}
