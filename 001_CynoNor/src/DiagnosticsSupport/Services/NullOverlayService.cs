using CynoNor.DiagnosticsProtocol.Tree;

namespace CynoNor.DiagnosticsSupport.Services;

/// <summary>
/// The overlay of a framework that draws none: nothing is highlighted or inspected.
/// </summary>
internal sealed class NullOverlayService : IOverlayService
{
    public static NullOverlayService Instance { get; } = new();

    public IObservable<InspectEvent> Inspect(InspectParams inspectParams, IElementTree tree) => Observable.Empty<InspectEvent>();

    public Task HighlightAsync(object element, HighlightConfig config) => Task.CompletedTask;

    public void ClearHighlight()
    {
    }
}
