#nullable enable

namespace CynoNor.DiagnosticsProtocol.Tree;

/// <summary>
/// A diagnostic target's globally unique ID for a node in a tree.
/// </summary>
internal record struct NodeId(int Value)
{
    /// <summary>
    /// Implicit conversions both ways let a NodeId and an int be swapped without a cast.
    /// </summary>
    public static implicit operator int(NodeId value) => value.Value;
    public static implicit operator NodeId(int value) => new(value);

    public override string ToString() => Value.ToString();
}
