using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.VisualTree;
using CynoNor.DiagnosticsProtocol.Tree;

namespace CynoNor.DiagnosticsSupport.Avalonia.Controls;

/// <summary>
/// What the developer tools draw over a top level: the highlighted control with its margin,
/// border, padding and content, rulers and extension lines, and its InfoToolTip below it. One per
/// adorner layer, made on first use; it takes no input, and is left out of the trees the tools are
/// shown.
/// </summary>
internal class DiagnosticsOverlayLayer : Canvas
{
    /// <summary>
    /// Marks the overlay's own elements (and popups), which the tools neither list nor inspect.
    /// </summary>
    public static readonly AttachedProperty<bool> IsDebugOverlayProperty =
        AvaloniaProperty.RegisterAttached<DiagnosticsOverlayLayer, AvaloniaObject, bool>("IsDebugOverlay");

    private static readonly IBrush s_marginBrush = new ImmutableSolidColorBrush(Color.FromArgb(0xA8, 0xF6, 0xB2, 0x6B));
    private static readonly IBrush s_borderBrush = new ImmutableSolidColorBrush(Color.FromArgb(0xA8, 0xFF, 0xE5, 0x99));
    private static readonly IBrush s_paddingBrush = new ImmutableSolidColorBrush(Color.FromArgb(0x8C, 0x93, 0xC4, 0x7D));
    private static readonly IBrush s_contentBrush = new ImmutableSolidColorBrush(Color.FromArgb(0xA8, 0x6F, 0xA8, 0xDC));
    private static readonly IPen s_targetPen = new ImmutablePen(Brushes.DodgerBlue, 2);
    private static readonly IPen s_linePen = new ImmutablePen(Brushes.DodgerBlue, 1, new ImmutableDashStyle([4, 4], 0));

    private static readonly List<WeakReference<DiagnosticsOverlayLayer>> s_layers = [];

    private readonly Highlight _highlight = new();
    private readonly InfoToolTip _toolTip = new() { IsVisible = false };

    public DiagnosticsOverlayLayer()
    {
        IsHitTestVisible = false;
        SetValue(IsDebugOverlayProperty, true);
        Children.Add(_highlight);
        Children.Add(_toolTip);
    }

    /// <summary>
    /// The overlay of the visual's top level, or null while the visual is in none.
    /// </summary>
    public static DiagnosticsOverlayLayer? GetDiagnosticsOverlayLayer(Visual visual)
    {
        if (AdornerLayer.GetAdornerLayer(visual) is not { } adornerLayer)
            return null;
        if (adornerLayer.Children.OfType<DiagnosticsOverlayLayer>().FirstOrDefault() is { } layer)
            return layer;

        layer = new DiagnosticsOverlayLayer();
        adornerLayer.Children.Add(layer);
        lock (s_layers)
        {
            s_layers.RemoveAll(w => !w.TryGetTarget(out _));
            s_layers.Add(new WeakReference<DiagnosticsOverlayLayer>(layer));
        }
        return layer;
    }

    /// <summary>
    /// Removes the highlight from every top level.
    /// </summary>
    public static void ClearLayers()
    {
        lock (s_layers)
        {
            foreach (var weak in s_layers)
            {
                if (weak.TryGetTarget(out var layer))
                    layer.Clear();
            }
        }
    }

    public void SetHighlightedControl(Visual control, HighlightConfig? config)
    {
        _highlight.Control = control;
        _highlight.Config = config ?? new HighlightConfig();
        _highlight.InvalidateVisual();

        _toolTip.IsVisible = _highlight.Config.ShowInfo && control.TransformToVisual(this) is not null;
        if (_toolTip.IsVisible)
        {
            var bounds = new Rect(control.Bounds.Size).TransformToAABB(control.TransformToVisual(this)!.Value);
            _toolTip.DataContext = new InfoToolTipModel(control, withProperties: true);
            _toolTip.Measure(Size.Infinity);
            _toolTip.MoveAndResize(bounds.BottomLeft, _toolTip.DesiredSize);
        }
    }

    public void Clear()
    {
        _highlight.Control = null;
        _highlight.InvalidateVisual();
        _toolTip.IsVisible = false;
    }

