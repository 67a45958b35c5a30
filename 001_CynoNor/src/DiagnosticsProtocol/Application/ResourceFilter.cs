using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsProtocol.Application;

/// <summary>
/// This is a local filter for resources.
/// </summary>
internal record ResourceFilter
{
	/// <summary>
	/// If not null, only those resources whose <see cref="ResourceEntry.Anchor"/> is specified <see cref="AnchorId"/> will be affected.
	/// </summary>
	public RuntimeObjectId? AnchorId { get; init; }

	/// <summary>
	/// If not null, only those resources whose <see cref="ResourceEntry.Key"/> is specified <see cref="ResourceKey"/> will be affected.
	/// </summary>
	public string? ResourceKey { get; init; }
}

/// <summary>
/// This type describes the resource before a modification has been applied to it.
/// </summary>
/// <param name="Anchor">The ID of an object that was used as an anchor to find a resource provider.</param>
/// <param name="IsReadOnly">Whether <see cref="Value"/> is read-only.</param>
/// <param name="KeyType">The type of resource key.</param>
/// <param name="Key">The resource key.</param>
/// <param name="Value">The current resource value.</param>
internal record ResourceEntry(RuntimeObjectId Anchor, bool IsReadOnly, TypeId KeyType, string Key, ValueVariant Value);
