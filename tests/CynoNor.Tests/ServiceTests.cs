/*
 * Starts an in-process diagnostics connection on the headless app, with the Avalonia sink and a
 * Microsoft logger collector as log sources. Each test then calls the services through proxies on
 * that connection's transport. The shown window holds a plain-templated button and a text box, and
 * its Button style sets FontSize and a dynamic-resource Background that the value-store test reads
 * back. Objects are addressed by the ids from AsObjectReference; effects are checked on the real
 * controls. Stream results come through First, which repeats a trigger until a matching value
 * arrives. Popup and binding tests build a TrayWindow instead; DisposeAsync closes the window and
 * disposes the connection.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Logging;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Reactive;
using Avalonia.Styling;
using CynoNor.DiagnosticsProtocol.Application;
using CynoNor.DiagnosticsProtocol.Composition;
using CynoNor.DiagnosticsProtocol.Debugger;
using CynoNor.DiagnosticsProtocol.Profiler;
using CynoNor.DiagnosticsProtocol.Protocol;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Visual;
using CynoNor.DiagnosticsSupport;
using CynoNor.DiagnosticsSupport.Avalonia;
using CynoNor.DiagnosticsSupport.LogCollectors;
using CynoNor.DiagnosticsSupport.Logging;
using CynoNor.DiagnosticsSupport.Protocol;
using CynoNor.DiagnosticsSupport.Services;
using Microsoft.Extensions.Logging;
using Xunit;
using static CynoNor.Tests.DiagnosticsHelpers;

namespace CynoNor.Tests;

/// <summary>
/// The visual, application, debugger and performance services as the tools call them: through
/// the handlers DeveloperTools registers, over the in-process transport, on a headless window.
/// Object and property ids are the registries' own, as the tree and runtime services hand them out.
/// </summary>
public sealed class ServiceTests : IAsyncDisposable
{
    /// <summary>
    /// Converts the runtime variants the services send back into plain objects, and values into
    /// variants, so tests can compare them.
    /// </summary>
    private static readonly RuntimeObjectConverter s_converter = new AvnRuntimeObjectConverter(new VariantConverter(new AvnFrameworkVariantConverter()));
    /// <summary>
    /// Minimum level Information, so the warning the log test writes through it passes the logger.
    /// </summary>
    private readonly MsLoggerCollector _msLogger = new(Microsoft.Extensions.Logging.LogLevel.Information);
    private readonly IDiagnosticsConnection _connection;
    private readonly InProcessClientTransport _transport;
    // No theme in the test app: the button's template is a plain border that the pointer can hit.
    private readonly Button _button = new() { Width = 80, Height = 30, Template = new FuncControlTemplate<Button>((_, _) => new Border { Background = Brushes.Gray }) };
    private readonly TextBox _textBox = new() { Width = 80 };
    private readonly Window _window;

    public ServiceTests()
    {
        // The current synchronization context is passed in, and the loggers list makes both the
        // Avalonia sink and this collector log sources.
        _connection = DeveloperTools.CreateConnectionFactory(Application.Current!, "Test app", SynchronizationContext.Current, null,
            [AvaloniaSink.Instance, _msLogger]).StartInProcess("services");
        // Read right after StartInProcess, so it is the transport this connection just started.
        _transport = InProcessClientTransport.CurrentTransport!;
        _window = new Window { Content = new StackPanel { Children = { _button, _textBox } } };
        // FontSize 21 and a Background bound to the resource key "Accent"; the value-store test
        // expects exactly these two setters in one style frame.
        _window.Styles.Add(new Style(x => x.OfType<Button>()) { Setters = { new Setter(TemplatedControl.FontSizeProperty, 21.0), new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("Accent")) } });
        // Shown so that layout, focus and input work on the headless window.
        _window.Show();
    }

    public ValueTask DisposeAsync()
    {
        // The window closes before the connection is disposed.
        _window.Close();
        return _connection.DisposeAsync();
    }

    private T Service<T>() where T : class => InProcessService<T>(_transport);

    /// <summary>
    /// The id the runtime registry hands out for this object; the services resolve ids the same
    /// way.
    /// </summary>
    private static RuntimeObjectId Id(object target) => target.AsObjectReference().Id;

    /// <summary>
    /// The first value of a stream that passes the filter; the trigger is repeated until then,
    /// since the subscription reaches the app a moment after Subscribe returns.
    /// </summary>
    private static async Task<T> First<T>(IObservable<T> stream, Action trigger, Func<T, bool>? filter = null)
    {
        // Continuations run asynchronously, so the awaiting test never resumes inside the stream's
        // callback.
        var first = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        using var subscription = stream.Subscribe(new AnonymousObserver<T>(v =>
        {
            // Without a filter the first value wins; TrySetResult ignores later ones.
            if (filter?.Invoke(v) ?? true)
                first.TrySetResult(v);
        }));
        // Triggers at most every 50 ms until a value arrives or Wait passes, which is up to about
        // 400 triggers in 20 seconds.
        for (var until = DateTime.UtcNow + Wait; !first.Task.IsCompleted && DateTime.UtcNow < until;)
        {
            trigger();
            await Task.WhenAny(first.Task, Task.Delay(50));
        }
        // With a zero timeout, a task still pending throws a TimeoutException at once, and a
        // completed one gives its value.
        return await first.Task.WaitAsync(TimeSpan.Zero);
    }

    [AvaloniaFact]
    public async Task Visual_service_focuses_disables_and_sets_a_pseudo_class()
    {
        var visual = Service<IVisualService>();

        Assert.True(await visual.Focus(Id(_textBox)));
        Assert.True(_textBox.IsFocused);
        await visual.SetEnabled(Id(_button), false);
        Assert.False(_button.IsEnabled);
        // The name keeps its colon, and Classes holds it that way.
        await visual.SetPseudoClass(Id(_button), ":pressed", true);
        Assert.Contains(":pressed", _button.Classes);
        // Once set, the pseudo class is also reported among the available ones.
        Assert.Contains(":pressed", (await visual.GetVisualCapabilities(Id(_button))).AvailablePseudoclasses);
    }

    /// <summary>
    /// Popups need the theme's window template (its overlay layer): the tray app's MainWindow has it.
    /// </summary>
    [AvaloniaFact]
    public async Task Frozen_popups_stay_open_when_the_pointer_presses_outside_them()
    {
        await using var tray = new TrayWindow();
        var visual = Service<IVisualService>();
        var (before, after) = (Popup(), Popup());
        // One popup opens before the freeze and one after it, so both cases are covered.
        before.Open();

        await visual.SetPopupsFreeze(Id(tray.Window), true);
        after.Open();
        // A press outside both popups would close them through light dismiss; the freeze keeps
        // both open.
        tray.Window.MouseDown(new Point(20, 650), MouseButton.Left);
        Assert.Equal((true, true), (before.IsOpen, after.IsOpen));
        await visual.SetPopupsFreeze(Id(tray.Window), false);
        // After unfreezing, the same press closes both.
        tray.Window.MouseDown(new Point(20, 650), MouseButton.Left);

        Assert.Equal((false, false), (before.IsOpen, after.IsOpen));

        // Each popup is placed on the first child of the tray window's first StackPanel and added
        // to it, with light dismiss on.
        Popup Popup()
        {
            var pane = tray.Find<StackPanel>();
            var popup = new Popup { PlacementTarget = pane.Children[0], IsLightDismissEnabled = true, Child = new Border { Width = 20, Height = 20 } };
            pane.Children.Add(popup);
            return popup;
        }
    }

    [AvaloniaFact]
    public async Task Renderer_diagnostics_set_the_debug_overlays_of_the_window()
    {
        // The protocol flags are expected to map onto Avalonia's flags of the same names.
        await Service<IVisualService>().SetRendererDiagnostics(Id(_window), new RendererDiagnostics { DebugOverlays = RendererDebugOverlays.Fps | RendererDebugOverlays.DirtyRects });

        Assert.Equal(Avalonia.Rendering.RendererDebugOverlays.Fps | Avalonia.Rendering.RendererDebugOverlays.DirtyRects, _window.RendererDiagnostics.DebugOverlays);
    }

    /// <summary>
    /// The compositor walks its visuals on its render loop, which the headless platform ticks on request.
    /// </summary>
    [AvaloniaFact]
    public async Task Composition_snapshot_of_the_window_holds_the_button_drawn_and_the_whole_merged()
    {
        var composition = Service<ICompositionService>();

        // The whole window with render info, then the button alone with its children's render info
        // merged into its own.
        var tree = await Rendered(composition.SnapshotTree(new CompositionSnapshotParameters(Id(_window)) { IncludeRenderInfo = true }));
        var merged = await Rendered(composition.SnapshotTree(new CompositionSnapshotParameters(Id(_button)) { IncludeRenderInfo = true, MergeChildrenRenderInfo = true }));

        // The root's render width equals the window's client width.
        Assert.Equal((float)_window.ClientSize.Width, tree.RenderInfo!.Width);
        // Searches the flattened tree for an 80 by 30 visual with a bitmap, which is the button's
        // size.
        var button = Flatten(tree).First(s => s.RenderInfo is { Width: 80, Height: 30, Bitmap.Length: > 0 });
        // Bytes 1 to 3 of a PNG file are the ASCII letters "PNG", after the signature's first
        // byte.
        Assert.Equal("PNG"u8.ToArray(), button.RenderInfo!.Bitmap![1..4]);
        Assert.Equal((80f, 30f, true), (merged.RenderInfo!.Width, merged.RenderInfo.Height, merged.RenderInfo.Bitmap!.Length > 0));
        Assert.True(await Service<IVisualService>().GetVisualCapabilities(Id(_button)) is { SupportsCompositor: true });

        static async Task<CompositionVisualSnapshot> Rendered(Task<CompositionVisualSnapshot> snapshot)
        {
            // Ticks the render timer every 10 ms until the snapshot completes or Wait passes;
            // WaitAsync(Zero) then throws if it is still pending.
            for (var until = DateTime.UtcNow + Wait; !snapshot.IsCompleted && DateTime.UtcNow < until; await Task.Delay(10))
                AvaloniaHeadlessPlatform.ForceRenderTimerTick();
            return await snapshot.WaitAsync(TimeSpan.Zero);
        }

        // Pre-order: each node comes before its children's flattened lists.
        static IEnumerable<CompositionVisualSnapshot> Flatten(CompositionVisualSnapshot s) => s.Children.SelectMany(Flatten).Prepend(s);
    }

    [AvaloniaFact]
    public async Task Pointer_input_clicks_a_button_and_its_routed_events_come_through()
    {
        var visual = Service<IVisualService>();
        var clicks = 0;
        _button.Click += (_, _) => clicks++;
        var click = (await visual.GetRoutedEvents()).Single(e => e.FullName == "Button.Click");

        // Subscribes by the Click event's id; the trigger sends a press and a release at 50, 50
        // relative to the button, in ToElementPercent mode.
        var raised = await First(visual.RoutedEventRaised(new RoutedEventRaisedParams(click.Id)), () =>
        {
            // Neither send is awaited so the trigger returns at once; a repeated trigger may click
            // more than once, hence clicks > 0.
            _ = visual.SendInputEvent(Id(_button), new PointerPressedInputEvent(InputEventButton.Left, 50, 50, PositionRelativity.ToElementPercent, InputEventModifiers.None));
            _ = visual.SendInputEvent(Id(_button), new PointerReleasedInputEvent(InputEventButton.Left, 50, 50, PositionRelativity.ToElementPercent, InputEventModifiers.None));
        });

        Assert.True(clicks > 0);
        Assert.Equal(Id(_button), raised.Source.Handler.Id);
        // Click bubbles, so the window appears in the route's chain.
        Assert.Contains(raised.Chain, link => link.Handler.Id == Id(_window));
    }

    [AvaloniaFact]
    public async Task Key_and_text_input_reach_the_focused_text_box()
    {
        var visual = Service<IVisualService>();
        KeyEventArgs? keyDown = null;
        _textBox.KeyDown += (_, e) => keyDown = e;
        // Focused directly so that input addressed to the window goes to the text box.
        _textBox.Focus();

        // Text input is sent to the window and reaches the focused box; the reply says it was
        // handled.
        var text = await visual.SendInputEvent(Id(_window), new TextInputInputEvent("abc", InputEventModifiers.None));
        // The key is named by PhysicalKey.A with Shift; the KeyDown shows Key.A, the Shift
        // modifier and the symbol "A".
        await visual.SendInputEvent(Id(_window), new KeyInputDownEvent(nameof(PhysicalKey.A), InputEventModifiers.Shift));

        Assert.Equal(("abc", true), (_textBox.Text, text.Handled));
        Assert.Equal((Key.A, KeyModifiers.Shift, "A"), (keyDown!.Key, keyDown.KeyModifiers, keyDown.KeySymbol));
    }

    [AvaloniaFact]
    public async Task Value_store_diagnostic_lists_the_style_setters_of_a_button()
    {
        // Property ids come from the same registry the services use.
        var fontSize = (MemberId)AvRegistry.AvaloniaProperties.GetOrCreateKey(TemplatedControl.FontSizeProperty);
        var background = (MemberId)AvRegistry.AvaloniaProperties.GetOrCreateKey(TemplatedControl.BackgroundProperty);

        var store = await Service<IVisualService>().GetValueStoreDiagnostic(Id(_button), [fontSize, background]);

        // Only the window's Button style contributes, as one frame whose selector reads "Button".
        var frame = Assert.Single(store.ValueStoreFrames);
        Assert.Equal(ValueStoreDiagnosticFrameType.Style, frame.FrameType);
        Assert.Equal("Button", frame.SourceSelector);
        // FontSize is a plain value of 21 with no expression, while Background is a resource
        // binding to "Accent".
        Assert.Equal(21.0, s_converter.AsObjectValue(frame.Setters[fontSize].Value));
        Assert.Null(frame.Setters[fontSize].Expression);
        Assert.Equal("Accent", Assert.IsType<ResourceBindingDiagnostic>(frame.Setters[background].Expression).ResourceKey);
    }

    [AvaloniaFact]
    public async Task Binding_diagnostic_of_a_notification_title_names_its_path_and_source_and_an_unbound_property_has_none()
    {
        await using var tray = new TrayWindow();
        // Finds the text block showing that title in the tray window.
        var title = tray.Find<TextBlock>(t => t.Text == "Training moved")!;
        var text = (MemberId)AvRegistry.AvaloniaProperties.GetOrCreateKey(TextBlock.TextProperty);

        var binding = Assert.IsType<BindingDiagnostic>(await Service<IVisualService>().GetExpressionDiagnostic(Id(title), text));

        // The description is the binding path, and the source is the text block's DataContext.
        Assert.Equal("Title", binding.Description);
        Assert.Equal(Id(title.DataContext!), binding.Source!.Id);
        Assert.Equal("OneWay", binding.Mode);
        // Width has no binding, so no diagnostic comes back.
        Assert.Null(await Service<IVisualService>().GetExpressionDiagnostic(Id(title), (MemberId)AvRegistry.AvaloniaProperties.GetOrCreateKey(Layoutable.WidthProperty)));
    }

    [AvaloniaFact]
    public async Task Resources_of_a_window_are_listed_and_set()
    {
        var application = Service<IApplicationService>();
        // Set first so the window holds an entry under that key.
        _window.Resources["Accent"] = Colors.Red;

        // The window's provider is a styled element, with the application as its parent.
        var provider = await application.GetResources(new ResourceFilter { AnchorId = Id(_window) });
        var entries = await application.GetResourceEntries(new ResourcesRequest(Id(_window)));
        var accent = Assert.Single(entries, e => e.Key == "Accent");
        // The entry is sent back with a new value converted to a variant; the window's dictionary
        // then holds Blue.
        await application.SetResourceValue(accent with { Value = s_converter.AsRuntimeVariant(Colors.Blue) });

        Assert.Equal(ResourceProviderType.StyledElement, provider!.Type);
        Assert.Equal(ResourceProviderType.Application, provider.Parent!.Type);
        Assert.Equal(Colors.Blue, _window.Resources["Accent"]);
    }

    [AvaloniaFact]
    public async Task Resource_set_under_a_key_that_does_not_exist_adds_it_and_a_non_string_key_is_refused()
    {
        var application = Service<IApplicationService>();
        // A string key that the window does not hold yet, with 3.0 as the value.
        var entry = new ResourceEntry(Id(_window), false, WellKnownTypes.String, "NotThereYet", s_converter.AsRuntimeVariant(3.0));

        await application.SetResourceValue(entry);
        // The same entry with an Int32 key type is refused with "non string key".
        var error = await Assert.ThrowsAnyAsync<Exception>(() => application.SetResourceValue(entry with { KeyType = WellKnownTypes.Int32 }));

        Assert.Equal(3.0, _window.Resources["NotThereYet"]);
        Assert.Contains("non string key", error.Message);
    }

    [AvaloniaFact]
    public async Task Assets_list_the_app_images_and_open_them()
    {
        var application = Service<IApplicationService>();

        var asset = Assert.Single(await application.GetAssets(), a => a.RelativePath == "/Assets/192x192.png");
        // Opened with no size limit, the stream's length equals the listed asset length.
        await using var whole = await application.OpenAsset(new OpenAssetRequest(asset.AssetUri));

        Assert.Equal(asset.Length, whole!.Length);
        // Fails with a 100-byte limit.
        await Assert.ThrowsAnyAsync<Exception>(() => application.OpenAsset(new OpenAssetRequest(asset.AssetUri, MaxSize: 100)));
    }

    [AvaloniaFact]
    public async Task App_icon_on_linux_is_the_default_window_icon_of_the_entry_assembly()
    {
        // Compared byte for byte with notification.ico in the test output folder.
        await using var icon = await Service<IApplicationService>().GetAppIcon();

        var bytes = new MemoryStream();
        await icon!.CopyToAsync(bytes);
        Assert.Equal(await File.ReadAllBytesAsync(Path.Combine(AppContext.BaseDirectory, "notification.ico")), bytes.ToArray());
    }

    [AvaloniaFact]
    public async Task Logs_of_avalonia_and_microsoft_loggers_reach_the_tools_by_filter()
    {
        // Warnings and above, with no per-area overrides; one stream serves both loggers.
        var logs = Service<IApplicationService>().LogEntryAdded(new LogEntryFilter { MinVerbosity = LogEntryVerbosity.Warning, AreaVerbosity = new Dictionary<string, LogEntryVerbosity>() });

        // TryGet returns null while that level is off; ?. skips the call then, and First keeps
        // trying until Wait.
        var avalonia = await First(logs, () => Logger.TryGet(LogEventLevel.Warning, "TestArea")?.Log(_button, "Value {Value}", 7), e => e.Area == "TestArea");
        var microsoft = await First(logs, () => _msLogger.CreateLogger("TestCategory").LogWarning("From {Source}", "ms"), e => e.Area == "TestCategory");

        // The Avalonia entry keeps its template unformatted, names the button as its source, and
        // carries one argument, 7.
        Assert.Equal(("Value {Value}", Id(_button), true), (avalonia.Template, avalonia.Source!.Id, avalonia.IsSourceAttachedTreeNode));
        Assert.Equal(7, s_converter.AsObjectValue(avalonia.Args.Single()));
        // For the Microsoft logger the entry's Template holds the formatted text "From ms".
        Assert.Equal((LogEntryVerbosity.Warning, "From ms"), (microsoft.Verbosity, microsoft.Template));
    }

    [AvaloniaFact]
    public async Task Hot_key_registered_by_the_tools_fires_and_is_kept_from_the_app()
    {
        var keyDowns = 0;
        _window.KeyDown += (_, _) => keyDowns++;
        // Maps the gesture "Ctrl+F5" to the identifier "refresh".
        var registration = new HotKeyRegistration { HotKeys = new Dictionary<string, string> { ["Ctrl+F5"] = "refresh" } };

        // Each trigger presses F5 with Control on the window, until the hot key is reported.
        var raised = await First(Service<IApplicationService>().SubscribeOnHotKeys(registration),
            () => _window.KeyPress(Key.F5, RawInputModifiers.Control, PhysicalKey.F5, null));

        Assert.Equal("refresh", raised.Identifier);
        // No KeyDown reached the window's handler: the hot key was kept from the app.
        Assert.Equal(0, keyDowns);
    }

    [AvaloniaFact]
    public async Task Property_breakpoint_hits_and_logs_when_the_property_changes()
    {
        var debugger = Service<IDebuggerService>();
        var isEnabled = (MemberId)AvRegistry.AvaloniaProperties.GetOrCreateKey(InputElement.IsEnabledProperty);
        // LogMessage makes each hit also log under the area "Debugger"; SetBreakpoint returns a
        // nullable id.
        var id = await debugger.SetBreakpoint(new PropertyBreakpointPlacement(Id(_button), isEnabled), new Breakpoint { LogMessage = true });
        var logs = Service<IApplicationService>().LogEntryAdded(new LogEntryFilter { MinVerbosity = LogEntryVerbosity.Debug, AreaVerbosity = new Dictionary<string, LogEntryVerbosity>() });

        // Each trigger toggles IsEnabled, which counts as a change of the property.
        var hit = await First(debugger.BreakpointHit(), () => _button.IsEnabled = !_button.IsEnabled);
        // The log's single argument is the property's name.
        var log = await First(logs, () => _button.IsEnabled = !_button.IsEnabled, e => e.Area == "Debugger");

        // Remove is false because RemoveOnceHit was not set.
        Assert.Equal((id!.Value, false), (hit.BreakpointId, hit.Remove));
        Assert.Equal("InputElement.IsEnabled", s_converter.AsObjectValue(log.Args.Single()));
    }

    [AvaloniaFact]
    public async Task Breakpoint_criteria_and_removal_decide_which_hits_are_reported()
    {
        var debugger = Service<IDebuggerService>();
        var width = (MemberId)AvRegistry.AvaloniaProperties.GetOrCreateKey(Layoutable.WidthProperty);
        var hits = new List<BreakpointHit>();
        using var subscription = debugger.BreakpointHit().Subscribe(new AnonymousObserver<BreakpointHit>(hits.Add));
        // EqualTo with a count of 2 plus RemoveOnceHit: only the second change reports, and the
        // breakpoint is then removed.
        var id = await debugger.SetBreakpoint(new PropertyBreakpointPlacement(Id(_button), width),
            new Breakpoint { CriteriaKind = BreakpointCriteriaKind.EqualTo, CriteriaHitCount = 2, RemoveOnceHit = true });

        // Each trigger widens the button; the first change gives count 1 and no report, and the
        // second gives the awaited hit.
        await First(debugger.BreakpointHit(), () => _button.Width++);
        // Three more changes after removal must report nothing; the 200 ms delay lets any stray
        // hit arrive first.
        for (var i = 0; i < 3; i++)
            _button.Width++;
        await Task.Delay(200);

        // Exactly one hit: this id, count 2, and remove set.
        Assert.Equal([new BreakpointHit(id!.Value, 2, true)], hits);
        Assert.Null(await debugger.SetBreakpoint(new PropertyBreakpointPlacement(Id(_button), 999_999), new Breakpoint()));
        // Updating the removed breakpoint fails.
        await Assert.ThrowsAnyAsync<Exception>(() => debugger.UpdateBreakpoint(id.Value, new Breakpoint(), true, true));
    }

    [AvaloniaFact]
    public async Task Performance_streams_instruments_metrics_and_activities()
    {
        var performance = Service<IPerformanceService>();
        using var meter = new System.Diagnostics.Metrics.Meter("CynoNor.Tests.Meter");
        var counter = meter.CreateCounter<int>("test.count");
        using var source = new System.Diagnostics.ActivitySource("CynoNor.Tests.Source");

        // Each trigger creates another counter named "test.count" on the meter, and the stream is
        // filtered by that name.
        var instrument = await First(performance.InstrumentPushed(), () => meter.CreateCounter<int>("test.count"), i => i.Name == "test.count");
        // Metrics for the pushed instrument's id; each trigger adds 1 until a frame carries
        // metrics.
        var metrics = await First(performance.MetricsListener(new PerformanceMetricsRequest(TimeSpan.FromMilliseconds(50), TimeSpan.FromMilliseconds(50)) { InstrumentId = instrument.Id }),
            () => counter.Add(1), f => f.Metrics.Count > 0);
        // Start and end events of "work" activities on the source. StartActivity returns null
        // while no listener wants the activity, so early triggers do nothing until the service
        // listens.
        var activities = await First(performance.ActivityListener(new PerformanceActivityRequest(TimeSpan.FromMilliseconds(50), source.Name)
        { AllowedActivityTypes = [PerformanceActivityType.ActivityStarted, PerformanceActivityType.ActivityEnded], AllowedOperations = ["work"] }), () => source.StartActivity("work")?.AddTag("try", 1).AddTag("try", 2).Dispose(), f => f.Items.Count > 0);

        Assert.Equal("test.count", metrics.InstrumentName);
        Assert.Equal(source.Name, activities.Source);
    }

    [AvaloniaFact]
    public async Task Unknown_object_id_fails_with_its_reason()
    {
        // An id this test never got from the registry.
        var unknown = await Assert.ThrowsAnyAsync<Exception>(() => Service<IVisualService>().Focus(new RuntimeObjectId(987_654)));

        Assert.Contains("Unknown object id", unknown.Message);
    }
}
