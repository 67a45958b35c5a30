/*
 * Each test opens a TrayWindow, the tray app's MainWindow shown headless with the tree and runtime
 * services in process, runs one tree or runtime job, and checks the result against the live
 * controls. Elements are matched through their registry keys (ObjectId), so a node or event is
 * tied to the exact control it names. Descendants flattens the returned node trees, template roots
 * included, for searches. Disposing the TrayWindow at the end of each test stops its change
 * listener, closes the connection and closes the window.
 */
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Media.Imaging;
using Avalonia.Reactive;
using Avalonia.Threading;
using Avalonia.VisualTree;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Tree;
using CynoNor.DiagnosticsSupport.Avalonia.Controls;
using Xunit;
using static CynoNor.Tests.TrayWindow;

namespace CynoNor.Tests;

/// <summary>
/// The tools' tree and runtime jobs on the tray app's MainWindow, one test a job.
/// </summary>
public class TreeJobTests
{
    /// <summary>
    /// Shared by the highlight and inspect tests: target, margin and the info tip are all switched
    /// on.
    /// </summary>
    private static readonly HighlightConfig Highlight = new() { VisualizeTarget = true, VisualizeMargin = true, ShowInfo = true };

    [AvaloniaFact]
    public async Task Trees_are_listed_and_the_top_level_group_holds_the_main_window()
    {
        await using var app = new TrayWindow();

        var trees = await app.Tree.GetAvailableTrees();
        var group = await app.Tree.RequestTopLevelGroup();
        // Depth 0 still lists the group's direct children, and the window assertion below relies
        // on that.
        var windows = await app.Tree.RequestChildNodes(new ChildNodesRequest(group.NodeId) { Depth = 0 });

        // Exactly two trees are expected, logical first and then visual.
        Assert.Equal([ElementTreeKind.Logical, ElementTreeKind.Visual], trees.Select(t => t.Kind));
        // The window's node is picked by the registry key of the real MainWindow object, not by
        // its name.
        var window = Assert.Single(windows.Children, n => n.ObjectReference.Id == ObjectId(app.Window));
        Assert.Equal(("MainWindow", group.NodeId), (window.ObjectReference.TypeReference.Name, window.ParentId));
    }

    [AvaloniaFact]
    public async Task Children_lead_from_the_window_down_to_the_notification_items()
    {
        await using var app = new TrayWindow();
        var window = await app.Node(app.Window);

        // Depth -1 with StopOnNextTemplate off asks for the whole subtree, template parts
        // included.
        var all = await app.Tree.RequestChildNodes(new ChildNodesRequest(window.Id) { Depth = -1, StopOnNextTemplate = false, IncludeContentPreview = true });

        // The window's split view shows its content again in its template: the first is its logical child.
        var listBox = Descendants(all.Children).First(n => n.ObjectReference.TypeReference.Name == "ListBox");
        var items = listBox.Children.Where(n => n.ObjectReference.TypeReference.Name == "ListBoxItem").ToList();
        // Two items, one for each notification the test service returns.
        Assert.Equal(2, items.Count);
        Assert.Contains(Descendants(items), n => n.ContentPreview == "Training moved");
    }

    [AvaloniaFact]
    public async Task Search_finds_the_items_by_type_name_and_by_text()
    {
        await using var app = new TrayWindow();
        var root = (await app.Tree.RequestTopLevelGroup()).NodeId;

        var first = await app.Tree.PerformSearch(new ElementsTreeSearchRequest(root) { SearchTerm = "ListBoxItem" });
        var second = await app.Tree.PerformSearch(new ElementsTreeSearchRequest(root) { SearchTerm = "ListBoxItem" });
        // The mixed case still matches the text block, so text matching here ignores case.
        var text = await app.Tree.PerformSearch(new ElementsTreeSearchRequest(root) { SearchTerm = "training MOVED" });

        var items = app.Window.GetVisualDescendants().OfType<ListBoxItem>().Select(ObjectId).ToList();
        Assert.Equal(2, first.SearchResultsCount);
        // Each search holds a single current result, and in order these match the two ListBoxItems
        // in visual order.
        Assert.Equal(items, new[] { first, second }.Select(r => Assert.Single(r.CurrentSearchResults.Values).ObjectId));
        Assert.Equal(ObjectId(app.Find<TextBlock>(t => t.Text == "Training moved")!), Assert.Single(text.CurrentSearchResults.Values).ObjectId);
    }

