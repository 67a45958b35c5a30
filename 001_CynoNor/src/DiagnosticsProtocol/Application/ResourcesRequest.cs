/*
 * Requests resources relative to an anchor runtime object, with a fetch-all flag and an optional
 * theme variant.
 */
using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsProtocol.Application
{
    internal record ResourcesRequest(RuntimeObjectId AnchorId)
    {
        public bool FetchAll { get;init; }

        public string? ThemeVariant { get; init; }
    }
}
