/*
 * Finds a dotnet host executable on Windows, Linux and macOS. Candidates come from environment
 * variables, /etc/dotnet install_location files (non-Windows), the registry (Windows), PATH and
 * default install folders. Most candidates pass through ValidatePath, which turns a directory into
 * the executable inside it, drops paths that do not exist and, off Windows, resolves symlinks.
 * GlobalSdk caches the first existing candidate, and GlobalForArch looks up a location for one
 * architecture.
 */
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Microsoft.Win32;
using OSPlatform = System.Runtime.InteropServices.OSPlatform;

namespace CynoNor.DiagnosticsSupport;

static class DotNetLocator
{
    static string? s_globalSdk;
    /// <summary>
    /// The File.Exists filter is needed because default-location candidates are yielded unchecked.
    /// Enumeration is lazy, so probing stops at the first match. A null result is reassigned by
    /// ??=, so the search reruns on the next access.
    /// </summary>
    public static string? GlobalSdk => s_globalSdk ??= FindDotNetPaths().FirstOrDefault(File.Exists);

    /// <summary>
    /// Example: Architecture.Arm64 gives suffix "ARM64", so DOTNET_ROOT_ARM64 is read first.
    /// Otherwise the /etc install_location files are used off Windows, and the registry is used on
    /// Windows.
    /// </summary>
    public static string? GlobalForArch(Architecture architecture)
    {
        // That envvar exists for x64 on Win and all arches on Linux/macOS.
        var suffix = architecture.ToString().ToUpperInvariant();
        if (FindDotnetPathFromEnvVariable("DOTNET_ROOT_" + suffix) is { } fromEnv)
            return fromEnv;

        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            return FindGlobalInstallLocation(architecture);

        return FindFromRegistry(architecture);
    }

    /// <summary>
    /// Environment-variable and PATH candidates are already validated, but default install paths
    /// are not, so callers must check existence.
    /// </summary>
    internal static IEnumerable<string?> FindDotNetPaths()
    {
        if (FindDotnetPathFromEnvVariable("DOTNET_HOST_PATH") is { Length: > 0 } fromHost)
            yield return fromHost;

        if (FindDotnetPathFromEnvVariable("DOTNET_ROOT") is {Length: > 0} fromRoot)
            yield return fromRoot;

        if (FindDotnetPathFromEnvVariable("DOTNET_ROOT_X64") is {Length: > 0} fromX64)
            yield return fromX64;

        if (FindDotnetPathFromEnvVariable("DOTNET_MSBUILD_SDK_RESOLVER_CLI_DIR") is { Length: > 0 } fromMsBuild)
            yield return fromMsBuild;

        // This one's not very reliable
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
            && FindGlobalInstallLocation(RuntimeInformation.ProcessArchitecture) is {Length: > 0} installLocation)
            yield return installLocation;

        // By PATH
        var path = Environment.GetEnvironmentVariable("PATH")?.Split(Path.PathSeparator) ?? [];
        // Prefer PATH entries that mention `dotnet`.
        foreach (var p in path.OrderBy(p => !p.Contains("dotnet", StringComparison.OrdinalIgnoreCase) ? 1 : 0))
        {
            // OrderBy is stable, so entries that mention dotnet move first and both groups keep
            // their PATH order.
            if (ValidatePath(p) is {Length: > 0} fromPath)
                yield return fromPath;
        }

        // Default install location
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            // On Windows, Program Files is tried before Program Files (x86).
            yield return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "dotnet",
                GetDotNetExecutableName());

            yield return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "dotnet",
                GetDotNetExecutableName());
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            // The per-user ~/.dotnet install is tried before the system-wide share folders.
            yield return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dotnet", "dotnet");
            
            yield return "/usr/share/dotnet/dotnet";
            yield return "/usr/local/share/dotnet/dotnet";
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            yield return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dotnet", "dotnet");
            
            yield return "/usr/local/share/dotnet/dotnet";
        }
    }

    private static string? FindDotnetPathFromEnvVariable(string environmentVariable)
    {
        var value = Environment.GetEnvironmentVariable(environmentVariable);

        // Unset and empty variables both yield null.
        return !string.IsNullOrEmpty(value) ? ValidatePath(value) : null;
    }

    private static string? ValidatePath(string? dotnetPath)
    {
        if (string.IsNullOrEmpty(dotnetPath))
            return null;

        // A directory is treated as a dotnet root, e.g. "/usr/share/dotnet" becomes
        // "/usr/share/dotnet/dotnet".
        if (Directory.Exists(dotnetPath))
            dotnetPath = Path.Combine(dotnetPath, GetDotNetExecutableName());

        // With returnFinalTarget true, the whole link chain is followed. A null result (not a
        // link) falls back to the path as given.
        if (File.Exists(dotnetPath))
            return !RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
                ? File.ResolveLinkTarget(dotnetPath, true)?.FullName ?? dotnetPath
                : dotnetPath;

        return null;
    }

    [UnsupportedOSPlatform("windows")]
    private static string? FindGlobalInstallLocation(Architecture architecture)
    {
        // Known architectures map to fixed names, and any other architecture uses its lowercased
        // enum name.
        var arch = architecture switch
        {
            Architecture.X86 => "x86",
            Architecture.X64 => "x64",
            Architecture.Arm => "arm",
            Architecture.Arm64 => "arm64",
            _ => architecture.ToString().ToLowerInvariant()
        };

        // The architecture-specific file, e.g. /etc/dotnet/install_location_x64, wins over the
        // generic one. Its trimmed content may name either a root folder or the executable.
        var installLocation = ReadFileOrNull("/etc/dotnet/install_location_" + arch);

        if (installLocation is null)
            installLocation = ReadFileOrNull("/etc/dotnet/install_location");

        return ValidatePath(installLocation);
    }

    [SupportedOSPlatform("windows")]
    private static string? FindFromRegistry(Architecture arch)
    {
        var registryArch = arch.ToString().ToLowerInvariant();

        try
        {
            // HKLM is read through the 32-bit view, and any registry exception ends in null.
            using var views = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            using var info = views.OpenSubKey(@"SOFTWARE\dotnet\Setup\InstalledVersions\" + registryArch);

            if (info?.GetValue("InstallLocation") is string location)
                return ValidatePath(location);
        }
        catch (Exception)
        {
            // Read registry failed, maybe it's not installed global
        }

        return null;
    }

    private static string GetDotNetExecutableName() =>
        RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? "dotnet.exe" : "dotnet";

    /// <summary>
    /// Surrounding whitespace such as a trailing newline is trimmed, and any read failure returns
    /// null.
    /// </summary>
    internal static string? ReadFileOrNull(string path)
    {
        try
        {
            return File.ReadAllText(path).Trim();
        }
        catch (Exception)
        {
            // Best effort
            return null;
        }
    }
}
