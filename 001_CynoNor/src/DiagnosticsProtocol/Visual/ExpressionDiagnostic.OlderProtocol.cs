/*
 * Mutable snapshot of one binding's state, direction, pending changes and description.
 */
using Avalonia.Data;

namespace CynoNor.DiagnosticsProtocol.Visual;

public class ExpressionDiagnostic
{
    public BindingState State { get; set; }
    public bool IsTwoWay { get; set; }
    public bool HasChanges { get; set; }
    public string? Description { get; set; }
}
