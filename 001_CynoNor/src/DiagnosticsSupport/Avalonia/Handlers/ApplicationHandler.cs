/*
 * Adapts a diagnostics application handler to a running Avalonia application: it finds the app
 * icon, lists and opens embedded avares assets (optionally downscaling images), exposes resource
 * dictionaries and styles as metadata, and reads and writes resource entries. Resource metadata
 * for an element is a chain linked through Parent, running from the element up its styling parents
 * and ending at the application's own metadata. XAML hot reload parses the new markup once to
 * check it and find a root type. It then walks every TopLevel in the shared top-level group and
 * loads the markup into each matching instance on the UI thread. ClrRegistry is the bridge between
 * live objects and the references used in metadata and in the top-level group.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using CynoNor.DiagnosticsProtocol.Application;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsSupport.Services;
using CynoNor.DiagnosticsSupport.Utilities;
using Microsoft.Extensions.Logging;
using System.Diagnostics.CodeAnalysis;

namespace CynoNor.DiagnosticsSupport.Avalonia.Handlers;

internal partial class ApplicationHandler : ApplicationHandlerBase
{
    /// <summary>
    /// Root of the application-level resource chain; every metadata chain built from an anchor ends
    /// with this object's resources and styles.
    /// </summary>
    private Application _application;
    /// <summary>
    /// Source of the windows searched during hot reload; its items hold registry ids, not the
    /// TopLevel objects themselves.
    /// </summary>
    private ITopLevelGroup _topLevelGroup;
    private readonly AvaloniaHotKeyObservable _hotKeys;

    public ApplicationHandler(Application application, ITopLevelGroup topLevelGroup, RuntimeObjectConverter objectConverter, ILoggerObservable[] loggerObservables)
        : base(objectConverter, loggerObservables)
    {
        this._application = application;
        _topLevelGroup = topLevelGroup;
        _hotKeys = new AvaloniaHotKeyObservable();
    }

    ///<inheritdoc/>
    protected override bool IsSourceAttachedToTree(object source)
        => source is Visual visual && TopLevel.GetTopLevel(visual) != null;

    /// <summary>
    /// The base handler gets the first chance; otherwise this looks for the default window icon
    /// that the Avalonia build embeds in the entry assembly. Returns null when there is no entry
    /// assembly, the URI cannot be formed or the asset does not exist.
    /// </summary>
    public override async Task<Stream?> GetAppIcon()
    {
        if (await base.GetAppIcon() is { } icon)
            return icon;

        var entryAssemblyName = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name;
        if (entryAssemblyName != null &&
            Uri.TryCreate($"avares://{entryAssemblyName}/!__AvaloniaDefaultWindowIcon", UriKind.Absolute, out var defaultIconUri) &&
            AssetLoader.Exists(defaultIconUri))
        {
            return AssetLoader.Open(defaultIconUri);
        }
        return null;
    }

    ///<inheritdoc/>
    public override IObservable<RaisedHotKey> SubscribeOnHotKeys(HotKeyRegistration registration)
        => _hotKeys.Get(registration);

    /// <summary>
    /// Each result reports its byte length, so every asset is opened once and closed again while
    /// the array is built.
    /// </summary>
    protected override IReadOnlyCollection<AssetMetadata> GetAssetsCore()
    {
        // Scan all loaded assemblies for avares resources
        var assetInfo = AppDomain.CurrentDomain.GetAssemblies()
            .Where(asm => !asm.IsDynamic && asm.GetManifestResourceNames().Contains("!AvaloniaResources"))
            .SelectMany(asm =>
            {
                var assemblyName = asm.GetName().Name;
                var resourceRoot = new UriBuilder
                {
                    Scheme = "avares",
                    Host = assemblyName!,
                }.Uri;

                var assets = AssetLoader.GetAssets(new Uri("/", UriKind.Relative), resourceRoot);
                return assets.Select(asset =>
                {
                    // Opened only to read Length; the stream is disposed as soon as the metadata
                    // object is built.
                    using var stream = AssetLoader.Open(asset);
                    return new AssetMetadata(asset.OriginalString)
                    {
                        Assembly = assemblyName!,
                        AssetType = asset.Scheme,
                        RelativePath = asset.AbsolutePath,
                        Length = stream.Length,
                    };
                });
            })
            .Where(asset => !asset.AssetUri.EndsWith("!AvaloniaResourceXamlInfo"));

        // ToArray forces the lazy query, so all assembly scanning, stream opening and any
        // exception from them happen here.
        return assetInfo.ToArray();
    }

    [UnconditionalSuppressMessage("Trimming", "IL2026", Justification = "Best effort XAML parsing")]
    [UnconditionalSuppressMessage("AOT", "IL3050", Justification = "Best effort XAML parsing")]
    protected override object ParseXamlToObject(string xaml)
    {
        // The entry assembly is passed so that the markup can resolve types from the application's
        // own assembly.
        return AvaloniaRuntimeXamlLoader.Load(xaml, System.Reflection.Assembly.GetEntryAssembly());
    }

    [UnconditionalSuppressMessage("Trimming", "IL2026", Justification = "Best effort XAML hot reload")]
    [UnconditionalSuppressMessage("Trimming", "IL2057", Justification = "Best effort type resolution")]
    [UnconditionalSuppressMessage("AOT", "IL3050", Justification = "Best effort XAML hot reload")]
    protected override XamlReloadResult ReloadXamlCore(XamlReloadRequest request)
    {
        // Collects one Info or Error entry per instance touched; this list, not the parse
        // diagnostics, goes into a successful result.
        var diagnostics = new List<XamlReloadDiagnostic>();
        var reloadedCount = 0;

        // Any exception not handled by the inner catches ends up in the outer catch and becomes a
        // failed result with zero updates.
        try
        {
            var entryAssembly = System.Reflection.Assembly.GetEntryAssembly();

            // Parse XAML to Object
            var parseDiagnostics = new List<XamlReloadDiagnostic>();
            var document = new RuntimeXamlLoaderDocument(request.XamlContent);
            // The handler only records each diagnostic and returns the same severity, so it leaves
            // the loader's handling unchanged. Any severity other than Info or Warning is reported
            // as Error.
            var configuration = new RuntimeXamlLoaderConfiguration
            {
                LocalAssembly = entryAssembly,
                DiagnosticHandler = (diagnostic) =>
                {
                    var severity = diagnostic.Severity switch
                    {
                        RuntimeXamlDiagnosticSeverity.Info => XamlReloadSeverity.Info,
                        RuntimeXamlDiagnosticSeverity.Warning => XamlReloadSeverity.Warning,
                        _ => XamlReloadSeverity.Error
                    };

                    parseDiagnostics.Add(new XamlReloadDiagnostic(
                        Severity: severity,
                        Message: diagnostic.Title,
                        Code: diagnostic.Id,
                        Line: diagnostic.LineNumber,
                        Column: diagnostic.LinePosition));

                    return diagnostic.Severity;
                },
            };

            object? parsedObject;
            try
            {
                parsedObject = AvaloniaRuntimeXamlLoader.Load(document, configuration);
            }
            catch (Exception exception)
            {
                // When the loader throws without raising diagnostics, the exception message
                // becomes the single diagnostic, so the caller always sees at least one.
                if (parseDiagnostics.Count == 0)
                {
                    parseDiagnostics.Add(new XamlReloadDiagnostic(
                        Severity: XamlReloadSeverity.Error,
                        Message: exception.Message));
                }
                return new XamlReloadResult(
                    Success: false,
                    UpdatedInstanceCount: 0,
                    Diagnostics: parseDiagnostics,
                    ErrorMessage: $"XAML parse error: {exception.Message}");
            }

            if (parsedObject == null)
            {
                return new XamlReloadResult(
                    Success: false,
                    UpdatedInstanceCount: 0,
                    Diagnostics: new[] { new XamlReloadDiagnostic(XamlReloadSeverity.Error, "XAML parsing returned null") },
                    ErrorMessage: "XAML parsing returned null");
            }

            // Determine the target type
            Type targetType = parsedObject.GetType();
            // A type named in the request replaces the parsed root type only if it resolves; an
            // unknown name silently falls back to the parsed object's type.
            if (!string.IsNullOrEmpty(request.TypeFullName))
            {
                var resolvedType = FindType(request.TypeFullName, request.AssemblyName);
                if (resolvedType != null)
                    targetType = resolvedType;
            }

            // Find all instances of the target type and reload them
            var allTopLevels = GetAllTopLevels();

            // Matching is by exact runtime type, so instances of subclasses are not reloaded.
            foreach (var topLevel in allTopLevels)
            {
                // Check the TopLevel itself
                if (topLevel.GetType() == targetType)
                {
                    try
                    {
                        // Invoke runs synchronously on the UI thread, and any exception it throws
                        // reaches the catch below. The markup is loaded into the existing TopLevel
                        // and a layout pass is forced.
                        Dispatcher.UIThread.Invoke(() =>
                        {
                            AvaloniaRuntimeXamlLoader.Load(request.XamlContent, entryAssembly, topLevel);
                            topLevel.InvalidateMeasure();
                            topLevel.UpdateLayout();
                        });

                        reloadedCount++;
                        diagnostics.Add(new XamlReloadDiagnostic(
                            Severity: XamlReloadSeverity.Info,
                            Message: $"Reloaded TopLevel: {topLevel.GetType().Name}"));
                    }
                    catch (Exception ex)
                    {
                        diagnostics.Add(new XamlReloadDiagnostic(
                            Severity: XamlReloadSeverity.Error,
                            Message: $"Failed to reload TopLevel {topLevel.GetType().Name}: {ex.Message}"));
                    }
                    // When the TopLevel itself matched, its visual tree is not searched as well.
                    continue;
                }

                // Search for matching controls in the visual tree
                foreach (var control in FindControlsOfType(topLevel, targetType).ToList())
                {
                    // Failures are recorded per instance, so one bad control does not stop the
                    // others.
                    try
                    {
                        Dispatcher.UIThread.Invoke(() =>
                        {
                            AvaloniaRuntimeXamlLoader.Load(request.XamlContent, entryAssembly, control);
                            // Matches come back as object, so layout is refreshed only when the
                            // instance is a Control.
                            if (control is Control ctrl)
                            {
                                ctrl.InvalidateMeasure();
                                ctrl.UpdateLayout();
                            }
                        });

                        reloadedCount++;
                        diagnostics.Add(new XamlReloadDiagnostic(
                            Severity: XamlReloadSeverity.Info,
                            Message: $"Reloaded control: {control.GetType().Name}"));
                    }
                    catch (Exception ex)
                    {
                        diagnostics.Add(new XamlReloadDiagnostic(
                            Severity: XamlReloadSeverity.Error,
                            Message: $"Failed to reload control {control.GetType().Name}: {ex.Message}"));
                    }
                }
            }

            if (reloadedCount == 0)
            {
                diagnostics.Add(new XamlReloadDiagnostic(
                    Severity: XamlReloadSeverity.Warning,
                    Message: $"No instances of type '{targetType.Name}' found in the visual tree"));
            }

            // Success needs only one reloaded instance. For example, three matches with one
            // failure give Success true, a count of 2, two Info entries and one Error.
            return new XamlReloadResult(
                Success: reloadedCount > 0,
                UpdatedInstanceCount: reloadedCount,
                Diagnostics: diagnostics.Count > 0 ? diagnostics : null);
        }
        catch (Exception ex)
        {
            return new XamlReloadResult(
                Success: false,
                UpdatedInstanceCount: 0,
                Diagnostics: new[] { new XamlReloadDiagnostic(XamlReloadSeverity.Error, ex.Message) },
                ErrorMessage: ex.Message);
        }
    }

    /// <summary>
    /// Only absolute avares URIs are served here; any other scheme or a malformed URI goes to the
    /// base implementation.
    /// </summary>
    protected override Stream OpenAssetCore(OpenAssetRequest request)
    {
        if (Uri.TryCreate(request.AssetUri, UriKind.Absolute, out var uri) && uri.Scheme == "avares")
        {
            var stream = AssetLoader.Open(uri);
            try
            {
                // Image processing runs only when options are given and at least one of MaxWidth
                // or MaxHeight is set; otherwise the asset stream is returned as is.
                if (request.ImageOptions is { } imageOptions and ({ MaxWidth: not null } or { MaxHeight: not null }))
                {
                    var memoryStream = new MemoryStream();
                    // Decoding reads the source stream, so it is no longer at its start after this
                    // line.
                    using var backBitmap = new Bitmap(stream);
                    // When the helper returns true, the bitmap is scaled to the width and height
                    // it produced and the re-encoded image replaces the original stream.
                    if (MathHelper.CalculateProportionalSize(backBitmap.PixelSize.Width, backBitmap.PixelSize.Height, null, null, imageOptions.MaxWidth, imageOptions.MaxHeight, out var newWidth, out var newHeight))
                    {
                        using var bitmap = backBitmap.CreateScaledBitmap(new PixelSize(newWidth, newHeight), BitmapInterpolationMode.HighQuality);
                        bitmap.Save(memoryStream);
                        // Rewinds the encoded copy so the caller reads it from the first byte.
                        memoryStream.Seek(0, SeekOrigin.Begin);
                        stream.Dispose();
                        return memoryStream;
                    }

                    else if (stream.CanSeek)
                    {
                        stream.Seek(0, SeekOrigin.Begin);
                    }
                    else
                    {
                        // A source that cannot be rewound is replaced by the already decoded
                        // bitmap, re-encoded into memory.
                        stream.Dispose();
                        backBitmap.Save(memoryStream);
                        return memoryStream;
                    }
                }
            }
            catch
            {
            }
            // Any failure while decoding or scaling also lands here, returning the original
            // stream.
            return stream;
        }
        return base.OpenAssetCore(request);
    }

    /// <summary>
    /// Maps the application's Resources and its Styles into one metadata node whose object
    /// reference points at the Application.
    /// </summary>
    protected override ResourceProviderMetadata GetDictionaryFromApp()
    {
        return MapDelegatedProviderToMetadata(
            ClrRegistry.AsObjectReference(_application)!,
            _application.Resources,
            _application.Styles,
            ResourceProviderType.Application);
    }

    protected override ResourceProviderMetadata? GetDictionaryFromAnchor(object anchor)
    {
        // Application is tested first so that it always includes its Styles, rather than being
        // mapped as a plain resource provider.
        if (anchor is Application)
        {
            return GetDictionaryFromApp();
        }
        else if (anchor is IResourceProvider resourceProvider)
        {
            return MapProviderToMetadata(resourceProvider, ResourceProviderType.Application);
        }
        else if (anchor is StyledElement styledAnchor)
        {
            var current = styledAnchor;
            ResourceProviderMetadata? topMetadata = null;
            ResourceProviderMetadata? tail = null;
            // Example: a Button with no resources inside a Panel with resources inside a Window
            // with none gives Button, then Panel, then the application. The anchor is always the
            // head of the chain, even when empty.
            while (current is not null)
            {
                var metadata = MapDelegatedProviderToMetadata(
                    ClrRegistry.AsObjectReference(current)!,
                    current.Resources,
                    current.Styles,
                    ResourceProviderType.StyledElement);

                // True only on the first pass, when the anchor becomes both head and tail.
                if (topMetadata is null || tail is null)
                {
                    topMetadata = metadata;
                    tail = metadata;
                }
                // Skip empty providers erased by the compiler.
                else if (((IResourceNode)current).HasResources)
                {
                    tail.Parent = metadata;
                    tail = metadata;
                }

                // Follows the styling parent; the walk stops at the first parent that is not a
                // StyledElement, or at null.
                current = ((IStyleHost)current).StylingParent as StyledElement;
            }

            if (tail is not null)
            {
                // Always reached for a StyledElement anchor, because the loop runs at least once;
                // the chain therefore ends with the application.
                tail.Parent = GetDictionaryFromApp();
            }

            return topMetadata;
        }

        return null;
    }

    /// <summary>
    /// Owners such as styles, the application and elements are checked before a bare dictionary, so
    /// their own Resources are listed and not the owner.
    /// </summary>
    protected override IEnumerable<KeyValuePair<object, object?>>? GetResourceEntriesCore(object anchor)
    {
        if (anchor is StyleBase style)
        {
            return AsEnumerable(style.Resources);
        }
        if (anchor is Styles styles)
        {
            return AsEnumerable(styles.Resources);
        }
        if (anchor is Application application)
        {
            return AsEnumerable(application.Resources);
        }
        if (anchor is StyledElement styledElement)
        {
            return AsEnumerable(styledElement.Resources);
        }
        if (anchor is IResourceDictionary resourceDictionary)
        {
            return AsEnumerable(resourceDictionary);
        }
        // A Fluent theme provider exposes no key list here, so keys come from the helper and each
        // is looked up on the provider.
        if (anchor is ResourceProvider resourceProvider && FluentThemeHelper.TryGetFluentResourceKeys(resourceProvider) is { } fluentResourceKeys)
        {
            return Enumerate(resourceProvider, fluentResourceKeys);
        }
        // Includes return an empty sequence rather than null, which is reserved for anchors of an
        // unrecognised kind.
        if (anchor is StyleInclude or ResourceInclude)
        {
            return Enumerable.Empty<KeyValuePair<object, object?>>();
        }
        return null;
    }

    protected override string? GetFallbackThemeVariant(object anchor)
    {
        // Uses the host's actual theme variant, the one in effect after inheritance.
        if (anchor is IThemeVariantHost host)
            return host.ActualThemeVariant.ToString();
        return null;
    }

    /// <summary>
    /// Resolves the writable dictionary with the same owner mapping used for reads. Fluent
    /// providers, includes and any other kind map to null and throw. The indexer adds a missing key
    /// or replaces an existing value, always under a string key.
    /// </summary>
    protected override void SetResourceValueCore(object resourceProvider, string key, object? value)
    {
        var target = resourceProvider switch
        {
            StyleBase styleBase => styleBase.Resources,
            Styles styles => styles.Resources,
            Application application => application.Resources,
            StyledElement styledElement => styledElement.Resources,
            IResourceDictionary dictionary => dictionary,
            _ => null,
        };

        if (target is null)
        {
            throw new InvalidOperationException("Resource Provider is read-only.");
        }

        target[key] = value;
    }

    /// <summary>
    /// Combines an owner's dictionary with the styles in its Styles list that are resource
    /// providers holding resources. These styles are added as Style-typed merged providers after
    /// the dictionary's own, and the node's object reference is set to the owner instead of the
    /// dictionary.
    /// </summary>
    private ResourceProviderMetadata MapDelegatedProviderToMetadata(RuntimeObjectReference ownerRef, IResourceProvider resources, IReadOnlyList<IStyle> styles, ResourceProviderType providerType)
    {
        var metadata = MapProviderToMetadata(resources, providerType);
        var mergedProviders = styles
            .OfType<IResourceProvider>()
            .Where(p => p.HasResources)
            .Select(p => MapProviderToMetadata(p, ResourceProviderType.Style));

        return metadata with
        {
            ObjectReference = ownerRef, 
            MergedProviders = (metadata?.MergedProviders ?? Array.Empty<ResourceProviderMetadata>())
                .Concat(mergedProviders)
                .ToArray(),
        };
    }

    [System.Diagnostics.CodeAnalysis.RequiresUnreferencedCode("Type resolution uses reflection which may not be compatible with trimming.")]
    private static Type? FindType(string typeFullName, string? assemblyName)
    {
        // Try to find the type by its full name
        var type = Type.GetType(typeFullName);
        if (type != null)
            return type;

        // Try the specific assembly first
        if (!string.IsNullOrEmpty(assemblyName))
        {
            try
            {
                var assembly = AppDomain.CurrentDomain.GetAssemblies()
                    .FirstOrDefault(a => a.GetName().Name == assemblyName);
                if (assembly != null)
                {
                    type = assembly.GetType(typeFullName);
                    if (type != null)
                        return type;
                }
            }
            catch { }
        }

        // Search all assemblies
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            try
            {
                if (assembly.IsDynamic)
                    continue;
                type = assembly.GetType(typeFullName);
                if (type != null)
                    return type;
            }
            catch { }
        }

        return null;
    }

    /// <summary>
    /// Lazily resolves each group item's registry id; items whose object is missing or is not a
    /// TopLevel are skipped.
    /// </summary>
    private IEnumerable<TopLevel> GetAllTopLevels()
    {
        foreach (var item in _topLevelGroup.Items)
        {
            if (ClrRegistry.GetObject(item.Reference.Id) is TopLevel topLevel)
                yield return topLevel;
        }
    }

    /// <summary>
    /// Breadth-first from root, including root itself. A node whose exact type matches is yielded
    /// and its children are not visited, so a match nested inside another match is not found.
    /// </summary>
    private static IEnumerable<object> FindControlsOfType(Visual root, Type targetType)
    {
        var queue = new Queue<Visual>();
        queue.Enqueue(root);

        while (queue.Count > 0)
        {
            var current = queue.Dequeue();
            
            if (current.GetType() == targetType)
                yield return current;
            else
            {
                foreach (var child in current.GetVisualChildren())
                {
                    if (child is Visual visual)
                        queue.Enqueue(visual);
                }
            }
        }
    }

    /// <summary>
    /// Lazy: each value is looked up when the caller enumerates, with no theme variant. A failed
    /// lookup gives null, and a thrown exception becomes the value so one bad entry does not stop
    /// the listing.
    /// </summary>
    internal static IEnumerable<KeyValuePair<object, object?>> AsEnumerable(IResourceDictionary resourceDictionary)
    {
        return resourceDictionary.Keys.Select(k =>
        {
            try
            {
                return new KeyValuePair<object, object?>(k, resourceDictionary.TryGetResource(k, null, out var value) ? value : null);
            }
            catch (Exception ex)
            {
                return new KeyValuePair<object, object?>(k, ex);
            }
        });
    }

    /// <summary>
    /// Same rules as AsEnumerable, but the keys are supplied by the caller and each is resolved on
    /// the provider.
    /// </summary>
    internal static IEnumerable<KeyValuePair<object, object?>> Enumerate(IResourceProvider resourceProvider, IEnumerable<object> keys)
    {
        return keys.Select(k =>
        {
            try
            {
                return new KeyValuePair<object, object?>(k, resourceProvider.TryGetResource(k, null, out var value) ? value : null);
            }
            catch (Exception ex)
            {
                return new KeyValuePair<object, object?>(k, ex);
            }
        });
    }
}