    [AvaloniaFact]
    public async Task Highlight_draws_the_overlay_with_the_info_tip_over_the_window_and_none_clears_it()
    {
        await using var app = new TrayWindow();
        var item = app.Find<ListBoxItem>();

        await app.Tree.HighlightNodeAsync((await app.Node(item)).Id, Highlight);
        // Runs the pending dispatcher work so the overlay exists before the adorner layer is read.
        Dispatcher.UIThread.RunJobs();

        var layer = AdornerLayer.GetAdornerLayer(item)!.Children.OfType<DiagnosticsOverlayLayer>().Single();
        var tip = layer.Children.OfType<InfoToolTip>().Single();
        // The overlay covers the window's whole client area, not only the item.
        Assert.Equal(app.Window.ClientSize, layer.Bounds.Size);
        Assert.True(tip.IsVisible);
        Assert.Equal("ListBoxItem", ((InfoToolTipModel)tip.DataContext!).Type);
        // The tip sits at the item's bottom-left corner in the layer's coordinates: an item 40
        // high at (10, 100) puts it at (10, 140).
        Assert.Equal(item.TranslatePoint(new Point(0, item.Bounds.Height), layer), new Point(Canvas.GetLeft(tip), Canvas.GetTop(tip)));

        await app.Tree.HighlightNodeAsync(null, Highlight);
        // Highlighting no node hides the same tip instead of removing it.
        Assert.False(tip.IsVisible);
    }

    [AvaloniaFact]
    public async Task Inspect_reports_the_element_clicked_under_the_pointer()
    {
        await using var app = new TrayWindow();
        var events = new List<InspectEvent>();
        using var inspecting = app.Tree.Inspect(new InspectParams { Mode = InspectEventMode.InspectNodeClick, HighlightConfig = Highlight })
            .Subscribe(new AnonymousObserver<InspectEvent>(events.Add));
        var text = app.Find<TextBlock>(t => t.Text == "Training moved")!;

        // Presses the mouse 5 px inside the text block, after converting that point to window
        // coordinates.
        app.Window.MouseDown(text.TranslatePoint(new Point(5, 5), app.Window)!.Value, MouseButton.Left);
        // WaitFor pumps the dispatcher up to 400 times at 25 ms each, so about 10 s, before it
        // fails.
        WaitFor(() => events.Count > 0);

        Assert.Equal((ObjectId(text), InspectEventMode.InspectNodeClick), (events[0].ObjectId, events[0].EventMode));
        // The event's NodeId matches the node of the same element in the default tree.
        Assert.Equal((await app.Node(text)).Id, events[0].NodeId);
    }

    [AvaloniaFact]
    public async Task Text_block_properties_have_values_and_categories()
    {
        await using var app = new TrayWindow();
        var text = app.Find<TextBlock>(t => t.Text == "Training moved")!;
        // The properties are filtered by the type id carried in the text block's node.
        var properties = await app.Runtime.GetProperties(new PropertyFilter(ObjectReferenceOf(await app.Node(text)).TypeReference.Id));

        var values = await app.Runtime.GetPropertyValues(ObjectId(text), properties.Select(p => p.Id).ToArray());

        PropertyDefinition Named(string name) => properties.Single(p => p.Name == name);
        Assert.Equal(PropertyEditorCategory.Common, Named("Text").Category);
        Assert.Equal(PropertyEditorCategory.Layout, Named("Margin").Category);
        Assert.Equal(PropertyEditorCategory.Appearance, Named("TextElement.FontWeight").Category);
        // The Text value is read back from its JSON string, and its source is Local because the
        // text is set on the element itself.
        Assert.Equal(("Training moved", PropertyValueSource.Local), (Text(values[Named("Text").Id].Variant), values[Named("Text").Id].Source));
        // The font weight appears only through its display preview, "Bold".
        Assert.Equal("Bold", ((ObjectValueVariant)values[Named("TextElement.FontWeight").Id].Variant).DisplayPreview);
    }

    [AvaloniaFact]
    public async Task Set_text_changes_the_text_block()
    {
        await using var app = new TrayWindow();
        var text = app.Find<TextBlock>(t => t.Text == "Training moved")!;

        // The string is wrapped as a variant and set with Local source.
        await app.Runtime.SetPropertyValue(ObjectId(text), (await app.Property(text, "Text")).Id,
            new VariantConverter(null).AsVariant("Training moved to Friday"), PropertyValueSource.Local);

        // The text is checked straight after the await, so the change has to be applied by the
        // time the call returns.
        Assert.Equal("Training moved to Friday", text.Text);
    }

