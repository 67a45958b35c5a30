using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using TrayIcon.Pages;

namespace TrayIcon;

/// <summary>
/// Lives in the system tray: no window at start, and the process stays up until Exit.
/// </summary>
public partial class App : Application
{
    private MainWindow? _mainWindow;

    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
#if DEBUG
        var options = new CynoNor.DiagnosticsSupport.DeveloperToolsOptions();
        // Avalonia's own log events reach the tools' log view.
        options.AddAvaloniaLoggerObservable();
        CynoNor.DiagnosticsSupport.DeveloperTools.SetupDevToolsFor(this, options);
#endif
    }

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            desktop.ShutdownMode = ShutdownMode.OnExplicitShutdown;
        }

        base.OnFrameworkInitializationCompleted();
    }

    /// <summary>
    /// The tray icon's click and its Open item show the main window, reusing an open one.
    /// </summary>
    private void OnOpenClicked(object? sender, EventArgs e)
    {
        if (_mainWindow == null)
        {
            _mainWindow = new MainWindow();
            _mainWindow.Closed += (_, _) => _mainWindow = null;
        }

        _mainWindow.Show();
        _mainWindow.Activate();
    }

    private void OnAboutClicked(object? sender, EventArgs e)
    {
        new AboutWindow().Show();
    }

    private void OnExitClicked(object? sender, EventArgs e)
    {
        (ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.Shutdown();
    }
}
