/*
 * Copies each request into a pooled buffer, decodes it into a MethodCall, and either runs it once
 * and answers with its value or treats it as a stream command. Live streams sit in a concurrent
 * dictionary keyed by the client's call id: an observer stream answers the subscribing request
 * once per value and once more at its end, while an enumerator stream answers each move-next
 * request with one value. Target calls, stream starts and stream closes go through RunOnContext,
 * so with a synchronization context they all run there. Disposal sets a flag that refuses further
 * requests and closes every live stream.
 */
using System.Collections.Concurrent;
using System.Reflection;
using CoreRPC.Binding;
using CoreRPC.Hooks;
using CoreRPC.Routing;
using CoreRPC.Serialization;
using CoreRPC.Transferable;
using CoreRPC.Transport;
using CoreRPC.Utility;
using Microsoft.IO;

namespace CoreRPC;

/// <summary>
/// Serves the calls of one connection: decodes each request, runs it on the target (on the given
/// synchronization context, if any) and answers with its result or a RemoteException. Observables
/// answer once per value on the subscribing request; enumerators answer one value per command.
/// </summary>
internal sealed class RequestHandler : IRequestHandler
{
    // Stream ends travel as exceptions known by their message; ObservableClientWrapper reads the
    // first two.
    internal const string ObserverCompletedMessage = "ObserverCompletedException";
    /// <summary>
    /// Sent as the farewell of streams closed by disposal, and as the error when a dispose command
    /// names no live stream.
    /// </summary>
    internal const string DisposedMessage = "DisposedException";
    /// <summary>
    /// Answered to a move-next that finds the enumerator exhausted; the client then ends its loop
    /// and sends no dispose.
    /// </summary>
    internal const string EnumeratorCompletedMessage = "EnumeratorCompletedException";

    private readonly IMethodCallSerializer _serializer;
    private readonly IMethodBinder _binder;
    private readonly ITargetSelector _selector;
    private readonly IMethodCallInterceptor? _interceptor;
    private readonly SynchronizationContext? _syncContext;
    private readonly IRequestErrorHandler? _errorHandler;
    /// <summary>
    /// Keyed by the client-chosen call id; read and written by concurrently running requests and by
    /// observer callbacks.
    /// </summary>
    private readonly ConcurrentDictionary<int, ILiveStream> _streams = new();
    /// <summary>
    /// Volatile so that requests on other threads see the flag as soon as DisposeAsync sets it.
    /// </summary>
    private volatile bool _disposed;

    public RequestHandler(IMethodCallSerializer serializer, IMethodBinder binder, ITargetSelector selector,
        IMethodCallInterceptor? interceptor, SynchronizationContext? syncContext, IRequestErrorHandler? errorHandler)
    {
        _serializer = serializer;
        _binder = binder;
        _selector = selector;
        _interceptor = interceptor;
        _syncContext = syncContext;
        _errorHandler = errorHandler;
    }

    public async Task HandleRequest(IRequest req)
    {
        MethodCall? call = null;
        // Any failure, from decoding to the target's own exception, is answered as a
        // RemoteException on this request.
        try
        {
            if (_disposed)
                throw new ObjectDisposedException(DisposedMessage);

            // The body is buffered into a pooled, seekable stream and rewound before the
            // serializer reads it.
            using (var ms = new RecyclableMemoryStream(StreamPool.Shared))
            {
                await req.Data.SerializeToStreamAsync(ms).ConfigureAwait(false);
                ms.Position = 0;
                call = await _serializer.DeserializeCallAsync(ms, _binder, _selector, req.Context).ConfigureAwait(false);
            }

            // A null call, or one with no method, is answered as an error.
            if (call?.Method == null)
                throw new InvalidOperationException("No method matches the call's signature.");

            if (call.StreamingInfo is { } info)
            {
                await HandleStreaming(req, call, info).ConfigureAwait(false);
            }
            else
            {
                // Example: a Task<int> method answers with its int, serialized as int; a Task
                // method answers with null, serialized as void.
                var result = await RunOnContext(() => Invoke(call, req.Context)).ConfigureAwait(false);
                await Respond(req, s => _serializer.SerializeResultAsync(s, result, ResultType(call.Method))).ConfigureAwait(false);
            }
        }
        catch (Exception e)
        {
            await Respond(req, ToRemote(e)).ConfigureAwait(false);
        }
        finally
        {
            (call?.Target as IMethodCallFinishedTargetHook)?.OnMethodCallFinished();
        }
    }

