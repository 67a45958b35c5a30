using Avalonia.Input;

namespace CynoNor.DiagnosticsProtocol;

/// <summary>
/// A physical key with its keyboard modifiers. Its text, such as "Ctrl+Shift+F5" or "F5", is the
/// key under which HotKeyRegistration.HotKeys names the hot key.
/// </summary>
internal record HotKey(HotKeyModifiers Modifiers, string PhysicalKey)
{
    /// <summary>
    /// Keeps the keyboard modifiers only; mouse buttons and pen states are dropped.
    /// </summary>
    public HotKey(RawInputModifiers modifiers, string physicalKey)
        : this((HotKeyModifiers)(modifiers & RawInputModifiers.KeyboardMask), physicalKey)
    {
    }

    public override string ToString() => Modifiers == HotKeyModifiers.None ? PhysicalKey : $"{Modifiers.ToString().Replace(", ", "+")}+{PhysicalKey}";
}
