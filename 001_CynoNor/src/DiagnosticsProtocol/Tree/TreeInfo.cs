#nullable enable

using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsProtocol.Tree;

/// <summary>
/// Info for the tree message.
/// </summary>
internal record TreeInfo(TreeId Id, ElementTreeKind Kind)
{
}
