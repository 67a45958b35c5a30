using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsSupport;

/// <summary>
/// What a converter knows about a property type: the editor sent to the tools, and the objects its
/// choices were made from, kept alive (GcHandle) so that the choices' object ids keep resolving.
/// </summary>
internal record PropertyInfoRuntimeState(Type PropertyType)
{
    public PropertyEditorInfo? EditorInfo { get; init; }

    public object? GcHandle { get; init; }
}
