/*
 * Bundles product name, platform, diagnostic library, entry assembly, process and framework
 * details of a target.
 */
#nullable enable

namespace CynoNor.DiagnosticsProtocol.Target;

internal record ProductInformation(string ProductName, string RunningPlatform, DiagnosticLibraryInformation DiagnosticLibrary, EntryAssemblyInformation EntryAssembly, ProcessInformation Process, FrameworkInformation Framework);
