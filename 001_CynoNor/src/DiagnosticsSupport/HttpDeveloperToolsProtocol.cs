/*
 * Record describing an HTTP diagnostics connection: the remote tools address and a connection
 * timeout.
 */
using System;

namespace CynoNor.DiagnosticsSupport;

internal record HttpDeveloperToolsProtocol(
    Uri RemoteToolsUri,
    TimeSpan ConnectionTimeOut)
    : DeveloperToolsProtocol(DiagnosticsProtocol.Protocol.DiagnosticsProtocolKind.Http);
