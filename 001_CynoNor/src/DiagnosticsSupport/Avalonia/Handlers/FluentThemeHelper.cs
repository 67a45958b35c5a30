using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Avalonia.Controls;
using Avalonia.Media;

namespace CynoNor.DiagnosticsSupport.Avalonia.Handlers;

/// <summary>
/// Names the keys of the Fluent theme's colour palettes (ColorPaletteResources), a resource
/// provider that lists no keys of its own: each Color property X gives the resource "SystemXColor",
/// and the accent colour also its Dark1-3 and Light1-3 shades. The theme's package is not
/// referenced here, so the palette is known by its type name.
/// </summary>
internal static class FluentThemeHelper
{
    private const string PaletteTypeName = "Avalonia.Themes.Fluent.ColorPaletteResources";

    public static IEnumerable<object>? TryGetFluentResourceKeys(ResourceProvider provider)
    {
        if (provider.GetType().FullName != PaletteTypeName)
            return null;

        var names = provider.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
            .Where(p => p.PropertyType == typeof(Color))
            .Select(p => "System" + (p.Name.EndsWith("Color") ? p.Name : p.Name + "Color"))
            .ToList();
        if (names.Contains("SystemAccentColor"))
            names.AddRange(new[] { "Dark1", "Dark2", "Dark3", "Light1", "Light2", "Light3" }.Select(s => "SystemAccentColor" + s));
        return names;
    }
}
