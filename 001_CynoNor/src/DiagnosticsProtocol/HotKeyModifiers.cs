using System;

namespace CynoNor.DiagnosticsProtocol;

/// <summary>
/// Hot key modifiers.
/// </summary>
[Flags]
internal enum HotKeyModifiers
{
    /// <summary>
    /// None.
    /// </summary>
    None = 0,

    /// <summary>
    /// Alt.
    /// </summary>
    Alt = 1,

    /// <summary>
    /// Ctrl.
    /// </summary>
    Ctrl = 2,

    /// <summary>
    /// Shift.
    /// </summary>
    Shift = 4,

    /// <summary>
    /// Command or Meta.
    /// </summary>
    Meta = 8
}
