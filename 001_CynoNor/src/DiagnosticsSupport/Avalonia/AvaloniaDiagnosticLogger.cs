/*
 * Routes diagnostics messages into Avalonia's logging: each level method checks whether the sink
 * is enabled for that level under the fixed area, then passes the message's format string and
 * arguments to the sink unchanged. TryCreate wraps the global Logger.Sink only when TryGet returns
 * a logger.
 */
using System;
using System.Linq;
using Avalonia.Logging;
using CynoNor.DiagnosticsProtocol;

namespace CynoNor.DiagnosticsSupport.Avalonia;

internal sealed class AvaloniaDiagnosticLogger : DiagnosticLogger
{
    private readonly ILogSink _sink;
    /// <summary>
    /// Area name used both for the enabled check and as the logged area.
    /// </summary>
    private const string Area = "CynoNor.DiagnosticsSupport";

    public AvaloniaDiagnosticLogger(ILogSink sink) => _sink = sink;

    /// <summary>
    /// Returns null when Avalonia gives no Error-level logger for this area.
    /// </summary>
    public static AvaloniaDiagnosticLogger? TryCreate() =>
        TryGet() is not null ? new AvaloniaDiagnosticLogger(Logger.Sink) : null;

    public static ParametrizedLogger? TryGet() => Logger.TryGet(LogEventLevel.Error, Area);

    public override void Info(FormattableString message)
    {
        if (_sink.IsEnabled(LogEventLevel.Information, Area))
            _sink.Log(LogEventLevel.Information, Area, null, message.Format, message.GetArguments());
    }

    public override void Warning(FormattableString message)
    {
        if (_sink.IsEnabled(LogEventLevel.Warning, Area))
            _sink.Log(LogEventLevel.Warning, Area, null, message.Format, message.GetArguments());
    }

    public override void Error(Exception? ex, FormattableString message)
    {
        if (_sink.IsEnabled(LogEventLevel.Error, Area))
        {
            // The exception becomes an extra last argument for the added {Exception} hole, so
            // "Failed {0}" with one argument becomes "Failed {0}\r\n{Exception}" with two.
            if (ex is not null)
                _sink.Log(LogEventLevel.Error, Area, null, $"{message.Format}\r\n{{Exception}}",
                    message.GetArguments().Concat([
                        ex
                    ])
                    .ToArray());
            else
                _sink.Log(LogEventLevel.Error, Area, null, message.Format,
                    message.GetArguments().ToArray());
        }
    }

    public override void Debug(FormattableString message)
    {
        if (_sink.IsEnabled(LogEventLevel.Debug, Area))
            _sink.Log(LogEventLevel.Debug, Area, null, message.Format, message.GetArguments());
    }

    public override void Verbose(FormattableString message)
    {
        if (_sink.IsEnabled(LogEventLevel.Verbose, Area))
            _sink.Log(LogEventLevel.Verbose, Area, null, message.Format, message.GetArguments());
    }
}
