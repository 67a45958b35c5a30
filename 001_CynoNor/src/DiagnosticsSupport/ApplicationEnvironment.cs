/*
 * Resolves per-user folder paths, version and identity values for the application. UserDataFolder
 * is computed lazily under local application data and cached. Each folder property routes through
 * EnsureFolder, so reading one creates that directory on disk. Version feeds UserAgent, which
 * keeps only the part before any '+'.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net.Http.Headers;
using System.Reflection;
using Microsoft.Extensions.Logging;

namespace CynoNor.DiagnosticsSupport;

internal class ApplicationEnvironment
{
    [field: MaybeNull]
    public string UserDataFolder
    {
        get
        {
            // The first computed path is cached, and assigning null through the setter makes the
            // next read compute it again.
            return field ??= Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
                "CynoNor",
                AppId);
        }
        [param: AllowNull]
        set;
    }

    public string Version { get; } = typeof(ApplicationEnvironment).Assembly
        .GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? "<unknown>";

    public bool IsDesignMode { get; init; } = DesignMode.IsDesignModeEnabled;
    public bool IsGlobalMode { get; init; }
    public LogLevel MinLogLevel { get; init; }
    public bool NoTelemetry { get; init; }

    public string AppId { get; } = "CynoNor.DiagnosticsSupport";
    public string PortalProductId { get; } = "CynoNor-BuildServers";
    public string? TeamId { get; init; }
    public string? LogFileName { get; init; } = "<app-name>.log";
    public string? SentryDataSourceName { get; init; } = "<your-sentry-dsn-url>";

    /// <summary>
    /// With TeamId null this yields ".CynoNor.DiagnosticsSupport", since string concatenation
    /// treats null as empty.
    /// </summary>
    public string MacOsServiceKey { get { return TeamId + "." + AppId; } }

    public string SettingsFile { get { return Path.Combine(AppDataFolder, "settings.json"); } }
    public string AppDataFolder { get { return EnsureFolder(UserDataFolder); } }
    public string LogsFolder { get { return EnsureFolder(Path.Combine(UserDataFolder, "Logs")); } }
    public string SecretsFolder { get { return EnsureFolder(Path.Combine(UserDataFolder, "Secrets")); } }
    public string CacheFolder { get { return EnsureFolder(Path.Combine(UserDataFolder, "Cache")); } }

    public ProductInfoHeaderValue UserAgent
    {
        get
        {
            // A version "1.2.0+abc123" yields product version "1.2.0", and a version without '+'
            // is used whole because Split then returns one element.
            return new(PortalProductId, Version.Split('+').First());
        }
    }

    /// <summary>
    /// Directory.CreateDirectory leaves an existing folder in place and returns its absolute path,
    /// so relative input comes back absolute.
    /// </summary>
    public static string EnsureFolder(string folder)
    {
        DirectoryInfo info = Directory.CreateDirectory(folder);
        return info.FullName;
    }
}
