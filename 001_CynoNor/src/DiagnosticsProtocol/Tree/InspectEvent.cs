/*
 * Immutable event pairing an inspected tree node, a runtime object and an event mode.
 */
using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsProtocol.Tree;

public record InspectEvent(NodeId NodeId, RuntimeObjectId ObjectId, InspectEventMode EventMode);
