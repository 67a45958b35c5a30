/*
 * Response records: a parent's child nodes returned with a template root, and a notice that a
 * node's children or template in a tree changed.
 */
namespace CynoNor.DiagnosticsProtocol.Tree;

using System.Diagnostics.CodeAnalysis;

#pragma warning disable IDE1006

[SuppressMessage("ReSharper", "InconsistentNaming")]
internal record ChildNodes(NodeId? ParentId)
{
    public required IReadOnlyList<TreeNode> Children { get; init; }
    public required TreeNode TemplateRoot { get; init; }
}

[SuppressMessage("ReSharper", "InconsistentNaming")]
internal record ChildNodesChanged(
    TreeId TreeId,
    NodeId ParentId,
    bool HasChildren,
    bool HasTemplate);
