/*
 * Checks the rules that the diagnostics tree and property jobs keep, mostly through a headless
 * TrayWindow that each test creates and disposes asynchronously. The tests ask which trees are
 * available, request child nodes and paths by node or object id, and read and write property
 * values through the runtime. ObjectId comes from the statically imported TrayWindow and links
 * protocol nodes back to live controls. The search test is the exception: it builds its own window
 * and a logical AvaloniaElementTree directly, then repeats searches on that tree so that the
 * wrapping of the current result can be observed.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Headless.XUnit;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.VisualTree;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Tree;
using CynoNor.DiagnosticsSupport.Avalonia.Handlers;
using CynoNor.DiagnosticsSupport.Avalonia.TopLevelGroups;
using Xunit;
using static CynoNor.Tests.TrayWindow;

namespace CynoNor.Tests;

/// <summary>
/// The rules the tree and property jobs rest on: what each tree lists, templates, search matching,
/// value conversion and writes refused.
/// </summary>
public class TreeRuleTests
{
    /// <summary>
    /// Asserts that the node has exactly one child and returns it, so a node with no children or
    /// several children fails the test here.
    /// </summary>
    private static TreeNode Child(TreeNode node) => Assert.Single(node.Children);

    [AvaloniaFact]
    public async Task Logical_tree_lists_content_and_the_template_apart_while_the_visual_tree_lists_the_template_parts()
    {
        await using var app = new TrayWindow();
        var item = app.Find<ListBoxItem>();
        var logicalTree = (await app.Tree.GetAvailableTrees()).Single(t => t.Kind == ElementTreeKind.Logical).Id;
        var visualTree = (await app.Tree.GetAvailableTrees()).Single(t => t.Kind == ElementTreeKind.Visual).Id;

        // The logical request turns StopOnNextTemplate off so that the item's template root comes
        // back listed separately from its content; the visual request keeps the default.
        var logical = await app.Tree.RequestChildNodes(new ChildNodesRequest((await app.Node(item, logicalTree)).Id) { Depth = 1, StopOnNextTemplate = false });
        var visual = await app.Tree.RequestChildNodes(new ChildNodesRequest((await app.Node(item, visualTree)).Id) { Depth = 1 });

        // The content control is whatever the item's presenter holds as its child; the tests
        // compare the two trees against this control.
        var content = (Control)item.Presenter!.Child!;
        var presenter = logical.TemplateRoot!;
        // In the logical tree, the item's only child is its content, and the presenter appears
        // only as the TemplateRoot.
        Assert.Equal(ObjectId(content), Assert.Single(logical.Children).ObjectReference.Id);
        Assert.Equal(ObjectId(item.Presenter), presenter.ObjectReference.Id);
        // The template's presenter points at the content the item lists, and at the item.
        Assert.Equal((Assert.Single(logical.Children).Id, (await app.Node(item, logicalTree)).Id), (presenter.SlotContentId, presenter.TemplateParentId));
        // The presenter lists no children of its own in the logical tree, because the content is
        // already listed under the item.
        Assert.Empty(presenter.Children);
        // The visual tree has no separate template root: the presenter is the item's one child,
        // and the content sits one level below it.
        Assert.Null(visual.TemplateRoot);
        Assert.Equal(ObjectId(item.Presenter), Assert.Single(visual.Children).ObjectReference.Id);
        Assert.Equal(ObjectId(content), Child(Assert.Single(visual.Children)).ObjectReference.Id);
    }

    [AvaloniaFact]
    public async Task Stopping_on_templates_leaves_a_template_unexpanded_and_a_path_reaches_a_template_part()
    {
        await using var app = new TrayWindow();
        var listBox = app.Find<ListBox>();
        var border = (Border)listBox.GetVisualChildren().Single();

        // Depth 5 with the default template stop: the ListBox's template root, its single visual
        // child Border, comes back unexpanded, while ordinary children are still expanded to
        // grandchildren.
        var stopped = await app.Tree.RequestChildNodes(new ChildNodesRequest((await app.Node(listBox)).Id) { Depth = 5 });
        // The path request passes no node id, only the Border's object id, and the answer is a
        // path whose head is the window.
        var path = await app.Tree.RequestNode(new NodeRequest(null, ObjectId(border)));

        Assert.Equal(ObjectId(border), stopped.TemplateRoot!.ObjectReference.Id);
        Assert.Empty(stopped.TemplateRoot.Children);
        Assert.NotEmpty(stopped.Children.SelectMany(c => c.Children));
        // The node that the path resolves to is the node that was asked for, and it can be found
        // by id under the head.
        Assert.Equal(path.NodeId, path.OriginalNodeId);
        Assert.Equal(ObjectId(app.Window), path.Head.ObjectReference.Id);
        Assert.Equal(ObjectId(border), TreeNode.FindNodeById(path.Head, path.NodeId)!.ObjectReference.Id);
    }

    [AvaloniaFact]
    public void Search_matches_type_name_name_or_text_ignoring_case_and_wraps_both_ways()
    {
        // Of the three elements, only the first TextBlock (by its text) and the Border (by its
        // upper-case name) contain "alpha", so that term has two matches.
        var window = new Window
        {
            Content = new StackPanel
            {
                Children = { new TextBlock { Text = "Alpha" }, new TextBlock { Name = "second", Text = "beta" }, new Border { Name = "ALPHABET" } },
            },
        };
        window.Show();
        // The tree is built straight on the window with a NonStandardTopLevelGroup, outside
        // TrayWindow, and the window's node id becomes the search scope.
        var tree = new AvaloniaElementTree(new NonStandardTopLevelGroup(), ElementTreeKind.Logical);
        var scope = tree.GetOrCreateNodeId(window);
        var texts = window.GetVisualDescendants().OfType<TextBlock>().ToList();
        // Each search is expected to report exactly one current result, and the helper returns
        // that result's node id.
        NodeId Search(string term, TreeSearchDirection direction = TreeSearchDirection.Forward) =>
            Assert.Single(tree.PerformSearch(new ElementsTreeSearchRequest(scope) { SearchTerm = term, Direction = direction }).CurrentSearchResults.Values).NodeId;

        var border = window.GetVisualDescendants().OfType<Border>().Single(b => b.Name == "ALPHABET");
        // Repeating the same forward search steps to the next match: first text, then Border, then
        // back round to the first text after the last match.
        Assert.Equal([tree.GetOrCreateNodeId(texts[0]), tree.GetOrCreateNodeId(border), tree.GetOrCreateNodeId(texts[0])],
            new[] { Search("alpha"), Search("alpha"), Search("alpha") });
        Assert.Equal(2, tree.PerformSearch(new ElementsTreeSearchRequest(scope) { SearchTerm = "alpha" }).SearchResultsCount);
        // A backward search lands on the Border, the later of the two matches, rather than on the
        // first text.
        Assert.Equal(tree.GetOrCreateNodeId(border), Search("Alph", TreeSearchDirection.Back));
        Assert.Equal(tree.GetOrCreateNodeId(texts[1]), Search("SECOND"));
        // A type name counts as a match: "StackPanel" finds the one panel, and a term that nothing
        // holds finds zero.
        Assert.Equal(1, tree.PerformSearch(new ElementsTreeSearchRequest(scope) { SearchTerm = "StackPanel" }).SearchResultsCount);
        Assert.Equal(0, tree.PerformSearch(new ElementsTreeSearchRequest(scope) { SearchTerm = "gamma" }).SearchResultsCount);
        window.Close();
    }

    [AvaloniaFact]
    public async Task Brushes_thickness_enums_and_null_read_as_variants_and_write_back()
    {
        await using var app = new TrayWindow();
        // The Border is given a brush, a thickness and an enum, and BorderBrush is left unset so
        // that it reads as null.
        var border = new Border { Background = new SolidColorBrush(Colors.Orange), Margin = new Thickness(1, 2, 3, 4), HorizontalAlignment = HorizontalAlignment.Center };
        app.Window.Content = border;
        var id = ObjectId(border);
        var names = new[] { "Background", "Margin", "HorizontalAlignment", "BorderBrush" };
        var properties = new List<PropertyDefinition>();
        foreach (var name in names)
            properties.Add(await app.Property(border, name));

        var values = await app.Runtime.GetPropertyValues(id, properties.Select(p => p.Id).ToArray());
        // Every value is changed before the write-back, so each assertion can only pass if the
        // variant read earlier restores it.
        border.Background = null;
        border.Margin = default;
        border.HorizontalAlignment = HorizontalAlignment.Left;
        border.BorderBrush = Brushes.Red;
        // Each variant is written back exactly as it was read, with Local as the value source.
        foreach (var property in properties)
            await app.Runtime.SetPropertyValue(id, property.Id, values[property.Id].Variant, PropertyValueSource.Local);

        // An enum reads as an object variant: its preview is the member name, and its JSON is the
        // numeric value, for example "Center" and (long)HorizontalAlignment.Center.
        var alignment = (ObjectValueVariant)values[properties[2].Id].Variant;
        Assert.Equal(("Center", (long)HorizontalAlignment.Center), (alignment.DisplayPreview, alignment.ValueAsJson!.GetValue<long>()));
        // The unset BorderBrush reads as the NullValueVariant singleton, and writing it back
        // clears the Red brush that was set in the meantime.
        Assert.Equal(NullValueVariant.Instance, values[properties[3].Id].Variant);
        Assert.Equal(Colors.Orange, ((ISolidColorBrush)border.Background!).Color);
        Assert.Equal((new Thickness(1, 2, 3, 4), HorizontalAlignment.Center), (border.Margin, border.HorizontalAlignment));
        Assert.Null(border.BorderBrush);
    }

    [AvaloniaFact]
    public async Task Writing_a_read_only_property_is_refused_and_leaves_it()
    {
        await using var app = new TrayWindow();
        // Bounds is read-only, so reading it and writing the same value back must throw an error
        // and not change anything.
        var text = app.Find<TextBlock>(t => t.Text == "Training moved")!;
        var bounds = await app.Property(text, "Bounds");
        var before = text.Bounds;
        var value = (await app.Runtime.GetPropertyValues(ObjectId(text), [bounds.Id]))[bounds.Id].Variant;

        // The refusal is an ArgumentException whose message contains "readonly", and Bounds keeps
        // the value it had before.
        var error = await Assert.ThrowsAsync<ArgumentException>(() =>
            app.Runtime.SetPropertyValue(ObjectId(text), bounds.Id, value, PropertyValueSource.Local));

        Assert.True(bounds.IsReadOnly);
        Assert.Contains("readonly", error.Message);
        Assert.Equal(before, text.Bounds);
    }
}
