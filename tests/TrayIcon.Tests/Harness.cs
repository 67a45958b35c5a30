using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(TrayIcon.Tests.Harness))]
[assembly: AvaloniaTestIsolation(AvaloniaTestIsolationLevel.PerTest)]
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TrayIcon.Tests;

/// <summary>
/// Runs the real App headless. Before any test the process gets its own user folder, a bin folder
/// whose notify-send and xdg-open only write their arguments to <see cref="CommandLog"/>, and the
/// service addresses pointed at <see cref="Server"/>, a listener on 127.0.0.1.
/// </summary>
public static class Harness
{
    public static readonly string Root = Directory.CreateTempSubdirectory("trayicon-tests-").FullName;
    public static string CommandLog => Path.Combine(Root, "commands.log");
    public static string SettingsFile => Path.Combine(Root, "config", "TrayIcon", "settings.json");
    public static TestServer Server = null!;

    /// <summary>Skia draws the text, so that a click on a text such as the About page's links reaches it.</summary>
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>().UseSkia().UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false }).WithInterFont();

    [ModuleInitializer]
    internal static void Init()
    {
        Server = new TestServer();
        var bin = Directory.CreateDirectory(Path.Combine(Root, "bin")).FullName;
        foreach (var name in new[] { "notify-send", "xdg-open" })
        {
            var script = Path.Combine(bin, name);
            File.WriteAllText(script, $"#!/bin/sh\necho \"{name} $*\" >> '{CommandLog}'\n");
            File.SetUnixFileMode(script, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        }
        Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
        Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile)!);
        Environment.SetEnvironmentVariable("TRAYICON_APIURL", Server.Url);
        Environment.SetEnvironmentVariable("TRAYICON_APIURLSOPHIA", Server.Url + "sophiaoffice/");
    }

    /// <summary>
    /// Starts an App the way Program.Main's desktop start does: the lifetime first, then the XAML,
    /// then the end of the framework's start.
    /// </summary>
    public static (App App, ClassicDesktopStyleApplicationLifetime Lifetime) StartDesktopApp()
    {
        var lifetime = new ClassicDesktopStyleApplicationLifetime();
        var app = new App { ApplicationLifetime = lifetime };
        app.Initialize();
        app.OnFrameworkInitializationCompleted();
        return (app, lifetime);
    }

    /// <summary>Collects every window that opens from now on.</summary>
    public static List<Window> WatchWindows()
    {
        var opened = new List<Window>();
        Window.WindowOpenedEvent.AddClassHandler(typeof(Window), (window, _) => opened.Add((Window)window!));
        return opened;
    }

    public static void ClickTrayMenu(string header, Application? app = null)
    {
        var item = Avalonia.Controls.TrayIcon.GetIcons(app ?? Application.Current!)!.Single().Menu!.Items
            .OfType<NativeMenuItem>().Single(i => (string?)i.Header == header);
        ((INativeMenuItemExporterEventsImplBridge)item).RaiseClicked();
        Dispatcher.UIThread.RunJobs();
    }

    public static Window Show(Control content)
    {
        var window = new Window { Width = 900, Height = 700, Content = content };
        window.Show();
        Dispatcher.UIThread.RunJobs();
        return window;
    }

    /// <summary>Presses and releases the left button over the middle of the control, as a user does.</summary>
    public static void Click(Control control)
    {
        var window = TopLevel.GetTopLevel(control)!;
        var point = control.TranslatePoint(new Point(control.Bounds.Width / 2, control.Bounds.Height / 2), window)!.Value;
        window.MouseDown(point, MouseButton.Left);
        window.MouseUp(point, MouseButton.Left);
        Dispatcher.UIThread.RunJobs();
    }

    public static T Find<T>(Control root, Func<T, bool> match) where T : Control =>
        root.GetVisualDescendants().OfType<T>().First(match);

    public static Button ButtonWith(Control root, string content) =>
        root.GetLogicalDescendants().OfType<Button>().First(b => Equals(b.Content, content));

    public static void WaitFor(Func<bool> done)
    {
        for (var i = 0; i < 200 && !done(); i++)
        {
            Dispatcher.UIThread.RunJobs();
            Thread.Sleep(25);
        }
        Assert.True(done());
    }

    public static string[] Commands() => File.Exists(CommandLog) ? File.ReadAllLines(CommandLog) : [];
}

/// <summary>
/// The notification service for the tests: every request is recorded; a path holding "empty" gets
/// an empty body, one holding "html" an HTML page, any other the envelope with two notifications.
/// </summary>
public sealed class TestServer
{
    public readonly string Url;
    public readonly ConcurrentQueue<(string Path, string? Authorization, string Body)> Requests = new();

    public const string Reply = """
        {"DateTime":"20260105093000","Status":"OK","Msg":"","MsgKey":"","Result":[
          {"ID":1,"Timestamp":"20260105 09:30","Title":"Welcome","Description":"Account ready","Obs":"","Status":0},
          {"ID":2,"Timestamp":"20260106 18:00","Title":"Training moved","Description":"Starts at 19:30","Obs":"","Status":0}]}
        """;

    public TestServer()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Url = $"http://127.0.0.1:{port}/";
        var listener = new HttpListener();
        listener.Prefixes.Add(Url);
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                var context = listener.GetContext();
                var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                var path = context.Request.Url!.AbsolutePath;
                Requests.Enqueue((path, context.Request.Headers["Authorization"], body));
                var reply = path.Contains("empty") ? "" : path.Contains("html") ? "<html><body>Bad gateway</body></html>" : Reply;
                var bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.OutputStream.Write(bytes);
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
    }
}