    /// <summary>
    /// The layer asks for all the room its adorner layer has, which arranges it at the size it asks.
    /// </summary>
    protected override Size MeasureOverride(Size availableSize)
    {
        var size = base.MeasureOverride(availableSize);
        return double.IsInfinity(availableSize.Width) || double.IsInfinity(availableSize.Height) ? size : availableSize;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        var size = base.ArrangeOverride(finalSize);
        _highlight.Arrange(new Rect(finalSize));
        return size;
    }

    /// <summary>
    /// The drawing, over the whole layer (a panel draws only its background).
    /// </summary>
    private sealed class Highlight : Control
    {
        public Visual? Control;
        public HighlightConfig Config = new();

        public override void Render(DrawingContext context)
        {
            if (Control is not { } control || control.TransformToVisual(this) is not { } transform)
                return;

            var bounds = new Rect(control.Bounds.Size).TransformToAABB(transform);
            var margin = control.GetValue(Layoutable.MarginProperty);
            var border = control.GetValue(Border.BorderThicknessProperty);
            var padding = control.GetValue(Decorator.PaddingProperty);
            var content = bounds.Deflate(border).Deflate(padding);

            if (Config.VisualizeMargin)
                DrawBand(context, bounds.Inflate(margin), bounds, s_marginBrush);
            if (Config.VisualizeBorder)
                DrawBand(context, bounds, bounds.Deflate(border), s_borderBrush);
            if (Config.VisualizePadding)
                DrawBand(context, bounds.Deflate(border), content, s_paddingBrush);
            if (Config.VisualizeContent)
                context.FillRectangle(s_contentBrush, content);
            if (Config.VisualizeTarget)
                context.DrawRectangle(null, s_targetPen, bounds);

            var size = Bounds.Size;
            if (Config.ShowExtensionLines)
            {
                context.DrawLine(s_linePen, new Point(0, bounds.Top), new Point(size.Width, bounds.Top));
                context.DrawLine(s_linePen, new Point(0, bounds.Bottom), new Point(size.Width, bounds.Bottom));
                context.DrawLine(s_linePen, new Point(bounds.Left, 0), new Point(bounds.Left, size.Height));
                context.DrawLine(s_linePen, new Point(bounds.Right, 0), new Point(bounds.Right, size.Height));
            }
            if (Config.ShowRulers)
            {
                // A ruler along the top and the left edge, its target's extent marked, ticks every 10 px.
                context.FillRectangle(Brushes.WhiteSmoke, new Rect(0, 0, size.Width, 12));
                context.FillRectangle(Brushes.WhiteSmoke, new Rect(0, 0, 12, size.Height));
                context.FillRectangle(s_contentBrush, new Rect(bounds.Left, 0, bounds.Width, 12));
                context.FillRectangle(s_contentBrush, new Rect(0, bounds.Top, 12, bounds.Height));
                for (var x = 0; x < size.Width; x += 10)
                    context.DrawLine(s_targetPen, new Point(x, 0), new Point(x, x % 50 == 0 ? 8 : 4));
                for (var y = 0; y < size.Height; y += 10)
                    context.DrawLine(s_targetPen, new Point(0, y), new Point(y % 50 == 0 ? 8 : 4, y));
            }
        }
    }

    /// <summary>
    /// Fills the outer rectangle less the inner one.
    /// </summary>
    private static void DrawBand(DrawingContext context, Rect outer, Rect inner, IBrush brush)
    {
        context.FillRectangle(brush, new Rect(outer.Left, outer.Top, outer.Width, Math.Max(0, inner.Top - outer.Top)));
        context.FillRectangle(brush, new Rect(outer.Left, inner.Bottom, outer.Width, Math.Max(0, outer.Bottom - inner.Bottom)));
        context.FillRectangle(brush, new Rect(outer.Left, inner.Top, Math.Max(0, inner.Left - outer.Left), inner.Height));
        context.FillRectangle(brush, new Rect(inner.Right, inner.Top, Math.Max(0, outer.Right - inner.Right), inner.Height));
    }
}