    private async Task HandleStreaming(IRequest req, MethodCall call, StreamingMethodCallInfo info)
    {
        // The element type, such as string for IAsyncEnumerable<string>, builds the stream and
        // serializes each value.
        var valueType = ResultType(call.Method);
        switch (info.CallCommand)
        {
            // If starting fails, the exception reaches HandleRequest, and that error is the
            // subscribing request's only answer.
            case StreamingMethodCallCommand.ObserverSubscribe:
                // No answer here: the stream answers once per value, then once at its end.
                await Start((ILiveStream)Activator.CreateInstance(typeof(ObserverStream<>).MakeGenericType(valueType), this, req, info.CallId)!,
                    req, call, info.CallId).ConfigureAwait(false);
                break;

            case StreamingMethodCallCommand.EnumeratorCreateOrMoveNext:
                // The first move-next for a call id creates and starts the enumerator; later ones
                // reuse it.
                if (!_streams.TryGetValue(info.CallId, out var live))
                {
                    live = (ILiveStream)Activator.CreateInstance(typeof(EnumeratorStream<>).MakeGenericType(valueType))!;
                    await Start(live, req, call, info.CallId).ConfigureAwait(false);
                }
                var next = await RunOnContext(() => ((IEnumeratorStream)live).MoveNextAsync()).ConfigureAwait(false);
                // StreamEnd marks exhaustion, so a null element is still sent as a value.
                if (next is StreamEnd)
                {
                    // The stream is removed before the completion answer, so a later dispose for
                    // this id is answered with DisposedException.
                    _streams.TryRemove(info.CallId, out _);
                    live.Close(null);
                    await Respond(req, new RemoteException { Message = EnumeratorCompletedMessage }).ConfigureAwait(false);
                }
                else
                {
                    await Respond(req, s => _serializer.SerializeResultAsync(s, next, valueType)).ConfigureAwait(false);
                }
                break;

            case StreamingMethodCallCommand.EnumeratorCancel:
                // Cancel only trips the token given to GetAsyncEnumerator; the stream stays
                // registered until disposed, and an unknown id is still answered.
                if (_streams.TryGetValue(info.CallId, out var toCancel))
                    ((IEnumeratorStream)toCancel).Cancel();
                await Respond(req, s => _serializer.SerializeResultAsync(s, null, typeof(void))).ConfigureAwait(false);
                break;

            case StreamingMethodCallCommand.EnumeratorDispose:
            case StreamingMethodCallCommand.ObserverDispose:
                // An id that is no longer live, or never was, is answered as an
                // ObjectDisposedException error.
                if (!_streams.TryRemove(info.CallId, out var ended))
                    throw new ObjectDisposedException(DisposedMessage);
                // No farewell: the dispose request's own empty answer is the reply.
                await CloseOnContext(ended, null).ConfigureAwait(false);
                await Respond(req, s => _serializer.SerializeResultAsync(s, null, typeof(void))).ConfigureAwait(false);
                break;

            default:
                throw new NotSupportedException($"Unknown streaming command {info.CallCommand}.");
        }
    }

    /// <summary>
    /// Runs the call and hands its observable or enumerable to the stream, which is live from then
    /// until it ends or is disposed.
    /// </summary>
    private async Task Start(ILiveStream stream, IRequest req, MethodCall call, int callId)
    {
        // Registered before the target runs, so an observable that completes or fails during
        // Subscribe still finds its entry and sends its farewell.
        _streams[callId] = stream;
        try
        {
            await RunOnContext(async () =>
            {
                await stream.StartAsync(await Invoke(call, req.Context).ConfigureAwait(false)).ConfigureAwait(false);
                return null;
            }).ConfigureAwait(false);
        }
        catch
        {
            // The key-value form removes the entry only if it still holds this stream.
            _streams.TryRemove(new KeyValuePair<int, ILiveStream>(callId, stream));
            throw;
        }
    }

