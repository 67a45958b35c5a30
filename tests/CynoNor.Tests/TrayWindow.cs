using System.Collections.Concurrent;
using System.Net;
using System.Reflection;
using System.Text;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Reactive;
using Avalonia.Threading;
using Avalonia.VisualTree;
using CynoNor.DiagnosticsProtocol.Protocol;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Tree;
using CynoNor.DiagnosticsSupport.Protocol;
using CynoNor.DiagnosticsSupport.Services;
using TrayIcon.Pages;
using Xunit;

namespace CynoNor.Tests;

/// <summary>
/// The tray app's MainWindow shown headless, its two notifications listed, and the tools' tree and
/// runtime services reaching the app's registered handlers in process. The tools listen to child
/// changes from the start, as the window opens (the headless app has no lifetime that lists its
/// windows). The application takes the tray app's theme and resources; the notification service
/// is a listener on 127.0.0.1.
/// </summary>
internal sealed class TrayWindow : IAsyncDisposable
{
    private static readonly string s_service = StartNotificationService();
    private readonly IDiagnosticsConnection _connection;
    private readonly IDisposable _listening;

    public TrayWindow()
    {
        var app = Application.Current!;
        if (!app.Resources.ContainsKey("HomeRegular"))
        {
            // App.axaml loaded as App.Initialize loads it, without the tools it attaches (once a process).
            var tray = new TrayIcon.App();
            typeof(TrayIcon.App).GetMethod("!XamlIlPopulateTrampoline", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, [tray]);
            foreach (var style in tray.Styles.ToList())
            {
                tray.Styles.Remove(style);
                app.Styles.Add(style);
            }
            foreach (var (key, value) in tray.Resources)
                app.Resources[key] = value;
        }
        _connection = DiagnosticsHelpers.Factory().StartInProcess("tree");
        Tree = DiagnosticsHelpers.InProcessService<ITreeService>();
        Runtime = DiagnosticsHelpers.InProcessService<IRuntimeService>();
        _listening = Tree.ChildNodesChanged().Subscribe(new AnonymousObserver<ChildNodesChanged>(Changes.Enqueue));
        Environment.SetEnvironmentVariable("TRAYICON_APIURLSOPHIA", s_service);
        Window = new MainWindow { Width = 900, Height = 700 };
        Window.Show();
        WaitFor(() => Find<TextBlock>(t => t.Text == "Training moved") != null);
    }

    public ConcurrentQueue<ChildNodesChanged> Changes { get; } = new();

    public MainWindow Window { get; }
    public ITreeService Tree { get; }
    public IRuntimeService Runtime { get; }

    public T? Find<T>(Func<T, bool> match) where T : Visual => Window.GetVisualDescendants().OfType<T>().FirstOrDefault(match);

    public T Find<T>() where T : Visual => Find<T>(_ => true)!;

    public static RuntimeObjectId ObjectId(object element) => ClrRegistry.Object.GetOrCreateKey(element);

    /// <summary>
    /// The element's node in the default (logical) tree, or in the given one.
    /// </summary>
    public async Task<TreeNode> Node(object element, TreeId tree = default)
    {
        var found = await Tree.RequestNode(new NodeRequest(null, ObjectId(element)) { TreeId = tree, IncludeContentPreview = true });
        return TreeNode.FindNodeById(found.Head, found.OriginalNodeId!.Value)!;
    }

    public async Task<PropertyDefinition> Property(object element, string name) =>
        (await Runtime.GetProperties(new PropertyFilter(ClrRegistry.Type.GetOrCreateKey(element.GetType())))).Single(p => p.Name == name);

    public static void WaitFor(Func<bool> done)
    {
        for (var i = 0; i < 400 && !done(); i++)
        {
            Dispatcher.UIThread.RunJobs();
            Thread.Sleep(25);
        }
        Assert.True(done());
    }

    public async ValueTask DisposeAsync()
    {
        _listening.Dispose();
        await _connection.DisposeAsync();
        Window.Close();
    }

    /// <summary>
    /// Answers every request with the service's envelope holding two notifications.
    /// </summary>
    private static string StartNotificationService()
    {
        var url = $"http://127.0.0.1:{DiagnosticsHelpers.FreePort()}/";
        var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        var reply = Encoding.UTF8.GetBytes("""
            {"DateTime":"20260105093000","Status":"OK","Msg":"","MsgKey":"","Result":[
              {"ID":1,"Timestamp":"20260105 09:30","Title":"Welcome","Description":"Account ready","Obs":"","Status":0},
              {"ID":2,"Timestamp":"20260106 18:00","Title":"Training moved","Description":"Starts at 19:30","Obs":"","Status":0}]}
            """);
        new Thread(() =>
        {
            while (true)
            {
                var context = listener.GetContext();
                context.Response.OutputStream.Write(reply);
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
        return url + "sophiaoffice/";
    }
}
