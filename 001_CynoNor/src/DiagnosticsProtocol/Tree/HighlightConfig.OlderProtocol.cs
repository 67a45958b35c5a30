/*
 * Settings for how a target control is highlighted: adorner and highlight toggles, with type
 * highlighting on by default, an optional clickable-area size and optional brushes.
 */
using System.Drawing;
using Avalonia.Media;

namespace CynoNor.DiagnosticsProtocol.Tree;

public class HighlightConfig
{
    public bool ShowTargetAdorner { get; set; }
    public bool ShowAlignmentWarningAdorner { get; set; }
    public bool HighlightTargetControlType { get; set; } = true;
    public bool HighlightTargetByAlignment { get; set; }

    public Size? CustomClickableArea { get; set; }
    public IBrush? TargetControlHighlightBrush { get; set; }
    public IBrush? AlignmentTargetControlHighlightBrush { get; set; }
}
