/*
 * Defines a diagnostics connection with a session id, a disconnected flag, a ping call and
 * disconnect events, plus exceptions for failed diagnostics activation. WaitForDisconnected turns
 * the Disconnected event into a task. A null exception completes it, a non-null one faults it, and
 * cancelling the token cancels it.
 */
using System;
using CynoNor.DiagnosticsProtocol.Target;
using System.Threading;
using System.Threading.Tasks;

namespace CynoNor.DiagnosticsSupport.Protocol;

internal interface IDiagnosticsConnection : IAsyncDisposable
{
    string SessionId { get; }
    bool IsDisconnected { get; }
    Task<PingPongMessage> PingServer (PingPongMessage ping, CancellationToken cancellationToken);
    event EventHandler<Exception> Disconnected;
    event EventHandler Disconnecting;

    async Task WaitForDisconnected(CancellationToken cancellationToken)
    {
        // Asynchronous continuations keep the awaiting code from running inline inside whoever
        // raises Disconnected.
        var tcs = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        void OnDisconnected(object sender, Exception e)
        {
            Disconnected -= OnDisconnected;
            if (e == null)
                tcs.TrySetResult();
            else
                tcs.TrySetException(e);
        }
        Disconnected += OnDisconnected;
        // Subscribing before this check catches a disconnect that happens in between. If one
        // already fired, the completed task is awaited so its exception surfaces.
        if (IsDisconnected)
        {
            Disconnected -= OnDisconnected;
            if (tcs.Task.IsCompleted)
                await tcs.Task;
            return;
        }
        // Disposing the registration after the await stops a later cancellation from touching the
        // finished wait.
        await using (cancellationToken.Register(() =>
        {
            Disconnected -= OnDisconnected;
            tcs.TrySetCanceled(cancellationToken);
        }))
            await tcs.Task;
    }
}

internal class DiagnosticsActivationException : Exception
{
    public DiagnosticsActivationException(string message, Exception? inner = null) : base(message, inner)
    {
    }
}
internal class DevToolsNotFoundException : DiagnosticsActivationException
{
    public DevToolsNotFoundException(Exception? inner = null) : base("Developer Tools installation was not found on the machine.", inner)
    {
    }
}

internal class DevToolsUnreachableException : DiagnosticsActivationException
{
    public DevToolsUnreachableException() : base("Developer Tools instance is unreachable.")
    {
    }
}
