/*
 * Wires proxies through one Engine and an in-process transport to a service owned by the test.
 * Each test checks one kind of call: plain results, service exceptions, observable and
 * async-enumerable streams, unknown targets, malformed raw requests and handler disposal. Selector
 * maps target names to the service and ErrorText prefixes error messages, so a test can tell the
 * handler's text from the service's. Subject counts its observers and records the context its last
 * unsubscribe ran on, which shows when a remote subscription has ended. Send skips the proxy,
 * pushes raw JSON into the transport and reads the reply as a MethodCallResult.
 */
using System.Text;
using CoreRPC;
using CoreRPC.Routing;
using CoreRPC.Transferable;
using CoreRPC.Transport;
using CynoNor.DiagnosticsProtocol.Protocol;
using CynoNor.DiagnosticsProtocol.Serialization;
using CynoNor.DiagnosticsProtocol.Target;
using CynoNor.DiagnosticsProtocol.Tree;
using Xunit;

namespace CynoNor.Tests;

/// <summary>
/// Calls go from a proxy through the engine and the in-process transport to a service object, as the
/// diagnostics connection joins them. The service is this test's, so that each dispatch rule has a
/// target that shows it; TransportTests call the real TargetHandler.
/// </summary>
public class RpcTests : IAsyncDisposable
{
    /// <summary>
    /// Fixed record that GetProduct returns; the first test compares it member by member after the
    /// round trip.
    /// </summary>
    private static readonly ProductInformation Product = new("App", "Linux",
        new DiagnosticLibraryInformation("1.0.0", "1.0.0"), new EntryAssemblyInformation("App", "1.2.3", ".NET 10", "Debug"),
        new ProcessInformation("app", 42, null) { AppBaseDirectory = "/app" }, new FrameworkInformation("Avalonia", new Version(12, 1, 6)));

    /// <summary>
    /// xUnit creates a new instance per test, so each test gets its own service, engine and
    /// handler.
    /// </summary>
    private readonly TargetService _service = new();
    private readonly Engine _engine = new(new SystemTextJsonMethodCallSerializer(DevToolsSourceGenerationContext.Default), RpcClientContext.Instance);
    private readonly IRequestHandler _handler;
    private readonly InProcessClientTransport _transport;

    public RpcTests()
    {
        // No interceptor and no synchronization context, so calls run wherever the transport
        // delivers them; ErrorText supplies the message for service exceptions.
        _handler = _engine.CreateRequestHandler(new Selector(_service), interceptor: null, syncContext: null, new ErrorText());
        // Every proxy from Proxy<T> goes through this one transport and handler.
        _transport = new InProcessClientTransport(_handler);
    }

    /// <summary>
    /// Selector matches on the target names the extractor produces, which are the interface names.
    /// </summary>
    private T Proxy<T>() where T : class => _engine.CreateProxy<T>(_transport, new AvaloniaTargetNameExtractor());

    /// <summary>
    /// Runs after each test; the disposal test has already disposed the handler once by then.
    /// </summary>
    public ValueTask DisposeAsync() => _handler.DisposeAsync();

