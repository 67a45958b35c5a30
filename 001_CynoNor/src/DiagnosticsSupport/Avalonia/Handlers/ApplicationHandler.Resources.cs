/*
 * Builds the nested metadata the tools show for a resource provider by recursing through each
 * provider it searches after its own entries. Every provider is referenced through ClrRegistry.
 * Styles reuse the dictionary case on their own resources, and the result is then adjusted.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Styling;
using CynoNor.DiagnosticsProtocol.Application;
using CynoNor.DiagnosticsSupport.Services;

namespace CynoNor.DiagnosticsSupport.Avalonia.Handlers;

internal partial class ApplicationHandler
{
    /// <summary>
    /// Describes one resource provider for the tools, with the providers it looks in after its own
    /// entries: a dictionary's theme dictionaries (by variant name) and merged dictionaries, a
    /// style's resources and its child styles that hold resources, an include's loaded content.
    /// Dictionaries and styles can be written; includes and other providers are read-only.
    /// </summary>
    private ResourceProviderMetadata MapProviderToMetadata(IResourceProvider provider, ResourceProviderType providerType)
    {
        switch (provider)
        {
            case IResourceDictionary dictionary:
                // Theme dictionary keys become strings through ToString. Nested theme and merged
                // entries are always typed Dictionary, whatever type their parent has.
                return new ResourceProviderMetadata(ClrRegistry.AsObjectReference(dictionary), providerType)
                {
                    ResourcesCount = dictionary.Count,
                    IsDictionary = true,
                    IsReadOnly = false,
                    ThemeProviders = dictionary.ThemeDictionaries.ToDictionary(
                        p => p.Key.ToString(), p => MapProviderToMetadata(p.Value, ResourceProviderType.Dictionary)),
                    MergedProviders = dictionary.MergedDictionaries
                        .Select(p => MapProviderToMetadata(p, ResourceProviderType.Dictionary)).ToArray(),
                };
            case StyleBase or Styles:
                // A Styles collection is itself the sequence of its child styles, so it serves as
                // the children list.
                var (resources, children) = provider is StyleBase style
                    ? (style.Resources, (IEnumerable<IStyle>)style.Children)
                    : (((Styles)provider).Resources, (Styles)provider);
                // Resources is a dictionary, so this call always goes through the dictionary case.
                // That case sets the count, the theme providers, a non-null MergedProviders (the
                // null-forgiving operator depends on this) and IsReadOnly false, and all of these
                // are kept.
                var metadata = MapProviderToMetadata(resources, providerType);
                // Child styles that report no resources are skipped. For example, if a style has
                // two children and only one of them holds resources, a single entry is added after
                // the dictionary's merged providers.
                return metadata with
                {
                    ObjectReference = ClrRegistry.AsObjectReference(provider),
                    IsDictionary = false,
                    MergedProviders = metadata.MergedProviders!
                        .Concat(children.OfType<IResourceProvider>().Where(p => p.HasResources)
                            .Select(p => MapProviderToMetadata(p, ResourceProviderType.Style)))
                        .ToArray(),
                };
            default:
                // An include points to its content through Loaded. A StyleInclude's content counts
                // only if it is a resource provider; any other provider has nothing beneath it.
                IResourceProvider? loaded = provider switch
                {
                    ResourceInclude include => include.Loaded,
                    StyleInclude include => include.Loaded as IResourceProvider,
                    _ => null,
                };
                // A count is given only for a ResourceProvider whose keys FluentThemeHelper
                // returns. In every other case it stays null.
                return new ResourceProviderMetadata(ClrRegistry.AsObjectReference(provider), providerType)
                {
                    ResourcesCount = provider is ResourceProvider resourceProvider
                        ? FluentThemeHelper.TryGetFluentResourceKeys(resourceProvider)?.Count()
                        : null,
                    IsDictionary = false,
                    IsReadOnly = true,
                    MergedProviders = loaded is null ? [] : [MapProviderToMetadata(loaded, ResourceProviderType.Dictionary)],
                };
        }
    }
}