    [AvaloniaFact]
    public async Task Watched_property_reports_its_change()
    {
        await using var app = new TrayWindow();
        var text = app.Find<TextBlock>(t => t.Text == "Training moved")!;
        var property = await app.Property(text, "Text");
        var changes = new List<IReadOnlyDictionary<MemberId, PropertyValue>>();
        // Only the Text property is watched, and each change arrives as a map from property id to
        // value.
        using var watching = app.Runtime.PropertyChanged(ObjectId(text), [property.Id])
            .Subscribe(new AnonymousObserver<IReadOnlyDictionary<MemberId, PropertyValue>>(changes.Add));

        // The control is changed directly, not through the service, so the report comes from the
        // control's own change.
        text.Text = "Cancelled";
        WaitFor(() => changes.Count > 0);

        Assert.Equal("Cancelled", Text(changes[0][property.Id].Variant));
    }

    [AvaloniaFact]
    public async Task Image_of_the_windows_image_is_a_png()
    {
        await using var app = new TrayWindow();
        var image = app.Find<Image>();

        // Default image options, then the first eight bytes are checked against the PNG file
        // signature.
        await using var png = await app.Runtime.GetImageStream(ObjectId(image), (await app.Property(image, "Source")).Id, new ImageOptions());

        var bytes = new byte[8];
        png.ReadExactly(bytes);
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A }, bytes);

        // A geometry scaled down by a fraction to fit the maximum width is still drawn.
        var icon = app.Find<PathIcon>();
        // A maximum width of 8 forces the geometry to be scaled down before it is drawn.
        await using var drawn = await app.Runtime.GetImageStream(ObjectId(icon), (await app.Property(icon, "Data")).Id, new ImageOptions { MaxWidth = 8 });
        using var geometry = new Bitmap(drawn);
        var pixels = new byte[geometry.PixelSize.Width * geometry.PixelSize.Height * 4];
        // The array is pinned so CopyPixels can write through a raw address, with a stride of
        // width × 4 for four bytes per pixel.
        var pinned = GCHandle.Alloc(pixels, GCHandleType.Pinned);
        geometry.CopyPixels(new PixelRect(geometry.PixelSize), pinned.AddrOfPinnedObject(), pixels.Length, geometry.PixelSize.Width * 4);
        pinned.Free();
        // Any nonzero byte shows that something was drawn and the image is not all blank.
        Assert.Contains(pixels, b => b != 0);
    }

    [AvaloniaFact]
    public async Task Reloading_the_page_reports_its_content_control_has_a_new_child()
    {
        await using var app = new TrayWindow();
        // The host is the content control currently showing the notifications view.
        var host = app.Window.GetVisualDescendants().OfType<ContentControl>().First(c => c.Content is TrayIcon.Views.UCNotifications);
        var hostNode = await app.Node(host);
        // Earlier changes are cleared, so only changes caused by the command count.
        app.Changes.Clear();

        app.Window.cmdCommandControlCommand.Execute("Notifications");

        // Passes once a change for the host's node reports that it has children again.
        WaitFor(() => app.Changes.Any(c => c.ParentId == hostNode.Id && c.HasChildren));
    }

    [AvaloniaFact]
    public async Task Unknown_node_id_is_the_services_error()
    {
        await using var app = new TrayWindow();

        // 999_999 is not the id of any node, so the service throws an ArgumentException with its
        // own message.
        var error = await Assert.ThrowsAsync<ArgumentException>(() => app.Tree.RequestChildNodes(new ChildNodesRequest(999_999) { Depth = 1 }));

        Assert.Contains("NodeId not found in any tree", error.Message);
        // The service keeps answering after the error.
        Assert.NotEmpty(await app.Tree.GetAvailableTrees());
    }

    private static RuntimeObjectReference ObjectReferenceOf(TreeNode node) => node.ObjectReference;

    /// <summary>
    /// Throws if the variant is not an object variant holding a JSON string.
    /// </summary>
    private static string Text(ValueVariant variant) => ((ObjectValueVariant)variant).ValueAsJson!.GetValue<string>();

    /// <summary>
    /// Walks depth-first with each node listed before its descendants, its children next and its
    /// template root last: A with child B and template T gives A, B, T.
    /// </summary>
    internal static IEnumerable<TreeNode> Descendants(IEnumerable<TreeNode> nodes) =>
        nodes.SelectMany(n => Descendants(n.Children).Concat(n.TemplateRoot is { } t ? Descendants([t]) : []).Prepend(n));
}