    [Fact]
    public async Task Call_reaches_the_service_and_returns_its_result()
    {
        var client = Proxy<ITargetService>();

        // strict makes every member count, not only those on the expected side.
        Assert.Equivalent(Product, await client.GetProduct(), strict: true);
        var ping = new PingPongMessage("ping", new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc), TimeSpan.FromSeconds(7));
        // The service puts "pong:" before the tag, so the reply equals the ping with Tag
        // "pong:ping".
        Assert.Equal(ping with { Tag = "pong:ping" }, await client.PingClient(ping));
        await client.PongClient(ping);
        // PongClient stores its argument, so after the round trip the service holds a value equal
        // to the ping.
        Assert.Equal(ping, _service.Pong);
    }

    [Fact]
    public async Task Service_exception_comes_back_with_the_error_handlers_text()
    {
        // The service throws "no capabilities"; the client gets the same exception type, with
        // ErrorText's message.
        var error = await Assert.ThrowsAsync<InvalidOperationException>(() => Proxy<ITargetService>().GetCapabilities());

        Assert.Equal("handled: no capabilities", error.Message);
        Assert.Equal(true, error.Data["IsRemoteException"]);
    }

    [Fact]
    public async Task Observable_streams_values_then_completion_and_dispose_stops_it()
    {
        var client = Proxy<ITargetService>();
        var received = new Collector();

        // The using ends the subscription only after completion has arrived.
        using (client.PingServer().Subscribe(received))
        {
            _service.Pings.Publish(Ping("a"));
            _service.Pings.Publish(Ping("b"));
            _service.Pings.Complete();
            // Values and completion reach the collector asynchronously, so the test waits for
            // completion.
            await received.Completed.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }
        Assert.Equal(["a", "b"], received.Tags);

        var second = new Collector();
        var subscription = client.PingServer().Subscribe(second);
        _service.Pings.Publish(Ping("c"));
        // Waits for "c" to arrive before disposing.
        await second.Next.Task.WaitAsync(TimeSpan.FromSeconds(10));
        subscription.Dispose();
        // Disposing on the client side completes its observer normally; an error would make this
        // await throw.
        await second.Completed.Task.WaitAsync(TimeSpan.FromSeconds(10));
        // No observer remains at the service, so "d" goes nowhere and Tags keep only "c".
        _service.Pings.Publish(Ping("d"));

        Assert.Equal(["c"], second.Tags);
        // Zero shows the service-side subscription has been removed.
        Assert.Equal(0, _service.Pings.Count);
    }

    [Fact]
    public async Task Async_enumerable_streams_each_value_then_ends()
    {
        var values = new List<int>();
        // Count(3) yields 1, 2 and 3, each after a Task.Yield.
        await foreach (var value in Proxy<ICounter>().Count(3))
            values.Add(value);

        Assert.Equal([1, 2, 3], values);
    }

    [Fact]
    public async Task Unknown_target_fails_the_call()
    {
        // Selector returns null for ITreeService, and the handler answers with this message.
        var error = await Assert.ThrowsAsync<InvalidOperationException>(() => Proxy<ITreeService>().GetAvailableTrees());
        Assert.Contains("No target serves this call.", error.Message);
    }

    [Theory]
    [InlineData("""{"Target":"ITargetService","MethodSignature":"AAAA"}""", "No method matches the call's signature.")]
    [InlineData("""{"Target":"ITargetService",""", "JsonReaderException")]
    public async Task Malformed_request_is_answered_with_an_error(string request, string expected)
    {
        var answer = await Send(request);

        Assert.NotNull(answer.Exception);
        // Type and message are joined, so the parse case can match on the exception's type name.
        Assert.Contains(expected, answer.Exception.Type + answer.Exception.Message);
    }

    [Fact]
    public async Task Dispose_ends_live_streams_and_refuses_later_calls()
    {
        var client = Proxy<ITargetService>();
        var received = new Collector();
        // Left undisposed on purpose: disposing the handler has to end it.
        client.PingServer().Subscribe(received);
        // With the in-process transport the subscription has reached the service by the time
        // Subscribe returns.
        Assert.Equal(1, _service.Pings.Count);

        // Disposing completes the live stream at the client, drops the service's observer, and
        // makes later calls throw ObjectDisposedException.
        await _handler.DisposeAsync();

        await received.Completed.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(0, _service.Pings.Count);
        await Assert.ThrowsAsync<ObjectDisposedException>(() => client.GetProduct());
    }

    [Fact]
    public async Task Subscription_ends_on_the_context_its_calls_run_on()
    {
        // Posts work to the thread pool and sets itself as current there, so the service can see
        // which context its unsubscribe ran on.
        var context = new ThreadPoolContext();
        // This handler dispatches calls through that context; await using disposes it when the
        // test ends.
        await using var handler = _engine.CreateRequestHandler(new Selector(_service), null, context, new ErrorText());
        var client = _engine.CreateProxy<ITargetService>(new InProcessClientTransport(handler), new AvaloniaTargetNameExtractor());
        var subscription = client.PingServer().Subscribe(new Collector());
        // Polls up to 400 times at 25 ms, about 10 seconds, because calls now arrive through the
        // pool.
        for (var i = 0; i < 400 && _service.Pings.Count == 0; i++)
            await Task.Delay(25);

        subscription.Dispose();
        // Polls the same way until the unsubscribe has reached the service.
        for (var i = 0; i < 400 && _service.Pings.Count > 0; i++)
            await Task.Delay(25);

        Assert.Equal(0, _service.Pings.Count);
        // Subject recorded SynchronizationContext.Current at unsubscribe, so that call ran on the
        // handler's context.
        Assert.Same(context, _service.Pings.UnsubscribedOn);
    }

    /// <summary>
    /// The timestamp is fixed; these tests compare tags only.
    /// </summary>
    private static PingPongMessage Ping(string tag) => new(tag, DateTime.UnixEpoch);

    /// <summary>
    /// Runs what is posted on the thread pool, as the current context there.
    /// </summary>
    private sealed class ThreadPoolContext : SynchronizationContext
    {
        /// <summary>
        /// Each callback runs on a pool thread with this instance set as current before it runs.
        /// </summary>
        public override void Post(SendOrPostCallback d, object? state) => ThreadPool.QueueUserWorkItem(_ =>
        {
            SetSynchronizationContext(this);
            d(state);
        });
    }

    private async Task<MethodCallResult> Send(string json)
    {
        // Completed by Answer with the parsed reply, or faulted through OnException.
        var answer = new TaskCompletionSource<MethodCallResult>();
        // The JSON is written as-is as the request body, with no proxy involved.
        _transport.SendMessage(new Raw(json), new Answer(answer), CancellationToken.None);
        return await answer.Task.WaitAsync(TimeSpan.FromSeconds(10));
    }

    private sealed class Raw(string json) : IContent
    {
        public Task SerializeToStreamAsync(Stream stream) => stream.WriteAsync(Encoding.UTF8.GetBytes(json)).AsTask();

        public bool TryComputeLength(out long length)
        {
            // Reports the UTF-8 byte count, not the character count, matching what
            // SerializeToStreamAsync writes.
            length = Encoding.UTF8.GetByteCount(json);
            return true;
        }
    }

    private sealed class Answer(TaskCompletionSource<MethodCallResult> answer) : IResponseHandler
    {
        public async Task<bool> OnResponse(Stream stream)
        {
            // Asks for a JsonNode result so any reply shape parses; errors arrive in the result's
            // Exception.
            answer.SetResult(await new SystemTextJsonMethodCallSerializer(DevToolsSourceGenerationContext.Default)
                .DeserializeResultAsync(stream, typeof(System.Text.Json.Nodes.JsonNode)));
            return false;
        }

        public void OnException(Exception exception) => answer.SetException(exception);
    }

    private sealed class ErrorText : IRequestErrorHandler
    {
        /// <summary>
        /// "no capabilities" becomes "handled: no capabilities".
        /// </summary>
        public string HandleError(Exception exception) => "handled: " + exception.Message;
    }

    private sealed class Selector(TargetService service) : ITargetSelector
    {
        /// <summary>
        /// Both interfaces resolve to the one service; any other name gives null, which the handler
        /// reports as "No target serves this call."
        /// </summary>
        public object? GetTarget(string target, object? callContext) =>
            target is nameof(ITargetService) or nameof(ICounter) ? service : null;
    }

    internal interface ICounter
    {
        IAsyncEnumerable<int> Count(int to);
    }

    private sealed class TargetService : ITargetService, ICounter
    {
        public Subject<PingPongMessage> Pings { get; } = new();
        public PingPongMessage? Pong { get; private set; }

        public Task<ProductInformation> GetProduct() => Task.FromResult(Product);

        /// <summary>
        /// Throws directly instead of returning a faulted task; the handler still turns it into an
        /// error reply.
        /// </summary>
        public Task<TargetCapabilities> GetCapabilities() => throw new InvalidOperationException("no capabilities");

        public Task<PingPongMessage> PingClient(PingPongMessage ping) => Task.FromResult(ping with { Tag = "pong:" + ping.Tag });

        public IObservable<PingPongMessage> PingServer() => Pings;

        public Task PongClient(PingPongMessage pong)
        {
            Pong = pong;
            return Task.CompletedTask;
        }

        public Task NotifyDisconnect() => Task.CompletedTask;

        /// <summary>
        /// Yields 1 through to; for a to of 0 or less it yields nothing.
        /// </summary>
        public async IAsyncEnumerable<int> Count(int to)
        {
            for (var i = 1; i <= to; i++)
            {
                await Task.Yield();
                yield return i;
            }
        }
    }

    /// <summary>
    /// Keeps observers in a locked list and has no completed state. Complete notifies the current
    /// observers but keeps them, so Publish still reaches them afterwards.
    /// </summary>
    internal sealed class Subject<T> : IObservable<T>
    {
        private readonly List<IObserver<T>> _observers = [];

        public int Count
        {
            get { lock (_observers) return _observers.Count; }
        }

        public SynchronizationContext? UnsubscribedOn { get; private set; }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            // The same observer subscribed twice is held twice; each dispose removes one entry.
            lock (_observers) _observers.Add(observer);
            return new Unsubscribe(() =>
            {
                // Recorded before removal, on whatever thread runs the dispose.
                UnsubscribedOn = SynchronizationContext.Current;
                lock (_observers) _observers.Remove(observer);
            });
        }

        public void Publish(T value)
        {
            // Works on a snapshot taken under the lock and calls outside it, so an observer may
            // unsubscribe during OnNext.
            foreach (var observer in Snapshot()) observer.OnNext(value);
        }

        public void Complete()
        {
            foreach (var observer in Snapshot()) observer.OnCompleted();
        }

        private IObserver<T>[] Snapshot()
        {
            lock (_observers) return _observers.ToArray();
        }

        private sealed class Unsubscribe(Action action) : IDisposable
        {
            public void Dispose() => action();
        }
    }

    private sealed class Collector : IObserver<PingPongMessage>
    {
        public List<string> Tags { get; } = [];
        /// <summary>
        /// Continuations run asynchronously, so a test awaiting these does not resume inside the
        /// transport's callback.
        /// </summary>
        public TaskCompletionSource Next { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
        public TaskCompletionSource Completed { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public void OnNext(PingPongMessage value)
        {
            lock (Tags) Tags.Add(value.Tag);
            // Many values may arrive; only the first completes Next.
            Next.TrySetResult();
        }

        public void OnCompleted() => Completed.TrySetResult();

        /// <summary>
        /// An error faults Completed, so a test awaiting it fails with the stream's exception.
        /// </summary>
        public void OnError(Exception error) => Completed.TrySetException(error);
    }
}
