namespace CynoNor.DiagnosticsSupport;

internal static class DesignMode
{
    /// <summary>
    /// True inside an IDE's XAML previewer.
    /// </summary>
    public static bool IsDesignModeEnabled => global::Avalonia.Controls.Design.IsDesignMode;
}
