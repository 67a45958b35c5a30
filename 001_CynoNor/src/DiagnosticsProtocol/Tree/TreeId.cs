/*
 * Record wrapping a Guid that identifies a tree; equality compares the Guid.
 */
namespace CynoNor.DiagnosticsProtocol.Tree;

public record TreeId(Guid Id);
