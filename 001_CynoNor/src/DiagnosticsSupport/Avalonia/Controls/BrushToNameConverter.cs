/*
 * Turns a brush into text: solid color brushes use their ToString, other brushes their runtime
 * type name, and null gives "(null)".
 */
#nullable enable
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace CynoNor.DiagnosticsSupport.Avalonia.Controls
{
    internal static class BrushToNameConverter
    {
        public static IValueConverter Instance { get; } = new FuncValueConverter<IBrush, string>(b => (b as ISolidColorBrush)?.ToString() ?? b?.GetType().Name ?? "(null)");
    }
}
