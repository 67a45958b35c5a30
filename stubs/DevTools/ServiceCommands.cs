// STAND-IN code: the typed commands of the external developer-tools program for the app's visual,
// application, debugger, performance and composition services. Ids are the numbers the app hands
// out (object ids from the tree, property ids from the properties, event ids from "events"). A
// streaming command prints what arrives until "stop".
using System.Text.Json.Nodes;
using CynoNor.DiagnosticsProtocol.Application;
using CynoNor.DiagnosticsProtocol.Composition;
using CynoNor.DiagnosticsProtocol.Debugger;
using CynoNor.DiagnosticsProtocol.Profiler;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Visual;

namespace DevTools;

internal static class ServiceCommands
{
    internal static bool s_hitsWatched;

    private static IVisualService Visual(Session s) => s.Service<IVisualService>();
    private static IApplicationService App(Session s) => s.Service<IApplicationService>();
    private static RuntimeObjectId Id(string word) => new(int.Parse(word));

    private static void Watch<T>(IObservable<T> stream, string name, Func<T, string>? format = null) =>
        Commands.Listen(stream, v =>
        {
            Console.WriteLine($"[{name}] {format?.Invoke(v)}");
            if (format is null)
                Commands.Print(v);
        }, e => Console.WriteLine($"[{name}] ended: {e.Message}"));

    private static string Name(RuntimeObjectReference o) => $"{o.TypeReference.Name}#{o.Id.Value}";

    private static string Value(ValueVariant v) => v is ObjectValueVariant o ? o.DisplayPreview ?? o.ValueAsJson?.ToJsonString() ?? "null" : v.GetType().Name;

    private static string Log(LogEntry e) =>
        $"{e.Verbosity} {e.Area}: {e.Template} [{string.Join(", ", e.Args.Select(Value))}]{(e.Source is { } source ? $" source {Name(source)}{(e.IsSourceAttachedTreeNode ? " (in the tree)" : "")}" : "")}";

    private static string Raise(FiredRoutedEvent e) =>
        $"{e.EventId} {e.FormattedArguments} from {Name(e.Source.Handler)}, handled {e.Handled}: " +
        string.Join(" > ", e.Chain.Select(l => $"{Name(l.Handler)}/{l.Route}{(l.Handled ? " (handled)" : "")}"));

    /// <summary>
    /// A pointer press and release at a point given in percent of the element's size (the middle
    /// when left out).
    /// </summary>
    private static async Task Click(Session s, string[] w)
    {
        var (x, y) = w.Length > 2 ? (double.Parse(w[1]), double.Parse(w[2])) : (50, 50);
        Commands.Print(await Visual(s).SendInputEvent(Id(w[0]), new PointerPressedInputEvent(InputEventButton.Left, x, y, PositionRelativity.ToElementPercent, InputEventModifiers.None)));
        Commands.Print(await Visual(s).SendInputEvent(Id(w[0]), new PointerReleasedInputEvent(InputEventButton.Left, x, y, PositionRelativity.ToElementPercent, InputEventModifiers.None)));
    }

