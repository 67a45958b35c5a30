/*
 * Runs the app-side diagnostics hosts (named pipe, HTTP polling and in-process) and the activation
 * manager against tools-side clients in the same process. Each test gets a connection from
 * Factory() or a manager from Manager(), then connects tools and checks both directions: a
 * GetProduct call from the tools returning "Test app", and a ping from the app coming back as the
 * same message. Failures on the app side show up through the task from WaitForDisconnected, either
 * faulting or completing. The activation tests count lines in a RecordingLogger to tell which
 * branch ActivateAsync took on each call.
 */
using Avalonia.Headless.XUnit;
using Avalonia.Reactive;
using CoreRPC;
using CynoNor.DiagnosticsProtocol.Protocol;
using CynoNor.DiagnosticsProtocol.Serialization;
using CynoNor.DiagnosticsProtocol.Target;
using CynoNor.DiagnosticsSupport;
using CynoNor.DiagnosticsSupport.Protocol;
using DevTools;
using Xunit;
using static CynoNor.Tests.DiagnosticsHelpers;

namespace CynoNor.Tests;

/// <summary>
/// The app-side hosts of each transport with a tools-side client in this process, through the
/// connection factory and manager as the entry point joins them to the real TargetHandler.
/// </summary>
public class TransportTests
{
    /// <summary>
    /// A fresh id and the current time make every ping distinct, so the equality checks below can
    /// only pass if this exact message comes back.
    /// </summary>
    private static PingPongMessage Ping() => new(Guid.NewGuid().ToString("N"), DateTime.UtcNow);

    [AvaloniaFact]
    public async Task Named_pipe_carries_calls_and_streams_between_app_and_tools()
    {
        var pipe = PipeName();
        await using var connection = Factory().StartNamedPipes("s1", pipe);
        await using var tools = await ConnectTools(pipe);

        Assert.Equal("Test app", (await tools.Target.GetProduct()).ProductName);
        // The app's ping goes out on the tools' PingServer stream and their pong comes back as a call.
        var ping = Ping();
        // The token's timer bounds the round trip to Wait instead of letting a lost pong stall the
        // test.
        Assert.Equal(ping, await connection.PingServer(ping, new CancellationTokenSource(Wait).Token));
    }

    [AvaloniaFact]
    public async Task Wrong_handshake_is_refused_and_ends_the_connection()
    {
        var pipe = PipeName();
        await using var connection = Factory().StartNamedPipes("s1", pipe);
        // The disconnect task is taken before the bad client connects, so it is already in place
        // when the refusal ends the connection.
        var disconnected = connection.WaitForDisconnected(new CancellationTokenSource(Wait).Token);

        // [9, 9, 9] differs from the VersionBytes the good clients send, so both ends fail: the
        // client throws here, and the app's disconnect task faults with "Handshake refused".
        await Assert.ThrowsAsync<InvalidDataException>(() => NamedPipeClientTransport.ConnectAsync(pipe, [9, 9, 9], int.MaxValue,
            new CancellationTokenSource(Wait).Token));

        var error = await Assert.ThrowsAsync<InvalidDataException>(() => disconnected);
        Assert.Contains("Handshake refused", error.Message);
    }

    [AvaloniaFact]
    public async Task Pipe_closed_mid_call_ends_the_connection_cleanly()
    {
        var pipe = PipeName();
        await using var connection = Factory().StartNamedPipes("s1", pipe);
        var disconnected = connection.WaitForDisconnected(new CancellationTokenSource(Wait).Token);
        // A raw pipe stream is used instead of NamedPipeClientTransport so the test can write
        // frames by hand and close without reading anything back.
        var tools = new System.IO.Pipes.NamedPipeClientStream(".", pipe, System.IO.Pipes.PipeDirection.InOut);
        await tools.ConnectAsync(new CancellationTokenSource(Wait).Token);
        using var call = new MemoryStream();
        // Serializes a GetProduct call with no arguments, using the same source-generated JSON
        // context the tools use.
        await new SystemTextJsonMethodCallSerializer(DevToolsSourceGenerationContext.Default).SerializeCallAsync(call, RpcClientContext.Instance,
            nameof(ITargetService), new CoreRPC.Transferable.MethodCall { Method = typeof(ITargetService).GetMethod(nameof(ITargetService.GetProduct))!, Arguments = [] });
        // Frames are written as written here: VersionBytes' length and bytes, int.MaxValue, 1,
        // then the call's length and bytes, each int in BitConverter's machine byte order.
        await tools.WriteAsync((byte[])[.. BitConverter.GetBytes(VersionBytes.Length), .. VersionBytes, .. BitConverter.GetBytes(int.MaxValue),
            .. BitConverter.GetBytes(1), .. BitConverter.GetBytes((int)call.Length), .. call.ToArray()]);

        // The tools leave with the handshake reply and the answer unread.
        await Task.Delay(500);
        await tools.DisposeAsync();

        // The task only has to complete: a fault would fail the test, which is what "cleanly"
        // means here.
        await disconnected;
    }

