/*
 * Shows an exception's type name, message and details in a window that binds to its own
 * properties, moves when dragged and copies the text to the clipboard.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace CynoNor.DiagnosticsSupport.Avalonia.Controls;

partial class ErrorWindow : Window
{
    public ErrorWindow() : this(new InvalidOperationException())
    {
    }

    public ErrorWindow(Exception exception, string? details = null)
    {
        Type = exception.GetType().Name;
        Message = exception.Message;
        // Falls back to the stack trace, then to an empty string when the exception was never
        // thrown.
        Details = details ?? exception.StackTrace ?? "";
        // Set before loading so the markup's bindings resolve against these properties.
        DataContext = this;
        AvaloniaXamlLoader.Load(this);
    }

    public string Type { get; }
    public string Message { get; }
    public string Details { get; }

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);
        // Presses that reach the window start moving the window.
        BeginMoveDrag(e);
    }

    private void CopyToClipboard_OnClick(object? sender, RoutedEventArgs e)
    {
        var cb = Clipboard;
        if (cb == null)
            return;
        cb.SetTextAsync($"{Type}: {Message}\r\n{Details}");
    }
}
