/*
 * Drives on-screen overlays: inspect mode over a given IElementTree, highlighting an element, and
 * clearing the highlight.
 */
using CynoNor.DiagnosticsProtocol.Tree;

namespace CynoNor.DiagnosticsSupport.Services;

internal interface IOverlayService
{
    IObservable<InspectEvent> Inspect(InspectParams inspectParams, IElementTree tree);
    Task HighlightAsync(object element, HighlightConfig config);
    void ClearHighlight();
}