    [AvaloniaFact]
    public async Task Next_activation_keeps_tools_that_answer_the_ping_and_replaces_tools_that_do_not()
    {
        var logger = new RecordingLogger();
        var pipe = PipeName();
        var protocol = new NamedPipeDeveloperToolsProtocol(pipe);
        var manager = Manager(logger);
        var runner = new NoOpDeveloperToolsRunner();
        // The first activation starts the pipe host that ConnectTools joins next.
        await manager.ActivateAsync(protocol, runner, CancellationToken.None);
        await using (var tools = await ConnectTools(pipe))
        {
            await tools.Target.GetProduct();
            // These tools answered GetProduct and are still connected, so this activation keeps
            // them and logs the "alive" line once, and they go on getting answers.
            await manager.ActivateAsync(protocol, runner, CancellationToken.None);

            Assert.Equal(1, logger.Count("Connection is already established and alive"));
            Assert.Equal("Test app", (await tools.Target.GetProduct()).ProductName);
        }
        // This runs after the first tools have disposed, so the next client below has a host to
        // connect to.
        await manager.ActivateAsync(protocol, runner, CancellationToken.None);

        // These tools never answer the app's ping, so the next activation takes a new connection.
        using var silent = await NamedPipeClientTransport.ConnectAsync(pipe, VersionBytes, int.MaxValue, new CancellationTokenSource(Wait).Token);
        // Completes when the silent client's transport reports Closed, and
        // RunContinuationsAsynchronously keeps the awaiting code off the thread that raises the
        // event.
        var closed = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        silent.Closed += _ => closed.TrySetResult();
        // The silent client never answers the ping, so this activation logs "failed to respond",
        // the old connection closes, and new tools can join at once.
        await manager.ActivateAsync(protocol, runner, CancellationToken.None);

        Assert.Equal(1, logger.Count("Existing connection failed to respond"));
        await closed.Task.WaitAsync(Wait);
        await using var again = await ConnectTools(pipe);
        Assert.Equal("Test app", (await again.Target.GetProduct()).ProductName);
    }

    [AvaloniaFact]
    public async Task Http_tools_server_reaches_the_app_through_its_streaming_host()
    {
        var port = FreePort();
        var started = new TaskCompletionSource<Session>(TaskCreationOptions.RunContinuationsAsynchronously);
        using var server = new HttpStreamingServer(port);
        // Only the first session is kept, because TrySetResult ignores any later calls.
        server.SessionStarted += (id, transport) => started.TrySetResult(new Session(id, transport));

        // Here the app connects out to the tools' HTTP server, the reverse of the pipe case.
        await using var connection = await Factory().StartHttpPollingAsync("s-http", new Uri($"http://localhost:{port}/"),
            new CancellationTokenSource(Wait).Token);
        await using var tools = await started.Task.WaitAsync(Wait);

        // The session id the tools see is the one the app passed to StartHttpPollingAsync.
        Assert.Equal("s-http", tools.Id);
        Assert.Equal("Test app", (await tools.Target.GetProduct()).ProductName);
        var ping = Ping();
        Assert.Equal(ping, await connection.PingServer(ping, new CancellationTokenSource(Wait).Token));
        // The tools going away ends the app's connection without an error.
        server.Dispose();
        // Disposing the server must end the app's connection without a fault, or this await would
        // throw.
        await connection.WaitForDisconnected(new CancellationTokenSource(Wait).Token);
    }

    [AvaloniaFact]
    public async Task Http_connect_retries_each_second_until_its_timeout()
    {
        var logger = new RecordingLogger();
        var manager = Manager(logger);
        // Nothing listens on the free port, so every attempt fails until the 3.5 s timeout.
        var protocol = new HttpDeveloperToolsProtocol(new Uri($"http://localhost:{FreePort()}/"), TimeSpan.FromSeconds(3.5));

        await Assert.ThrowsAsync<DiagnosticsActivationException>(
            () => manager.ActivateAsync(protocol, new NoOpDeveloperToolsRunner(), CancellationToken.None));

        // With a retry each second, a 3.5 s timeout leaves room for retries at about 1, 2 and 3 s,
        // but only two are required, followed by exactly one timeout line and the exception.
        Assert.True(logger.Count("Retrying") >= 2);
        Assert.Equal(1, logger.Count("timeout reached"));
    }

    [AvaloniaFact]
    public async Task Second_activation_while_one_is_pending_returns_at_once()
    {
        var logger = new RecordingLogger();
        var manager = Manager(logger);
        // The runner's gate is never completed here, so the first activation stays pending.
        var runner = new RecordingRunner(new TaskCompletionSource());
        var protocol = new NamedPipeDeveloperToolsProtocol(PipeName());
        using var cancel = new CancellationTokenSource();

        var first = manager.ActivateAsync(protocol, runner, cancel.Token);
        // The second call has to finish within Wait even though the first one is still pending.
        await manager.ActivateAsync(protocol, runner, CancellationToken.None).WaitAsync(Wait);

        Assert.False(first.IsCompleted);
        // Only one run was recorded, so the second call started no runner of its own.
        Assert.Single(runner.Runs);
        Assert.Equal(1, logger.Count("Another connection is already in process"));
        // Completing the gate and then cancelling lets the pending first activation finish, so the
        // test can await it.
        runner.Gate!.SetResult();
        cancel.Cancel();
        await first.WaitAsync(Wait);
    }

    [AvaloniaFact]
    public async Task In_process_client_calls_the_app_in_the_same_process()
    {
        var manager = Manager();

        // The local runner together with the in-process protocol lets InProcessService hand out a
        // tools-side service that calls the app directly.
        await manager.ActivateAsync(new InProcessDeveloperToolsProtocol(), DeveloperToolsRunner.Local, CancellationToken.None);

        var target = InProcessService<ITargetService>();
        Assert.Equal("Test app", (await target.GetProduct()).ProductName);
    }
}