    public static readonly Dictionary<string, (string Help, Func<Session, string[], Task> Run)> All = new()
    {
        ["focus"] = ("focus OBJECT", async (s, w) => Commands.Print(await Visual(s).Focus(Id(w[0])))),
        ["enable"] = ("enable OBJECT true|false", async (s, w) => Commands.Print(await Visual(s).SetEnabled(Id(w[0]), bool.Parse(w[1])))),
        ["pseudo"] = ("pseudo OBJECT :class true|false", async (s, w) => Commands.Print(await Visual(s).SetPseudoClass(Id(w[0]), w[1], bool.Parse(w[2])))),
        ["caps"] = ("caps OBJECT: what the visual service offers for it", async (s, w) => Commands.Print(await Visual(s).GetVisualCapabilities(Id(w[0])))),
        ["freeze"] = ("freeze TOPLEVEL true|false: keep its popups open", async (s, w) => Commands.Print(await Visual(s).SetPopupsFreeze(Id(w[0]), bool.Parse(w[1])))),
        ["overlays"] = ("overlays TOPLEVEL Fps,DirtyRects,...|None", async (s, w) => Commands.Print(await Visual(s).SetRendererDiagnostics(Id(w[0]),
            new RendererDiagnostics { DebugOverlays = Enum.Parse<RendererDebugOverlays>(w[1]) }))),
        ["events"] = ("events [WORD]: the routed events (ids), those whose name holds WORD", async (s, w) =>
        {
            foreach (var e in (await Visual(s).GetRoutedEvents()).Where(e => w.Length == 0 || e.FullName.Contains(w[0], StringComparison.OrdinalIgnoreCase)))
                Console.WriteLine($"{e.Id} {e.FullName}");
        }),
        ["watch-event"] = ("watch-event EVENT: print each raise of the routed event", (s, w) =>
        {
            Watch(Visual(s).RoutedEventRaised(new RoutedEventRaisedParams(int.Parse(w[0]))), "routed event", Raise);
            return Task.CompletedTask;
        }),
        ["binding"] = ("binding OBJECT PROPERTY: the binding expression of the property", async (s, w) =>
            Commands.Print(await Visual(s).GetExpressionDiagnostic(Id(w[0]), int.Parse(w[1])))),
        ["valuestore"] = ("valuestore OBJECT [PROPERTY...]: the style, theme and template setters", async (s, w) =>
            Commands.Print(await Visual(s).GetValueStoreDiagnostic(Id(w[0]), w[1..].Select(p => (MemberId)int.Parse(p)).ToArray()))),
        ["key"] = ("key OBJECT PHYSICALKEY [down|up]: a key to the element (a top level: its focused element)", async (s, w) =>
            Commands.Print(await Visual(s).SendInputEvent(Id(w[0]), w.Length > 2 && w[2] == "up"
                ? new KeyInputUpEvent(w[1], InputEventModifiers.None) : new KeyInputDownEvent(w[1], InputEventModifiers.None)))),
        ["text"] = ("text OBJECT TEXT...: typed text to the element (a top level: its focused element)", async (s, w) =>
            Commands.Print(await Visual(s).SendInputEvent(Id(w[0]), new TextInputInputEvent(string.Join(' ', w[1..]), InputEventModifiers.None)))),
        ["click"] = ("click OBJECT [X% Y%]: a left click on the element", Click),
        ["resources"] = ("resources [OBJECT]: the resource providers of the app or an element, and the entries it sees", async (s, w) =>
        {
            Commands.Print(await App(s).GetResources(new ResourceFilter { AnchorId = w.Length > 0 ? Id(w[0]) : null }));
            if (w.Length > 0)
                foreach (var e in await App(s).GetResourceEntries(new ResourcesRequest(Id(w[0])) { FetchAll = w.Length > 1 && w[1] == "all" }))
                {
                    Console.WriteLine($"{e.Key} (owner {e.Anchor.Value}{(e.IsReadOnly ? ", read-only" : "")}):");
                    Commands.Print(e.Value);
                }
        }),
        ["setres"] = ("setres OBJECT KEY JSON: set the resource KEY seen from OBJECT, keeping its type", async (s, w) =>
        {
            var entry = (await App(s).GetResourceEntries(new ResourcesRequest(Id(w[0])) { FetchAll = true })).Single(e => e.Key == w[1]);
            await App(s).SetResourceValue(entry with { Value = new ObjectValueVariant(JsonNode.Parse(string.Join(' ', w[2..])), entry.Value.TryGetType()!) });
            Console.WriteLine($"set {w[1]}");
        }),
        ["assets"] = ("assets: the app's assets", async (s, _) =>
        {
            foreach (var a in await App(s).GetAssets())
                Console.WriteLine($"{a.AssetUri} ({a.Length} bytes)");
        }),
        ["icon"] = ("icon: the app's icon", async (s, _) =>
        {
            await using var icon = await App(s).GetAppIcon();
            Console.WriteLine(icon is null ? "no icon" : $"icon: {icon.Length} bytes");
        }),
        ["xaml"] = ("xaml XAML...: parse XAML in the app", async (s, w) => Commands.Print(await App(s).ParseXaml(string.Join(' ', w)))),
        ["reload"] = ("reload TYPE XAML...: hot reload the instances of the type", async (s, w) =>
            Commands.Print(await App(s).ReloadXamlAsync(new XamlReloadRequest(string.Join(' ', w[1..]), TypeFullName: w[0])))),
        ["logs"] = ("logs [LEVEL]: print the app's log entries from LEVEL (Information) up", (s, w) =>
        {
            Watch(App(s).LogEntryAdded(new LogEntryFilter { MinVerbosity = w.Length > 0 ? Enum.Parse<LogEntryVerbosity>(w[0]) : LogEntryVerbosity.Information, AreaVerbosity = new Dictionary<string, LogEntryVerbosity>() }), "log", Log);
            return Task.CompletedTask;
        }),
        ["hotkey"] = ("hotkey KEY NAME: register a hot key (such as Ctrl+Shift+F5) in the app", (s, w) =>
        {
            Watch(App(s).SubscribeOnHotKeys(new HotKeyRegistration { HotKeys = new Dictionary<string, string> { [w[0]] = w[1] } }), "hot key", k => k.Identifier);
            return Task.CompletedTask;
        }),
        ["breakpoint"] = ("breakpoint OBJECT|* PROPERTY [log]: a property breakpoint, its hits printed", async (s, w) =>
        {
            var debugger = s.Service<IDebuggerService>();
            var id = await debugger.SetBreakpoint(new PropertyBreakpointPlacement(w[0] == "*" ? null : Id(w[0]), int.Parse(w[1])),
                new Breakpoint { LogMessage = w.Length > 2 && w[2] == "log" });
            Console.WriteLine(id is null ? "no such object or property" : $"breakpoint {id}");
            if (id != null && !s_hitsWatched)
                Watch(debugger.BreakpointHit(), "breakpoint hit", h => $"breakpoint {h.BreakpointId}, hit {h.HitCount}{(h.Remove ? ", removed" : "")}");
            s_hitsWatched |= id != null;
        }),
        ["instruments"] = ("instruments: the metrics instruments, as they are published", (s, _) =>
        {
            Watch(s.Service<IPerformanceService>().InstrumentPushed(), "instrument", i => $"{i.Id} {i.Meter}: {i.Name} ({i.Type}{(i.Unit is null ? "" : ", " + i.Unit)})");
            return Task.CompletedTask;
        }),
        ["metrics"] = ("metrics INSTRUMENT: frames of the instrument's measurements", (s, w) =>
        {
            Watch(s.Service<IPerformanceService>().MetricsListener(new PerformanceMetricsRequest(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1)) { InstrumentId = int.Parse(w[0]) }), "metrics");
            return Task.CompletedTask;
        }),
        ["activities"] = ("activities SOURCE: frames of the activity source's activities", (s, w) =>
        {
            Watch(s.Service<IPerformanceService>().ActivityListener(new PerformanceActivityRequest(TimeSpan.FromSeconds(1), w[0])
            {
                AllowedActivityTypes = [PerformanceActivityType.ActivityStarted, PerformanceActivityType.ActivityEnded],
                AllowedOperations = null!,
            }), "activities");
            return Task.CompletedTask;
        }),
        ["snapshot"] = ("snapshot OBJECT [FILE.png]: the element's composition visuals (size, offset, drawn bytes), or all of it drawn into FILE.png", async (s, w) =>
        {
            var file = w.Length > 1 ? w[1] : null;
            var snapshot = await s.Service<ICompositionService>().SnapshotTree(new CompositionSnapshotParameters(Id(w[0]))
                { IncludeRenderInfo = true, MergeChildrenRenderInfo = file != null });
            if (file != null)
                File.WriteAllBytes(file, snapshot.RenderInfo!.Bitmap!);
            Outline(snapshot, "");

            static void Outline(CompositionVisualSnapshot v, string indent)
            {
                Console.WriteLine($"{indent}{v.RenderInfo?.Width}x{v.RenderInfo?.Height} at {v.RenderInfo?.Transform.M41},{v.RenderInfo?.Transform.M42}, {v.RenderInfo?.Bitmap?.Length ?? 0} bytes drawn");
                foreach (var child in v.Children)
                    Outline(child, indent + "  ");
            }
        }),
    };
}
