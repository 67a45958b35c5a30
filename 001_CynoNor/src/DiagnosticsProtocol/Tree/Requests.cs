/*
 * Records for tree requests and responses: node attributes with custom equality, search requests
 * and results, a requested node resolved against its tree head on demand, and an int-backed tree
 * id convertible both ways.
 */
using System.Diagnostics;
using System.Text.Json.Serialization;
using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsProtocol.Tree;

internal record NodeAttributes(NodeId NodeId)
{
    public IReadOnlyList<string> PseudoClasses { get; init; } = [];
    public bool IsPopup { get; init; }

    /// <summary>
    /// Compares NodeId and PseudoClasses element by element in order; IsPopup is ignored, so
    /// attributes differing only in IsPopup are equal.
    /// </summary>
    public virtual bool Equals(NodeAttributes? other)
    {
        if (ReferenceEquals(this, other)) return true;
        if (other is null) return false;

        if (NodeId != other.NodeId) return false;
        if (!PseudoClasses.SequenceEqual(other.PseudoClasses)) return false;

        return true;
    }

    /// <summary>
    /// Folds each pseudo-class hash into the NodeId hash in sequence order, consistent with Equals,
    /// which also ignores IsPopup.
    /// </summary>
    public override int GetHashCode()
    {
        var hash = NodeId.GetHashCode();

        foreach (var pseudoClass in PseudoClasses)
            hash = HashCode.Combine(hash, pseudoClass.GetHashCode());

        return hash;
    }
}

internal record ElementsTreeSearchRequest(NodeId ScopeNodeId)
{
    public TreeId TreeId { get; init; }
    public required string SearchTerm { get; init; }
    public TreeSearchDirection Direction { get; init; } = TreeSearchDirection.Forward;
}

internal record ElementsTreeSearchResponse
{
    public int SearchResultsCount { get; init; }

    public IReadOnlyDictionary<int, SearchItem> CurrentSearchResults { get; init; } =
        new Dictionary<int, SearchItem>();

    public record struct SearchItem(NodeId NodeId, RuntimeObjectId ObjectId);
}

internal record RequestedNode(NodeId NodeId, TreeNode Head)
{
    public NodeId? OriginalNodeId { get; set; }

    /// <summary>
    /// Recomputed by searching from Head on every access, and left out of JSON serialization.
    /// </summary>
    [JsonIgnore]
    public TreeNode? Node => TreeNode.FindNodeById(Head, NodeId);

    public ElementTreeKind TreeKind { get; init; }

    /// <summary>
    /// Calls are dropped in non-DEBUG builds; the path found is discarded.
    /// </summary>
    [Conditional("DEBUG")]
    public void ValidatePath()
    {
        TreeNode.FindPathToNode(Head, NodeId);
    }
}

internal readonly record struct TreeId(int Value)
{
    public override string ToString() => Value.ToString();

    public static implicit operator int(TreeId id) => id.Value;
    public static implicit operator TreeId(int value) => new(value);
}
