// STAND-IN code: the typed commands of the external developer-tools program. Each calls the
// connected app's services and prints what comes back. A command is one entry of the table below.
using System.Text.Json;
using Avalonia.Reactive;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Serialization;
using CynoNor.DiagnosticsProtocol.Target;
using CynoNor.DiagnosticsProtocol.Tree;

namespace DevTools;

internal static class Commands
{
    private static readonly JsonSerializerOptions s_print = new(DevToolsSourceGenerationContext.Default.Options) { WriteIndented = true };

    private static readonly HighlightConfig s_highlight = new()
        { VisualizeMargin = true, VisualizeBorder = true, VisualizePadding = true, VisualizeContent = true, VisualizeTarget = true, ShowExtensionLines = true, ShowRulers = true, ShowInfo = true };

    private static readonly VariantConverter s_values = new(null);
    private static readonly List<IDisposable> s_listening = [];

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
        ["trees"] = ("the element trees the app offers", async (session, _) => Print(await session.Tree.GetAvailableTrees())),
        ["group"] = ("[treeId]: the top-level group (the tree's root)", async (session, w) =>
            Outline((await (w.Length > 0 ? session.Tree.RequestTopLevelGroup(int.Parse(w[0])) : session.Tree.RequestTopLevelGroup())).Head)),
        ["node"] = ("nodeId: the path from its top level down to the node", async (session, w) =>
        {
            var node = await session.Tree.RequestNode(new NodeRequest(int.Parse(w[0]), null) { IncludeContentPreview = true });
            Console.WriteLine($"node {node.NodeId} ({node.TreeKind} tree)");
            Outline(node.Head);
        }),
        ["children"] = ("nodeId [depth]: the node's children, to a depth (default 1)", async (session, w) =>
        {
            var children = await session.Tree.RequestChildNodes(new ChildNodesRequest(int.Parse(w[0]))
                { Depth = w.Length > 1 ? int.Parse(w[1]) : 1, IncludeContentPreview = true });
            foreach (var child in children.Children)
                Outline(child);
            if (children.TemplateRoot is { } template)
                Outline(template, "template ");
        }),
        ["search"] = ("term [back]: the next (previous) node whose type, name or text holds the term", async (session, w) =>
        {
            var root = (await session.Tree.RequestTopLevelGroup()).NodeId;
            Print(await session.Tree.PerformSearch(new ElementsTreeSearchRequest(root)
                { SearchTerm = w[0], Direction = w.Length > 1 && w[1] == "back" ? TreeSearchDirection.Back : TreeSearchDirection.Forward }));
        }),
        ["highlight"] = ("nodeId|none: draws the node's box, margin, padding, rulers and info over its window", (session, w) =>
            session.Tree.HighlightNodeAsync(w[0] == "none" ? null : int.Parse(w[0]), s_highlight)),
        ["inspect"] = ("highlights the element under the pointer; prints the one clicked (until stop)", (session, _) =>
        {
            foreach (var mode in new[] { InspectEventMode.HighlightNode, InspectEventMode.InspectNodeClick })
                Listen(session.Tree.Inspect(new InspectParams { Mode = mode, HighlightConfig = s_highlight }), e => Print(e));
            return Task.CompletedTask;
        }),
        ["changes"] = ("prints the nodes whose children change (until stop)", (session, _) =>
        {
            Listen(session.Tree.ChildNodesChanged(), e => Console.WriteLine($"children changed: {e}"));
            return Task.CompletedTask;
        }),
        ["types"] = ("typeId...: the types with these ids", async (session, w) =>
            Print(await session.Runtime.ResolveTypes(w.Select(id => new TypeId(int.Parse(id))).ToArray()))),
        ["props"] = ("nodeId [clr]: the node's properties: category, name, value, source", async (session, w) =>
        {
            var (objectId, properties) = await Properties(session, int.Parse(w[0]), w.Contains("clr"));
            var values = await session.Runtime.GetPropertyValues(objectId, properties.Select(p => p.Id).ToArray());
            foreach (var p in properties.OrderBy(p => p.Category).ThenBy(p => p.Name))
                Console.WriteLine($"[{p.Category}] {p.Name} = {Json(values[p.Id].Variant)} ({values[p.Id].Source}){(p.IsReadOnly ? " read-only" : "")}");
        }),
        ["set"] = ("nodeId property text|json: sets the property (a JSON value variant, or else the text)", async (session, w) =>
        {
            var (objectId, properties) = await Properties(session, int.Parse(w[0]), true);
            var text = string.Join(' ', w[2..]);
            var variant = text.StartsWith('{') ? JsonSerializer.Deserialize(text, DevToolsSourceGenerationContext.Default.ValueVariant)! : s_values.AsVariant(text);
            await session.Runtime.SetPropertyValue(objectId, properties.First(p => p.Name == w[1]).Id, variant, PropertyValueSource.Local);
            Console.WriteLine($"{w[1]} set");
        }),
        ["watch"] = ("nodeId property...: prints the properties' changes (until stop)", async (session, w) =>
        {
            var (objectId, properties) = await Properties(session, int.Parse(w[0]), true);
            var watched = properties.Where(p => w[1..].Contains(p.Name)).ToDictionary(p => p.Id, p => p.Name);
            Listen(session.Runtime.PropertyChanged(objectId, watched.Keys.ToArray()), changes =>
            {
                foreach (var (id, value) in changes)
                    Console.WriteLine($"changed: {watched[id]} = {Json(value.Variant)} ({value.Source})");
            });
        }),
        ["image"] = ("nodeId property file: saves the property's image (PNG)", async (session, w) =>
        {
            var (objectId, properties) = await Properties(session, int.Parse(w[0]), true);
            await using var image = await session.Runtime.GetImageStream(objectId, properties.First(p => p.Name == w[1]).Id, new ImageOptions());
            await using (var file = File.Create(w[2]))
                await image.CopyToAsync(file);
            Console.WriteLine($"saved {new FileInfo(w[2]).Length} bytes to {w[2]}");
        }),
        ["stop"] = ("ends the streams that commands started", (_, _) =>
        {
            lock (s_listening)
            {
                s_listening.ForEach(subscription => subscription.Dispose());
                s_listening.Clear();
            }
            ServiceCommands.s_hitsWatched = false;
            return Task.CompletedTask;
        }),
    };

    // The visual, application, debugger and performance commands.
    static Commands()
    {
        foreach (var (name, command) in ServiceCommands.All)
            All.Add(name, command);
    }

    internal static void Listen<T>(IObservable<T> source, Action<T> print, Action<Exception>? failed = null)
    {
        var subscription = source.Subscribe(new AnonymousObserver<T>(print, failed ?? (e => Console.WriteLine($"DevTools: stream failed: {e.Message}"))));
        lock (s_listening)
            s_listening.Add(subscription);
    }

    /// <summary>
    /// The node's object and its type's properties (the CLR ones too when asked).
    /// </summary>
    private static async Task<(RuntimeObjectId, IReadOnlyCollection<PropertyDefinition>)> Properties(Session session, int nodeId, bool clr)
    {
        var found = await session.Tree.RequestNode(new NodeRequest(nodeId, null));
        var node = TreeNode.FindNodeById(found.Head, found.OriginalNodeId ?? found.NodeId)!;
        return (node.ObjectReference.Id,
            await session.Runtime.GetProperties(new PropertyFilter(node.ObjectReference.TypeReference.Id) { IncludeClr = clr }));
    }

    /// <summary>
    /// One line a node: id, type, #name, "text", object id, child count; its children beneath.
    /// </summary>
    private static void Outline(TreeNode node, string prefix = "", int depth = 0)
    {
        Console.WriteLine($"{new string(' ', depth * 2)}{prefix}{node.Id} {node.ObjectReference.TypeReference.Name}"
            + $"{(node.Name is { } name ? " #" + name : "")}{(node.ContentPreview is { } text ? $" \"{text}\"" : "")}"
            + $" (object {node.ObjectReference.Id}, {node.ChildrenCount} children{(node.Attributes.PseudoClasses.Count > 0 ? ", " + string.Join("", node.Attributes.PseudoClasses) : "")})");
        foreach (var child in node.Children)
            Outline(child, "", depth + 1);
        if (node.TemplateRoot is { } template)
            Outline(template, "template ", depth + 1);
    }

    private static string Json(ValueVariant variant) => JsonSerializer.Serialize(variant, DevToolsSourceGenerationContext.Default.ValueVariant);

    public static void Print<T>(T value) => Console.WriteLine(JsonSerializer.Serialize(value, s_print.GetTypeInfo(typeof(T))));
}
