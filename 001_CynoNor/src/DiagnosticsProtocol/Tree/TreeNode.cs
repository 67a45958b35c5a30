/*
 * Describes one node of a diagnostic element tree as a serializable record, and searches such
 * trees depth-first by node ID. Both searches check the node itself first. They then search each
 * child's whole subtree in order, and the TemplateRoot subtree last, so the first match in that
 * order wins.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsProtocol.Tree;

/// <summary>
/// A single node in a <c>TreeMessage</c>.
/// </summary>
internal record TreeNode(NodeId Id, RuntimeObjectReference ObjectReference)
{
    public required NodeAttributes Attributes { get; init; }
    public NodeId? ParentId { get; init; }
    public TypeReference? StyleKeyType { get; init; }
    public string? Name { get; init; }
    public required int ChildrenCount { get; init; }
    /// <summary>
    /// Defaults to an empty array, so the searches can iterate Children without a null check when
    /// it is left unset.
    /// </summary>
    public IReadOnlyList<TreeNode> Children { get; init; } = Array.Empty<TreeNode>();
    /// <summary>
    /// With WhenWritingNull, the four template and preview fields below are left out of the JSON
    /// when null, while ParentId, StyleKeyType and Name are written even when null.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public TreeNode? TemplateRoot { get; init; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public NodeId? TemplateParentId { get; init; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public NodeId? SlotContentId { get; init; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? ContentPreview { get; init; }

    public override string ToString() => $"TreeNode ({Id}): {ObjectReference.TypeReference.Name}";

    /// <summary>
    /// Traverse the tree to find the node with the given ID.
    /// </summary>
    public static TreeNode? FindNodeById(TreeNode current, NodeId targetId)
    {
        // A match on the node itself ends the search before any subtree is visited.
        if (current.Id == targetId)
        {
            return current;
        }

        foreach (var child in current.Children)
        {
            if (child.Id == targetId)
            {
                return child;
            }

            var found = FindNodeById(child, targetId);
            if (found is not null)
            {
                return found;
            }
        }

        // The template subtree is searched only after every child subtree has failed to match.
        if (current.TemplateRoot?.Id == targetId)
        {
            return current.TemplateRoot;
        }

        if (current.TemplateRoot != null)
        {
            var found = FindNodeById(current.TemplateRoot, targetId);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }

    /// <summary>
    /// Find the path from the given root node to the target node.
    /// </summary>
    /// <returns>A list of nodes leading to the target node, or null if no path is found.</returns>
    public static IReadOnlyList<TreeNode>? FindPathToNode(TreeNode current, NodeId targetId)
    {
        // The path includes the starting node only when that node is the target.
        if (current.Id == targetId)
        {
            return new[] {current};
        }

        foreach (var child in current.Children)
        {
            if (child.Id == targetId)
            {
                return new[] {child};
            }

            var result = FindPathToNode(child, targetId);
            if (result != null)
            {
                // Prepends the child to the path found below it; e.g. with root R, child A and
                // target grandchild B, the inner call returns [B] and this returns [A, B].
                var path = new List<TreeNode> {child};
                path.AddRange(result);
                return path;
            }
        }

        if (current.TemplateRoot?.Id == targetId)
        {
            return new[] {current.TemplateRoot};
        }

        if (current.TemplateRoot != null)
        {
            var result = FindPathToNode(current.TemplateRoot, targetId);
            if (result != null)
            {
                var path = new List<TreeNode> {current.TemplateRoot};
                path.AddRange(result);
                return path;
            }
        }

        // Null when no child subtree and no template subtree holds the target.
        return null;
    }
}
