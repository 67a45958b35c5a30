/*
 * Declares the asynchronous contract for taking a snapshot of the composition visual tree from the
 * given parameters.
 */
using CynoNor.DiagnosticsProtocol.Protocol;

namespace CynoNor.DiagnosticsProtocol.Composition;

internal interface ICompositionService {
    Task<CompositionVisualSnapshot> SnapshotTree(CompositionSnapshotParameters parameters);
}
