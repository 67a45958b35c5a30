/*
 * Pairs a runtime object reference with two init-only flags, popup and embedded.
 */
using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsSupport;

internal record TopLevelInfo(RuntimeObjectReference Reference)
{
    public bool IsPopup { get; init; }
    public bool IsEmbedded { get; init; }
}
