// STAND-IN for the external developer-tools program that the diagnostics library (001) starts and
// connects to. It is not the real tools (no UI): a console program that reuses 001's protocol,
// CoreRPC, NamedPipeMessaging and single-instance lock. It takes the activation arguments
// (--connect --session-id S --named-pipe P | --http-port N) on its command line or over
// NamedPipeMessaging, connects to the app over the named pipe, or serves the HTTP endpoints the
// app connects to, prints the app's product info and capabilities, and then answers the typed
// commands of Commands.cs. "quit", end of input with --exit-on-eof, or a termination signal
// disconnects and exits.
// Start by hand: dotnet run --project stubs/DevTools -- [--named-pipe P | --http-port N]
using System.Runtime.InteropServices;
using Avalonia.Reactive;
using CynoNor.DiagnosticsProtocol.Protocol;
using CynoNor.DiagnosticsSupport;
using CynoNor.DiagnosticsSupport.Messaging;
using DevTools;
using static CynoNor.DiagnosticsProtocol.Protocol.DiagnosticsConsts.Args;

return await new Tools().RunAsync(args.Where(a => a != "--").ToArray());

internal sealed class Tools
{
    private readonly SemaphoreSlim _gate = new(1, 1);
    private readonly TaskCompletionSource _quit = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private Session? _session;

    public async Task<int> RunAsync(string[] args)
    {
        var messaging = new NamedPipeMessaging(DiagnosticsConsts.DevToolsAppId);
        using var instance = new SingleInstanceLock(new ApplicationEnvironment()).TryTakeLock();
        if (instance is null)
        {
            Console.WriteLine("DevTools: already running; handing the arguments over.");
            return await messaging.SendArguments(args, TimeSpan.FromSeconds(10), CancellationToken.None) ? 0 : 1;
        }

        using var listening = messaging.ListenForArguments()
            .Subscribe(new AnonymousObserver<string[]>(activation => _ = ActivateAsync(activation)));
        using var http = Arg(args, HttpPortArgumentName) is { } port ? new HttpStreamingServer(int.Parse(port)) : null;
        if (http != null)
        {
            http.SessionStarted += (id, transport) => _ = AttachAsync(new Session(id, transport));
            Console.WriteLine($"DevTools: serving http://localhost:{Arg(args, HttpPortArgumentName)}/");
        }
        if (Arg(args, NamedPipeArgumentName) != null)
            await ActivateAsync(args);

        using var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, Quit);
        using var interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, Quit);
        Console.WriteLine($"DevTools: ready; commands: {string.Join(", ", Commands.All.Keys)}, quit");
        _ = Task.Run(() => ReadCommandsAsync(args.Contains("--exit-on-eof")));
        await _quit.Task;

        if (_session != null)
            await _session.DisposeAsync();
        Console.WriteLine("DevTools: bye");
        return 0;
    }

    private void Quit(PosixSignalContext context)
    {
        context.Cancel = true;
        _quit.TrySetResult();
    }

    private async Task ReadCommandsAsync(bool exitOnEof)
    {
        while (Console.ReadLine() is { } line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words is ["quit"])
            {
                _quit.TrySetResult();
                return;
            }
            if (words.Length > 0)
                await RunCommandAsync(words[0], words[1..]);
        }
        if (exitOnEof || !Console.IsInputRedirected)
            _quit.TrySetResult();
    }

    private async Task RunCommandAsync(string name, string[] words)
    {
        if (!Commands.All.TryGetValue(name, out var command))
            Console.WriteLine($"DevTools: unknown command '{name}'; commands: {string.Join(", ", Commands.All.Keys)}, quit");
        else if (_session is not { Transport.IsClosed: false } session)
            Console.WriteLine("DevTools: no app is connected");
        else
        {
            try
            {
                Console.WriteLine($"> {name} {string.Join(' ', words)}");
                await command.Run(session, words);
            }
            catch (Exception e)
            {
                Console.WriteLine($"DevTools: {name} failed: {e.Message}");
            }
        }
    }

    /// <summary>
    /// Activation arguments from the app: connect over its pipe, or, for a session already
    /// connected, show that it is alive.
    /// </summary>
    private async Task ActivateAsync(string[] args)
    {
        var sessionId = Arg(args, SessionIdArgumentName) ?? "manual";
        Console.WriteLine($"DevTools: activation {string.Join(' ', args).Trim()}");
        await _gate.WaitAsync();
        try
        {
            if (_session is { Transport.IsClosed: false } live && live.Id == sessionId)
                await RunCommandAsync("ping", []);
            else if (Arg(args, NamedPipeArgumentName) is { } pipe)
            {
                var version = DiagnosticsConsts.ProtocolVersion;
                using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
                var transport = await NamedPipeClientTransport.ConnectAsync(pipe,
                    [(byte)version.Major, (byte)version.Minor, (byte)version.Build], (int)DiagnosticsConsts.MaxContentLength, timeout.Token);
                await AttachAsync(new Session(sessionId, transport));
            }
        }
        catch (Exception e)
        {
            Console.WriteLine($"DevTools: could not connect: {e.Message}");
        }
        finally
        {
            _gate.Release();
        }
    }

    private async Task AttachAsync(Session session)
    {
        var previous = Interlocked.Exchange(ref _session, session);
        if (previous != null)
            await previous.DisposeAsync();
        session.Transport.Closed += reason => Console.WriteLine($"DevTools: session {session.Id} closed: {reason.Message}");
        Console.WriteLine($"DevTools: connected, session {session.Id}");
        await RunCommandAsync("product", []);
        await RunCommandAsync("capabilities", []);
    }

    private static string? Arg(string[] args, string name) =>
        Array.IndexOf(args, name) is var i and >= 0 && i + 1 < args.Length ? args[i + 1] : null;
}
