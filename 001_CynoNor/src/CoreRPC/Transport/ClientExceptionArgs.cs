/*
 * Event arguments carrying one exception, set at construction and read-only.
 */
namespace CoreRPC.Transport;

internal class ClientExceptionArgs : EventArgs
{
    public ClientExceptionArgs(Exception exception) => Exception = exception;

    public Exception Exception { get; }
}
