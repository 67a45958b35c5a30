/*
 * Which element tree to walk; Merged is 3, which equals Logical ORed with Visual, although no
 * Flags attribute is applied.
 */
namespace CynoNor.DiagnosticsProtocol.Tree;

internal enum ElementTreeKind {
    Logical = 1,
    Visual = 2,
    Merged = 3
}
