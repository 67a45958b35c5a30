using System.Runtime.CompilerServices;

using Avalonia.Input;
using Avalonia.Input.Raw;

namespace CynoNor.DiagnosticsSupport.Avalonia.Handlers;

/// <summary>
/// Avalonia 12 keeps the input manager and the raw input members out of its reference assemblies;
/// the hot keys and the inspect listener reach them here at run time by name.
/// </summary>
internal static class AvaloniaInput
{
    [UnsafeAccessor(UnsafeAccessorKind.StaticMethod, Name = "get_Instance")]
    private static extern IInputManager? GetInputManager([UnsafeAccessorType("Avalonia.Input.InputManager, Avalonia.Base")] object? inputManagerType);

    [UnsafeAccessor(UnsafeAccessorKind.Method, Name = "get_PreProcess")]
    private static extern IObservable<RawInputEventArgs> GetPreProcess(IInputManager inputManager);

    [UnsafeAccessor(UnsafeAccessorKind.Method, Name = "set_Handled")]
    public static extern void SetHandled(RawInputEventArgs input, bool handled);

    /// <summary>
    /// The input manager's raw input before it is processed; null while there is no input manager.
    /// </summary>
    public static IObservable<RawInputEventArgs>? PreProcess => GetInputManager(null) is { } manager ? GetPreProcess(manager) : null;
}
