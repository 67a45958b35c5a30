using Avalonia;
using Avalonia.Controls;
using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsProtocol.Application;

/// <summary>
/// This type represents a resource provider of an application.
/// </summary>
/// <param name="ObjectReference">The reference to a resource provider object.</param>
/// <param name="Type">The resource provider type.</param>
/// <param name="ResourcesCount">The number of resources in the provider.</param>
/// <param name="IsDictionary">Whether the provider is a dictionary too.</param>
/// <param name="IsReadOnly">Whether the provider is globally read-only (all resources of the dictionary are read-only).</param>
/// <param name="Parent">The parent resource provider.</param>
/// <param name="ThemeProviders">A map of themes, the key of which is the theme name; the value is a provider for that theme.</param>
/// <param name="MergedProviders">Resource providers merged into this provider.</param>
internal record ResourceProviderMetadata(RuntimeObjectReference ObjectReference, ResourceProviderType Type)
{
	/// <summary>
	/// The resource count.
	/// </summary>
	public int? ResourcesCount { get; init; }

	/// <summary>
	/// Whether this provider also acts as a dictionary.
	/// </summary>
	public required bool IsDictionary { get; init; }

	/// <summary>
	/// Whether this provider acts as a read-only dictionary.
	/// </summary>
	public required bool IsReadOnly { get; init; }

	/// <summary>
	/// Associated resource resource provider metadata.
	/// </summary>
	public ResourceProviderMetadata? Parent { get; set; }

	/// <summary>
	/// Associated theme providers
	/// </summary>
	public IReadOnlyDictionary<string, ResourceProviderMetadata>? ThemeProviders { get; init; }

	/// <summary>
	/// Associated merged providers.
	/// </summary>
	public IReadOnlyList<ResourceProviderMetadata>? MergedProviders { get; init; }

	/// <inheritdoc />
	public override string ToString()
		=> ObjectReference.ToString();
}
