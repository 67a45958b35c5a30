// CoreRPC carries the protocol's own RemoteException: one type, one wire shape.
global using RemoteException = CynoNor.DiagnosticsProtocol.Runtime.RemoteException;

namespace CoreRPC.Transferable;

/// <summary>
/// Either a result or the exception that failed the call.
/// </summary>
internal class MethodCallResult
{
    public RemoteException? Exception { get; set; }
    public object? Result { get; set; }
}
