/*
 * Exposes a remote streaming call as an IObservable<T>. Each Subscribe builds a Subscription,
 * which sends an ObserverSubscribe command through the streaming invoker and registers itself as
 * the IResponseHandler for the replies. Each reply stream is deserialized: a value goes to the
 * observer's OnNext, two sentinel exception messages end the stream as completion, and any other
 * exception becomes OnError. Observer calls are posted to the SynchronizationContext captured in
 * Listen when there is one. Disposing cancels the token, sends ObserverDispose through the plain
 * invoker, and completes the observer if nothing has ended it yet.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CoreRPC.Serialization;
using CoreRPC.Transferable;
using CoreRPC.Transport;

namespace CoreRPC.Utility;

/// <summary>
/// Holds the call setup only; every Subscribe gets its own Subscription, cancellation source and
/// completion flags.
/// </summary>
internal class ObservableClientWrapper<T> : IObservable<T>
{
    private readonly string _targetName;
    private readonly MethodCall _baseMethodCall;
    private readonly IMethodCallSerializer _serializer;
    private readonly IClientMethodCallObserver? _methodCallObserver;

    private readonly Action<MethodCall, IResponseHandler, CancellationToken> _streamingInvoker;
    private readonly Func<MethodCall, Task<MethodCallResult>> _invoker;

    public ObservableClientWrapper(
        string targetName, MethodCall baseMethodCall, IMethodCallSerializer serializer, IClientMethodCallObserver? methodCallObserver, 
        Action<MethodCall, IResponseHandler, CancellationToken> streamingInvoker, Func<MethodCall, Task<MethodCallResult>> invoker)
    {
        _targetName = targetName;
        _baseMethodCall = baseMethodCall;
        _serializer = serializer;
        _methodCallObserver = methodCallObserver;
        _streamingInvoker = streamingInvoker;
        _invoker = invoker;
    }

    public IDisposable Subscribe(IObserver<T> observer)
    {
        Subscription subscription = new Subscription(
            _targetName, _baseMethodCall, _serializer, _methodCallObserver, 
            _streamingInvoker, _invoker, observer);
        // Listen runs before Subscribe returns, and any failure it meets reaches the observer as
        // OnError rather than being thrown from Subscribe.
        subscription.Listen();
        return subscription;
    }

    private sealed class Subscription : IDisposable, IAsyncDisposable, IResponseHandler
    {
        private readonly string _targetName;
        private readonly MethodCall _baseMethodCall;
        private readonly IMethodCallSerializer _serializer;
        private readonly IClientMethodCallObserver? _methodCallObserver;
        
        private readonly Action<MethodCall, IResponseHandler, CancellationToken> _streamingInvoker;
        private readonly Func<MethodCall, Task<MethodCallResult>> _invoker;
        private readonly IObserver<T> _observer;

        private readonly CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Null when Listen ran without a current context; observer calls then run on whichever
        /// thread delivers the response.
        /// </summary>
        private SynchronizationContext? _synchronizationContext;
        /// <summary>
        /// Assigned in Listen and passed to the call observer with every response, terminal ones
        /// included.
        /// </summary>
        private MethodCall _subscribeCommand = null!;

        /// <summary>
        /// Set by the first OnError or OnCompleted so the observer receives at most one terminal
        /// notification.
        /// </summary>
        private bool _hasCompleted;
        private bool _hasDisposed;

        public Subscription(
            string targetName, MethodCall baseMethodCall, IMethodCallSerializer serializer, 
            IClientMethodCallObserver? methodCallObserver, 
            Action<MethodCall, IResponseHandler, CancellationToken> streamingInvoker, Func<MethodCall, Task<MethodCallResult>> invoker, IObserver<T> observer)
        {
            _targetName = targetName;
            _baseMethodCall = baseMethodCall;
            _serializer = serializer;
            _methodCallObserver = methodCallObserver;
            _streamingInvoker = streamingInvoker;
            _invoker = invoker;
            _observer = observer;

            _cancellationTokenSource = new CancellationTokenSource();
        }

        public void Listen()
        {
            try
            {
                _synchronizationContext = SynchronizationContext.Current;
                _subscribeCommand = CreateCommand(StreamingMethodCallCommand.ObserverSubscribe);
                _streamingInvoker.Invoke(_subscribeCommand, this, _cancellationTokenSource.Token);
            }
            catch (Exception e)
            {
                OnException(e);
            }
        }

        public void Dispose()
        {
            // DisposeAsync sets the flag and cancels the token before its first await, so both are
            // done when this returns even if the dispose command is still pending.
            DisposeAsync();
        }

        public async ValueTask DisposeAsync()
        {
            // Also skips the dispose command after the server reported DisposedMessage, because
            // OnResponse sets this flag in that case.
            if (_hasDisposed)
            {
                return;
            }

            _hasDisposed = true;
            _cancellationTokenSource.Cancel();
            try
            {
                // A failed dispose command is swallowed so the observer still gets completed
                // below.
                await _invoker.Invoke(CreateCommand(StreamingMethodCallCommand.ObserverDispose));
            }
            catch
            {
                // ignored
            }

            // After an earlier OnError or OnCompleted the observer gets no further call.
            if (!_hasCompleted)
            {
                OnCompleted();
            }
        }

        /// <summary>
        /// CallId is this Subscription's hash code, so the subscribe and dispose commands of one
        /// subscription carry the same id together with the base call's method and arguments.
        /// </summary>
        private MethodCall CreateCommand(StreamingMethodCallCommand command)
        {
            return new MethodCall()
            {
                Method = _baseMethodCall.Method,
                Arguments = _baseMethodCall.Arguments,
                StreamingInfo = new StreamingMethodCallInfo()
                {
                    CallId = GetHashCode(),
                    CallCommand = command
                }
            };
        }

        /// <summary>
        /// Returns true only after a value was delivered; it returns false for every terminal
        /// outcome and for responses arriving after completion or disposal.
        /// </summary>
        public async Task<bool> OnResponse(Stream stream)
        {
            if (_hasCompleted || _hasDisposed)
            {
                return false;
            }

            try
            {
                MethodCallResult methodCallResult = await _serializer.DeserializeResultAsync(stream, typeof(T)).ConfigureAwait(false);
                _methodCallObserver?.OnResponse(_targetName, _subscribeCommand, methodCallResult);
                if (methodCallResult.Exception != null)
                {
                    // The sentinels are recognised by exact message text, so a differently worded
                    // message falls through to OnError.
                    if (methodCallResult.Exception.Message == RequestHandler.ObserverCompletedMessage)
                    {
                        OnCompleted();
                        return false;
                    }

                    if (methodCallResult.Exception.Message == RequestHandler.DisposedMessage)
                    {
                        // Marking disposed here stops a later DisposeAsync from sending
                        // ObserverDispose for a stream the server already closed.
                        _hasDisposed = true;
                        _cancellationTokenSource.Cancel();
                        OnCompleted();
                        return false;
                    }

                    OnException(methodCallResult.Exception.ToException());
                    return false;
                }

                // A result of the wrong type throws InvalidCastException here, which the catch
                // below turns into OnError.
                T value = (T)methodCallResult.Result!;
                OnNext(value);
                return true;
            }
            catch (Exception e)
            {
                OnException(e);
                return false;
            }
        }

        /// <summary>
        /// Transport-level failures are reported to the call observer wrapped in a RemoteException,
        /// then take the same terminal path as other errors.
        /// </summary>
        void IResponseHandler.OnException(Exception exception)
        {
            _methodCallObserver?.OnResponse(
                _targetName, _subscribeCommand, new MethodCallResult()
                {
                    Exception = new RemoteException(exception)
                });
            OnException(exception);
        }

        public void OnException(Exception exception)
        {
            if (_hasCompleted)
            {
                return;
            }

            _hasCompleted = true;
            // The observer and exception are passed as tuple state so the static lambda captures
            // nothing.
            if (_synchronizationContext != null)
            {
                _synchronizationContext.Post(static t =>
                {
                    (IObserver<T> observer, Exception exception) = ((IObserver<T>, Exception))t!;
                    observer.OnError(exception);
                }, (_observer, exception));
            }
            else
            {
                _observer.OnError(exception);
            }
        }

        private void OnNext(T value)
        {
            // OnResponse checks completion first, so this throw arises only if completion happens
            // during deserialization; the catch then calls OnException, which returns because the
            // stream already ended.
            if (_hasCompleted)
            {
                throw new InvalidOperationException("Already completed");
            }

            if (_synchronizationContext != null)
            {
                _synchronizationContext.Post(static t =>
                {
                    (IObserver<T> observer, T? value) = ((IObserver<T>, T?))t!;
                    observer.OnNext(value!);
                }, (_observer, value));
            }
            else
            {
                _observer.OnNext(value);
            }
        }

        private void OnCompleted()
        {
            if (_hasCompleted)
            {
                return;
            }

            _hasCompleted = true;
            if (_synchronizationContext != null)
            {
                // Same posting scheme as OnNext and OnException, with the observer alone as state.
                _synchronizationContext.Post(static t => ((IObserver<T>)t!).OnCompleted(), _observer);
            }
            else
            {
                _observer.OnCompleted();
            }
        }
    }
}
