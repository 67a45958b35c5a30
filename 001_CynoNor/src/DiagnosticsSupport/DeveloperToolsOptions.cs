using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Avalonia.Input;
using CynoNor.DiagnosticsProtocol;
using CynoNor.DiagnosticsSupport;
using CynoNor.DiagnosticsSupport.Logging;
using CynoNor.DiagnosticsSupport.LogCollectors;
using Microsoft.Extensions.Logging;

namespace CynoNor.DiagnosticsSupport;

/// <summary>
/// Options for configuring the developer tools extension.
/// </summary>
/// <remarks>
/// This options class must be configured before calling <see cref="CynoNor.DiagnosticsSupport.DeveloperTools.SetupDevToolsFor{T}"/>.
/// </remarks>
// Our target frameworks are above 2.0
#pragma warning disable MA0032
public record DeveloperToolsOptions
{
    /// <summary>
    /// A set, so adding the same observable twice keeps one entry. A copy made with "with" shares
    /// this same set, because record copies are shallow, so adding or clearing on either copy
    /// changes both.
    /// </summary>
    private readonly HashSet<ILoggerObservable> _loggers = [];
    
    /// <summary>
    /// When set, provides the gesture to use for toggling the developer tools.
    /// </summary>
    public KeyGesture? Gesture { get; set;}
        = new(Key.F12);

    /// <summary>
    /// When set, indicates that the developer tools extension should immediately connect to the developer tools
    /// via the specified <see cref="Protocol"/>.  This will circumvent the usual handshaking mechanism.
    /// </summary>
    public bool ConnectOnStartup { get; set; }

    /// <summary>
    /// When set, indicates that the developer tools extension should automatically connect to the developer tools
    /// when running within a Visual Studio/Rider XAML preview panel.
    /// </summary>
    /// <remarks>
    /// If this property is set, then <see cref="CynoNor.DiagnosticsSupport.DeveloperTools.SetupDevToolsFor{T}"/>
    /// will block until such a connection is established.
    /// </remarks>
    public bool AutoConnectFromDesignMode { get; set; }
    
    /// <summary>
    /// Provides an alternative runner for starting a standalone DevTools process.
    /// </summary>
    /// <remarks>
    /// When <see langword="null"/>, uses <see cref="DeveloperToolsRunner.Default"/>.
    ///
    /// Is never used for in-process hosting, which will instead use <see cref="DeveloperToolsRunner.Local"/>.
    /// </remarks>
    public DeveloperToolsRunner? Runner { get; set; }

    /// <summary>
    /// Provides an alternative protocol for the developer tools extension.
    ///
    /// If set, this implementation will be used when needing to bootstrap the developer tools.
    /// </summary>
    public DeveloperToolsProtocol? Protocol { get; set; }
    
    /// <summary>
    /// Some applications may serialise/deserialise between the target and the <see cref="DeveloperToolsProtocol"/>.
    /// This causes issues with certain log messages that aren't serialisable (like
    /// <see cref="System.Windows.Markup.XamlParseException"/>, which has System.Uri properties that cannot be serialised).
    ///
    /// If this is the case for your application, you can set this property to a <see cref="DiagnosticLogger"/> that
    /// can act as a round-trip converter for unknown serialisation formats - for example, you can get the message
    /// as a string in your custom subclass and then provide it back here.
    /// </summary>
    public DiagnosticLogger? DiagnosticLogger { get; set; }
    
    /// <summary>
    /// <para>
    /// Provides the application name when registering this app with the target devtools.
    /// If this isn't provided, we'll generate a name based on the type name of your application object.
    /// </para>
    /// <para>WARNING: this does not apply when using in-process connection.</para>
    /// <para>WARNING: this shouldn't be normally changed unless necessary.</para>
    /// </summary>
    public string? ApplicationName { get; set; } = null;

    internal bool WaitForDebugger { get; set; } = false;
    
    /// <summary>
    /// Enables sharing a fallback category pipe for child processes spawning with the same application name.
    /// </summary>
    public bool EnableDiscovery { get; set; }

    /// <summary>
    /// Returns a copy, so later adds or clears do not change an array already handed out. The set
    /// gives no fixed order to its entries.
    /// </summary>
    internal ILoggerObservable[] GetLoggerObservable() => _loggers.ToArray();

    /// <summary>
    /// Clears all <see cref="ILoggerObservable"/>s from options.
    /// </summary>
    public void ClearLoggerObservables() => _loggers.Clear();
    
    /// <summary>
    /// Adds <see cref="AvaloniaSink"/> so it can be subscribed by DevTools when there is a connection.
    /// </summary>
    public void AddAvaloniaLoggerObservable() => AddLoggerObservable(AvaloniaSink.Instance);

    /// <summary>
    /// Adds <see cref="MsLoggerCollector"/> so it can be subscribed by DevTools when there is a connection.
    /// </summary>
    /// <param name="factory">Expects the <see cref="ILoggerFactory"/>, any <see cref="Microsoft.Extensions.Logging"/> implementation should work.</param>
    /// <param name="minLevel">Sets the minimum level at which Microsoft logs will be observable in DevTools.</param>
    public void AddMicrosoftLoggerObservable(ILoggerFactory factory, LogLevel minLevel = LogLevel.Information)
    {
        // Each call makes a new collector and registers it with the factory and here. Calling
        // twice gives two providers and two entries that the set does not merge.
        var logger = new MsLoggerCollector(minLevel);
        factory.AddProvider(logger);
        AddLoggerObservable(logger);
    }

    /// <summary>
    /// Adds a custom implementation of <see cref="ILoggerObservable"/> so they can be subscribed by DevTools when there is a connection.
    /// </summary>
    /// <param name="loggerObservable">An implementation of <see cref="ILoggerObservable"/> as it's subscribed by DevTools upon connection.</param>
    public void AddLoggerObservable(ILoggerObservable loggerObservable) => _loggers.Add(loggerObservable);
}
