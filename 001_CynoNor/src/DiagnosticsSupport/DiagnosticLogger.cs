using System;

namespace CynoNor.DiagnosticsSupport;

/// <summary>
/// Where the developer tools extension writes its own messages; see DeveloperToolsOptions.DiagnosticLogger.
/// </summary>
public abstract class DiagnosticLogger
{
    public abstract void Verbose(FormattableString message);
    public abstract void Debug(FormattableString message);
    public abstract void Info(FormattableString message);
    public abstract void Warning(FormattableString message);
    public abstract void Error(Exception? exception, FormattableString message);

    public void Error(FormattableString message) => Error(null, message);
}
