/*
 * Implements the application-side diagnostics service: derived classes supply framework specifics
 * through the abstract and virtual Core methods, and this class wraps their results in tasks,
 * enforces size limits and converts objects through ClrRegistry and the RuntimeObjectConverter.
 * Resource queries either list one provider's own entries or walk up the provider chain through
 * Parent, descending into theme and merged providers and keeping the first value seen for each
 * key. Log entries come from a LogListener built in the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CynoNor.DiagnosticsProtocol.Application;
using CynoNor.DiagnosticsProtocol.Protocol;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsSupport.Platform;
using Microsoft.Extensions.Logging;

namespace CynoNor.DiagnosticsSupport.Services;

internal abstract class ApplicationHandlerBase : IApplicationService
{
    private readonly LogListener _logListener;

    protected ApplicationHandlerBase(RuntimeObjectConverter objectConverter, ILoggerObservable[] loggerObservables)
    {
        ObjectConverter = objectConverter;
        // The listener receives a delegate to the abstract IsSourceAttachedToTree, so any source
        // check it performs runs the derived class's implementation.
        _logListener = new LogListener(loggerObservables, objectConverter, IsSourceAttachedToTree);
    }

    public RuntimeObjectConverter ObjectConverter { get; }

    protected abstract bool IsSourceAttachedToTree(object source);

    protected virtual Stream OpenAssetCore(OpenAssetRequest request)
    {
        throw new NotSupportedException("Asset Url is not supported");
    }

    protected abstract IReadOnlyCollection<AssetMetadata> GetAssetsCore();

    /// <summary>
    /// Only Windows and macOS read an icon through platform interop; on other systems the result is
    /// null. An icon longer than MaxContentLength yields a faulted task instead of a synchronous
    /// throw.
    /// </summary>
    public virtual Task<Stream?> GetAppIcon()
    {
        Stream? icon = null;
        if (OperatingSystem.IsWindows())
            icon = WindowsInterop.GetAppIconStream();
        if (OperatingSystem.IsMacOS())
            icon = AppleInterop.GetAppIconStream();

        return icon != null && icon.Length > DiagnosticsConsts.MaxContentLength
            ? Task.FromException<Stream?>(
                new InvalidOperationException($"Icon exceeds maximum length of: {DiagnosticsConsts.MaxContentLength}"))
            : Task.FromResult(icon);
    }

    protected abstract object? ParseXamlToObject(string xaml);

    public Task<RuntimeObjectReference?> ParseXaml(string xaml)
    {
        // A null parse result maps to a null reference; any other object is registered through
        // ClrRegistry and returned as a reference.
        var parsedObject = ParseXamlToObject(xaml);
        return parsedObject is not null
            ? Task.FromResult<RuntimeObjectReference?>(ClrRegistry.AsObjectReference(parsedObject))
            : Task.FromResult<RuntimeObjectReference?>(null);
    }

    protected abstract XamlReloadResult ReloadXamlCore(XamlReloadRequest request);

    public Task<XamlReloadResult> ReloadXamlAsync(XamlReloadRequest request)
    {
        // Any exception becomes a failed result with UpdatedInstanceCount 0 and one Error diagnostic, so
        // the caller never receives a faulted task.
        try
        {
            return Task.FromResult(ReloadXamlCore(request));
        }
        catch (Exception e)
        {
            return Task.FromResult(new XamlReloadResult(
                Success: false,
                UpdatedInstanceCount: 0,
                Diagnostics:
                [
                    new XamlReloadDiagnostic(
                        Severity: XamlReloadSeverity.Error,
                        Message: e.Message)
                ],
                ErrorMessage: e.Message));
        }
    }

    public Task<IReadOnlyCollection<AssetMetadata>> GetAssets()
    {
        return Task.FromResult(GetAssetsCore());
    }

    public Task<Stream> OpenAsset(OpenAssetRequest request)
    {
        // The base OpenAssetCore throws NotSupportedException synchronously rather than returning
        // a faulted task. A stream longer than request.MaxSize yields a faulted task, so with a
        // MaxSize of 1024 a 2048-byte stream fails with ArgumentException.
        var stream = OpenAssetCore(request);
        return stream.Length > request.MaxSize
            ? Task.FromException<Stream>(new ArgumentException("The asset stream is too big."))
            : Task.FromResult(stream);
    }

    protected abstract ResourceProviderMetadata GetDictionaryFromApp();
    protected abstract ResourceProviderMetadata GetDictionaryFromAnchor(object anchor);

    protected abstract IEnumerable<KeyValuePair<object, object>>? GetResourceEntriesCore(object anchor);

    public Task<ResourceProviderMetadata> GetResources(ResourceFilter filter)
    {
        // The anchor is used only when AnchorId is set and resolves in ClrRegistry; otherwise the
        // application-level dictionary is returned.
        if (filter.AnchorId is { } id && ClrRegistry.GetObject(id) is { } target)
            return Task.FromResult(GetDictionaryFromAnchor(target));

        return Task.FromResult(GetDictionaryFromApp());
    }

    protected abstract string? GetFallbackThemeVariant(object anchor);

    public Task<IReadOnlyCollection<ResourceEntry>> GetResourceEntries(ResourcesRequest request)
    {
        var target = ClrRegistry.GetObject(request.AnchorId)!;
        // Without FetchAll, only the anchor's own provider entries are returned. Read-only
        // defaults to true when the metadata is null, and a null entry set throws synchronously.
        if (!request.FetchAll)
        {
            var current = GetDictionaryFromAnchor(target);
            var pairs = GetResourceEntriesCore(target)
                ?.Select(p => CreateResourceEntry(request.AnchorId, current?.IsReadOnly ?? true, p)).ToArray();
            if (pairs is null)
                throw new InvalidOperationException(
                    $"Unsupported ResourceProvider type: {target.GetType().Name}.");
            return Task.FromResult((IReadOnlyCollection<ResourceEntry>)pairs);
        }

        // Maps each resource key to its owning provider id, that provider's read-only flag and the
        // value.
        var dictionary = new Dictionary<object, (RuntimeObjectId Owner, bool IsReadOnly, object Value)>();
        var provider = GetDictionaryFromAnchor(target);
        var themeVariant = request.ThemeVariant ?? GetFallbackThemeVariant(target);

        // ReSharper disable once VariableHidesOuterVariable
        void Recurse(ResourceProviderMetadata metadata)
        {
            var source = ClrRegistry.GetObject(metadata.ObjectReference.Id)!;
            var entries = GetResourceEntriesCore(source);
            ResourceProviderMetadata themeProvider = default!;
            if (entries != null)
                foreach (var p in entries)
                {
                    // The first value seen for a key wins. A provider's own entries therefore beat
                    // its theme and merged providers, and a nearer provider beats its Parent.
                    if (!dictionary.ContainsKey(p.Key))
                    {
                        dictionary.Add(p.Key,
                            (metadata.ObjectReference.Id, metadata.IsReadOnly, p.Value));
                    }
                }

            // The && binds tighter than the ||, so "Default" is tried whenever the variant is null
            // or missing. For example, if "Dark" is absent from ThemeProviders, the "Default"
            // provider is recursed instead.
            if (themeVariant is not null &&
                metadata.ThemeProviders?.TryGetValue(themeVariant, out themeProvider) == true ||
                metadata.ThemeProviders?.TryGetValue("Default", out themeProvider) == true)
            {
                Recurse(themeProvider);
            }

            // Merged providers are visited after the theme provider and in their listed order, so
            // earlier merged providers win on duplicate keys.
            if (metadata.MergedProviders != null)
                foreach (var mergedProvider in metadata.MergedProviders)
                    Recurse(mergedProvider);
        }

        // Starts at the anchor's provider and follows Parent until it is null, so resources nearer
        // the anchor are collected first.
        for (; provider is not null; provider = provider.Parent)
            Recurse(provider);

        return Task.FromResult((IReadOnlyCollection<ResourceEntry>)dictionary.Select(p =>
            CreateResourceEntry(p.Value.Owner, p.Value.IsReadOnly, new KeyValuePair<object, object>(p.Key, p.Value.Value)))
            .ToArray());
    }

    private ResourceEntry CreateResourceEntry(RuntimeObjectId owner, bool isReadOnly, KeyValuePair<object, object> pair)
    {
        // The key type is reported as a registered type reference, and the key itself is sent as
        // its ToString text.
        var keyType = ClrRegistry.AsTypeReference(pair.Key.GetType());
        var value = ObjectConverter.AsRuntimeVariant(pair.Value);
        return new ResourceEntry(owner, isReadOnly, keyType.Id, pair.Key.ToString()!, value);
    }

    public Task SetResourceValue(ResourceEntry entry)
    {
        // Only string-keyed entries can be written; any other key type throws before the value is
        // converted.
        if (entry.KeyType != WellKnownTypes.String)
            throw new InvalidOperationException("Can't set resource value to a non string key.");

        object? value = ObjectConverter.AsObjectValue(entry.Value);
        SetResourceValueCore(ClrRegistry.GetObject(entry.Anchor)!, entry.Key, value);
        return Task.CompletedTask;
    }

    protected abstract void SetResourceValueCore(object provider, string key, object? value);

    public IObservable<LogEntry> LogEntryAdded(LogEntryFilter filter)
    {
        return _logListener.Get(filter);
    }

    public abstract IObservable<RaisedHotKey> SubscribeOnHotKeys(HotKeyRegistration registration);
}
