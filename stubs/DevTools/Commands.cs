// STAND-IN code: the typed commands of the external developer-tools program. Each calls the
// connected app's services and prints what comes back. A command is one entry of the table below.
using System.Text.Json;
using CynoNor.DiagnosticsProtocol.Serialization;
using CynoNor.DiagnosticsProtocol.Target;

namespace DevTools;

internal static class Commands
{
    private static readonly JsonSerializerOptions s_print = new(DevToolsSourceGenerationContext.Default.Options) { WriteIndented = true };

    /// <summary>
    /// Name, what it shows, and the call: the session and the words typed after the name.
    /// </summary>
    public static readonly Dictionary<string, (string Help, Func<Session, string[], Task> Run)> All = new()
    {
        ["product"] = ("the app's product information", async (session, _) => Print(await session.Target.GetProduct())),
        ["capabilities"] = ("the services and methods the app serves", async (session, _) => Print(await session.Target.GetCapabilities())),
        ["ping"] = ("a round trip to the app", async (session, _) =>
        {
            var ping = new PingPongMessage(Guid.NewGuid().ToString("N"), DateTime.UtcNow);
            var pong = await session.Target.PingClient(ping);
            Console.WriteLine($"pong {pong.Tag} after {(pong.Timestamp - ping.Timestamp).TotalMilliseconds:0} ms");
        }),
    };

    // The visual, application, debugger and performance commands.
    static Commands()
    {
        foreach (var command in ServiceCommands.All)
            All.Add(command.Key, command.Value);
    }

    public static void Print<T>(T value) => Console.WriteLine(JsonSerializer.Serialize(value, s_print.GetTypeInfo(typeof(T))));
}
