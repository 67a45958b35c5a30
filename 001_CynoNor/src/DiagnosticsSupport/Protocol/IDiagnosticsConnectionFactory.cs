/*
 * Opens a diagnostics connection for a session over one of three transports: in-process, named
 * pipe, or HTTP polling, the last asynchronously.
 */
using CoreRPC;

namespace CynoNor.DiagnosticsSupport.Protocol;

internal interface IDiagnosticsConnectionFactory
{
    IDiagnosticsConnection StartInProcess(string sessionId);
    IDiagnosticsConnection StartNamedPipes(string sessionId, string pipeName);
    Task<IDiagnosticsConnection> StartHttpPollingAsync(string sessionId, Uri uri, CancellationToken cancellationToken);
}