    /// <summary>
    /// Ends every live stream: an observer's client is told with DisposedException.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        // Set first, so requests arriving during the sweep are refused.
        _disposed = true;
        // Keys is a snapshot; TryRemove skips any stream that its own end or a dispose command
        // removed meanwhile, so none is closed twice.
        foreach (var id in _streams.Keys)
            if (_streams.TryRemove(id, out var stream))
                await CloseOnContext(stream, new RemoteException { Type = nameof(ObjectDisposedException), Message = DisposedMessage }).ConfigureAwait(false);
    }

    /// <summary>
    /// Ends a stream where its calls run: disposing a subscription reaches the target as a call does.
    /// </summary>
    private Task CloseOnContext(ILiveStream stream, RemoteException? farewell) =>
        RunOnContext(() =>
        {
            stream.Close(farewell);
            return Task.FromResult<object?>(null);
        });

    /// <summary>
    /// The interceptor may wrap the target call; with no interceptor, or one that returns null, the
    /// target is called directly.
    /// </summary>
    private Task<object?> Invoke(MethodCall call, object? context) =>
        _interceptor?.Intercept(call, context, () => InvokeTarget(call)) ?? InvokeTarget(call);

    private static async Task<object?> InvokeTarget(MethodCall call)
    {
        // DoNotWrapExceptions lets the target's own exception reach the client rather than a
        // TargetInvocationException.
        var result = call.Method.Invoke(call.Target, BindingFlags.DoNotWrapExceptions, null, call.Arguments, null);
        // Results that are not tasks, observables and async enumerables among them, are returned
        // unchanged.
        if (result is not Task task)
            return result;
        await task.ConfigureAwait(false);
        // For Task<T>, Result is read by reflection after the await; a plain Task yields null.
        return call.Method.ReturnType.IsGenericType ? call.Method.ReturnType.GetProperty(nameof(Task<object>.Result))!.GetValue(task) : null;
    }

    private Task<object?> RunOnContext(Func<Task<object?>> work)
    {
        // Without a context, or when already on it, the work runs inline.
        if (_syncContext == null || SynchronizationContext.Current == _syncContext)
            return work();

        // Continuations run asynchronously, so the caller does not resume inside the posted
        // callback.
        var tcs = new TaskCompletionSource<object?>(TaskCreationOptions.RunContinuationsAsynchronously);
        _syncContext.Post(async _ =>
        {
            try
            {
                // The posted delegate is async void, so its exceptions are caught here and passed
                // to the task.
                tcs.TrySetResult(await work());
            }
            catch (Exception e)
            {
                tcs.TrySetException(e);
            }
        }, null);
        return tcs.Task;
    }

    /// <summary>
    /// The type a call answers with: T of Task&lt;T&gt;, IObservable&lt;T&gt; and
    /// IAsyncEnumerable&lt;T&gt;; void for Task.
    /// </summary>
    private static Type ResultType(MethodInfo method)
    {
        // Example: IObservable<string> gives string, Task gives void, and a plain int return gives
        // int.
        var type = method.ReturnType;
        if (type == typeof(Task))
            return typeof(void);
        if (type.IsGenericType)
        {
            var definition = type.GetGenericTypeDefinition();
            if (definition == typeof(Task<>) || definition == typeof(IObservable<>) || definition == typeof(IAsyncEnumerable<>))
                return type.GetGenericArguments()[0];
        }
        return type;
    }

    /// <summary>
    /// With an error handler, its text replaces the message; an exception it throws is sent instead.
    /// </summary>
    private RemoteException ToRemote(Exception exception)
    {
        if (_errorHandler == null)
            return new RemoteException(exception);
        string? text;
        try
        {
            text = _errorHandler.HandleError(exception);
        }
        catch (Exception rethrown)
        {
            return new RemoteException(rethrown);
        }
        // A null text from the handler becomes an empty message; the rest of the RemoteException
        // is built from the original exception.
        return new RemoteException(exception) { Message = text ?? string.Empty };
    }

    private Task Respond(IRequest req, RemoteException exception) =>
        Respond(req, s => _serializer.SerializeExceptionAsync(s, exception));

    /// <summary>
    /// Answers are sent with no cancellation from this side.
    /// </summary>
    private static Task Respond(IRequest req, Func<Stream, Task> write) =>
        req.RespondAsync(new SerializedContent(write), CancellationToken.None);

    /// <summary>
    /// Non-generic, so one dictionary holds streams of any element type.
    /// </summary>
    private interface ILiveStream
    {
        Task StartAsync(object? source);

        /// <summary>
        /// Stops the source; a farewell, if given, is the stream's last answer.
        /// </summary>
        void Close(RemoteException? farewell);
    }

    private interface IEnumeratorStream
    {
        /// <summary>
        /// The next value, or StreamEnd.
        /// </summary>
        Task<object?> MoveNextAsync();
        void Cancel();
    }

    /// <summary>
    /// A private sentinel type, so no element of a stream can be mistaken for the end.
    /// </summary>
    private sealed class StreamEnd;

    /// <summary>
    /// Answers the subscribing request once per value, in order.
    /// </summary>
    private sealed class ObserverStream<T>(RequestHandler owner, IRequest req, int callId) : ILiveStream, IObserver<T>
    {
        private readonly object _lock = new();
        /// <summary>
        /// Each answer is chained after the previous one, so values go out in order even when
        /// OnNext is called from several threads.
        /// </summary>
        private Task _tail = Task.CompletedTask;
        private IDisposable? _subscription;
        private bool _ended;

        public Task StartAsync(object? source)
        {
            // Subscribe runs outside the lock, because values or an end may arrive during it.
            var subscription = ((IObservable<T>)source!).Subscribe(this);
            lock (_lock)
            {
                if (!_ended)
                {
                    _subscription = subscription;
                    return Task.CompletedTask;
                }
            }
            // The stream ended during Subscribe, so Close found no subscription to dispose; it is
            // disposed here instead.
            subscription.Dispose();
            return Task.CompletedTask;
        }

        public void OnNext(T value) => Send(s => owner._serializer.SerializeResultAsync(s, value, typeof(T)));

        public void OnCompleted() => End(new RemoteException { Message = ObserverCompletedMessage });

        public void OnError(Exception error) => End(owner.ToRemote(error));

        private void End(RemoteException farewell)
        {
            // Only the path that removes the entry closes the stream; if disposal removed it
            // first, this end is dropped and the disposal's farewell stands.
            if (owner._streams.TryRemove(new KeyValuePair<int, ILiveStream>(callId, this)))
                Close(farewell);
        }

        public void Close(RemoteException? farewell)
        {
            IDisposable? subscription;
            lock (_lock)
            {
                if (_ended)
                    return;
                // The farewell is queued before _ended is set, because Send refuses anything once
                // the stream has ended.
                if (farewell != null)
                    Send(s => owner._serializer.SerializeExceptionAsync(s, farewell));
                _ended = true;
                subscription = _subscription;
            }
            subscription?.Dispose();
        }

        private void Send(Func<Stream, Task> write)
        {
            lock (_lock)
            {
                if (_ended)
                    return;
                // ContinueWith runs whatever the previous answer's outcome, so one failed send
                // does not stop later ones; Unwrap makes the tail wait for the send itself.
                _tail = _tail.ContinueWith(_ => Respond(req, write), TaskScheduler.Default).Unwrap();
            }
        }
    }

    private sealed class EnumeratorStream<T> : ILiveStream, IEnumeratorStream
    {
        private readonly CancellationTokenSource _cancellation = new();
        private IAsyncEnumerator<T>? _enumerator;

        public Task StartAsync(object? source)
        {
            // The stream's own token goes to the enumerator, so Cancel and Close reach the
            // target's iteration.
            _enumerator = ((IAsyncEnumerable<T>)source!).GetAsyncEnumerator(_cancellation.Token);
            return Task.CompletedTask;
        }

        public async Task<object?> MoveNextAsync() =>
            await _enumerator!.MoveNextAsync().ConfigureAwait(false) ? _enumerator.Current : new StreamEnd();

        public void Cancel() => _cancellation.Cancel();

        public void Close(RemoteException? farewell)
        {
            // The farewell is ignored: an enumerator's client learns of the end from the answer to
            // its next request.
            _cancellation.Cancel();
            // DisposeAsync is started without being awaited.
            _ = _enumerator?.DisposeAsync().AsTask();
        }
    }
}
