/*
 * Turns each proxy call into a MethodCall, serializes it lazily into the transport and awaits the
 * answer through a one-shot completion source. Plain calls send once and rethrow a returned
 * RemoteException. Async streams send the same method and arguments again as numbered commands,
 * one per value, tied together by a call id. Observables hand two delegates to
 * ObservableClientWrapper: one sends with a handler that stays for many answers, the other sends
 * and waits for a single answer. An optional observer sees every request and, for single-answer
 * sends, its result.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using CoreRPC.Binding;
using CoreRPC.CodeGen;
using CoreRPC.Serialization;
using CoreRPC.Transferable;
using CoreRPC.Transport;
using CoreRPC.Utility;

namespace CoreRPC;

/// <summary>
/// The calling side of one target: every proxy method ends here and goes out through the transport.
/// </summary>
internal sealed class CallProxy : IRealProxy
{
    /// <summary>
    /// What a call without a result is read as: its answer is a JSON null.
    /// </summary>
    private static readonly Type NoResult = typeof(JsonNode);
    /// <summary>
    /// Shared by every proxy in the process and only incremented atomically, so two enumerations
    /// started at once never get the same call id; the first id is 1.
    /// </summary>
    private static int s_lastCallId;

    private readonly IClientTransport _transport;
    private readonly IMethodCallSerializer _serializer;
    private readonly IMethodBinder _binder;
    private readonly string _targetName;
    private readonly IClientMethodCallObserver? _observer;

    public CallProxy(IClientTransport transport, IMethodCallSerializer serializer, IMethodBinder binder, string targetName,
        IClientMethodCallObserver? observer)
    {
        _transport = transport;
        _serializer = serializer;
        _binder = binder;
        _targetName = targetName;
        _observer = observer;
    }

    public async Task<T> Invoke<T>(MethodInfo method, IEnumerable args) => (T)(await Call(NewCall(method, args), typeof(T)).ConfigureAwait(false))!;

    /// <summary>
    /// The reply to a method without a value is read as a JsonNode and then discarded.
    /// </summary>
    public Task Invoke(MethodInfo method, IEnumerable args) => Call(NewCall(method, args), NoResult);

    public IAsyncEnumerable<T> InvokeStreaming<T>(MethodInfo method, IEnumerable args) => Enumerate<T>(NewCall(method, args));

    public IObservable<T> InvokeObservable<T>(MethodInfo method, IEnumerable args) =>
        new ObservableClientWrapper<T>(_targetName, NewCall(method, args), _serializer, _observer,
            (call, handler, cancellationToken) =>
            {
                // Streamed answers skip the observer's OnResponse; only the request is reported
                // here.
                _observer?.OnRequest(_targetName, call);
                _transport.SendMessage(Content(call), handler, cancellationToken);
            },
            call => Send(call, NoResult));

    private async IAsyncEnumerable<T> Enumerate<T>(MethodCall baseCall, [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        var callId = Interlocked.Increment(ref s_lastCallId);
        // Cancelling the consumer's token sends EnumeratorCancel without waiting for its answer;
        // the registration is undone when the enumeration ends.
        await using var cancel = cancellationToken.Register(() =>
            _ = Send(Command(baseCall, callId, StreamingMethodCallCommand.EnumeratorCancel), NoResult));
        var completed = false;
        try
        {
            while (true)
            {
                // Every step, the first included, is the same command: the server creates the
                // enumerator when it does not yet know this call id.
                var result = await Send(Command(baseCall, callId, StreamingMethodCallCommand.EnumeratorCreateOrMoveNext), typeof(T)).ConfigureAwait(false);
                // The server drops an enumerator once it has ended, so there is nothing left to dispose.
                if (completed = result.Exception?.Message == RequestHandler.EnumeratorCompletedMessage)
                    yield break;
                if (result.Exception != null)
                    throw result.Exception.ToException();
                yield return (T)result.Result!;
            }
        }
        finally
        {
            // Reached when the consumer stops early, the token cancels or a step fails: the server
            // still holds the enumerator, so it is told to dispose it.
            if (!completed)
                await Send(Command(baseCall, callId, StreamingMethodCallCommand.EnumeratorDispose), NoResult).ConfigureAwait(false);
        }
    }

    private async Task<object?> Call(MethodCall call, Type resultType)
    {
        var result = await Send(call, resultType).ConfigureAwait(false);
        if (result.Exception != null)
            throw result.Exception.ToException();
        return result.Result;
    }

    /// <summary>
    /// No cancellation reaches the transport; the await ends only when the response handler gets an
    /// answer or an exception.
    /// </summary>
    private async Task<MethodCallResult> Send(MethodCall call, Type resultType)
    {
        _observer?.OnRequest(_targetName, call);
        var response = new SingleResponse(_serializer, resultType);
        _transport.SendMessage(Content(call), response, CancellationToken.None);
        // The completion source runs continuations asynchronously, so this await does not resume
        // inline on the thread that delivered the answer.
        var result = await response.Task.ConfigureAwait(false);
        _observer?.OnResponse(_targetName, call, result);
        return result;
    }

    /// <summary>
    /// Nothing is serialized here; the serializer writes into whatever stream the transport passes
    /// when it sends.
    /// </summary>
    private SerializedContent Content(MethodCall call) =>
        new(stream => _serializer.SerializeCallAsync(stream, _binder, _targetName, call));

    /// <summary>
    /// The arguments are copied into an array once, so every command of a stream sends the same
    /// values.
    /// </summary>
    private static MethodCall NewCall(MethodInfo method, IEnumerable args) =>
        new() { Method = method, Arguments = args.Cast<object?>().ToArray() };

    /// <summary>
    /// Each stream command repeats the method and the original arguments, because the server
    /// decodes and resolves every request on its own.
    /// </summary>
    private static MethodCall Command(MethodCall baseCall, int callId, StreamingMethodCallCommand command) => new()
    {
        Method = baseCall.Method,
        Arguments = baseCall.Arguments,
        StreamingInfo = new StreamingMethodCallInfo { CallId = callId, CallCommand = command }
    };

    /// <summary>
    /// Takes the one answer of a plain call.
    /// </summary>
    private sealed class SingleResponse(IMethodCallSerializer serializer, Type resultType)
        : TaskCompletionSource<MethodCallResult>(TaskCreationOptions.RunContinuationsAsynchronously), IResponseHandler
    {
        public async Task<bool> OnResponse(Stream stream)
        {
            try
            {
                // TrySet rather than Set: whichever of an answer or an exception comes first wins,
                // and a later one is ignored.
                TrySetResult(await serializer.DeserializeResultAsync(stream, resultType).ConfigureAwait(false));
            }
            catch (Exception e)
            {
                TrySetException(e);
            }
            return false;
        }

        public void OnException(Exception exception) => TrySetException(exception);
    }
}
