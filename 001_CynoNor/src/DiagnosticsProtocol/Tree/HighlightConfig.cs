/*
 * Immutable set of init-only flags choosing which overlay parts a highlight shows: rulers,
 * extension lines, info, box-model areas and the target.
 */
namespace CynoNor.DiagnosticsProtocol.Tree;

internal record HighlightConfig
{
    public bool ShowRulers { get; init; }
    public bool ShowExtensionLines { get; init; }
    public bool ShowInfo { get; init; }
    public bool VisualizePadding { get; init; }
    public bool VisualizeMargin { get; init; }
    public bool VisualizeBorder { get; init; }
    public bool VisualizeContent { get; init; }
    public bool VisualizeTarget { get; init; }

    /// <summary>
    /// The combined flag can still be set, but the attribute warns at each use and points to the
    /// two separate flags.
    /// </summary>
    [Obsolete("Use VisualizePadding or VisualizeMargin")]
    public bool VisualizeMarginPadding { get; init; }
}
