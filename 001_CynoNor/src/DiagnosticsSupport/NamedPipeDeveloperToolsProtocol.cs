/*
 * Record selecting the named-pipe protocol with a pipe name; IsSupported is true only on Windows,
 * Linux or macOS.
 */
using System;

namespace CynoNor.DiagnosticsSupport;

internal record NamedPipeDeveloperToolsProtocol(string NamedPipe) :
    DeveloperToolsProtocol(DiagnosticsProtocol.Protocol.DiagnosticsProtocolKind.NamedPipes)
{
    public static bool IsSupported => OperatingSystem.IsWindows() || OperatingSystem.IsLinux() || OperatingSystem.IsMacOS();
}
