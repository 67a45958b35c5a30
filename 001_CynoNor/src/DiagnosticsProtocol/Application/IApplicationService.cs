using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsProtocol.Application;

/// <summary>
/// Represents the severity levels for log verbosity.
/// Ordered from least severe (Verbose) to most severe (Fatal).
/// </summary>
public enum LogEntryVerbosity
{
    /// <summary>
    /// Values rise with severity from Verbose 0 to Fatal 5, so two levels can be compared
    /// numerically to check which is more severe. Each member has an explicit number, so inserting
    /// a new level in the middle would need renumbering, and every side that already exchanges
    /// these numbers would see them shift.
    /// </summary>
    Verbose = 0,
    Debug = 1,
    Information = 2,
    Warning = 3,
    Error = 4,
    Fatal = 5
}

/// <summary>
/// Provides the type of resource entry.
/// </summary>
internal enum ResourceProviderType
{
    /// <summary>
    /// No explicit values are given. Members are numbered from 0 in declaration order: Application
    /// 0, Dictionary 1, Style 2, StyledElement 3. Inserting or reordering a member therefore
    /// changes the number of every member after it.
    /// </summary>
    Application,
    Dictionary,
    Style,
    /// <summary>
    /// Append new provider kinds after this member so the numbers already in use keep their
    /// meaning.
    /// </summary>
    StyledElement
}

/// <summary>
/// Describes an RPC service that exposes functionality to extract information about an application.
/// </summary>
internal interface IApplicationService
{
    /// <summary>
    /// Gets the application icon as a stream.
    /// </summary>
    /// <returns>A stream containing the application icon data, or null if no icon is available.</returns>
    Task<Stream?> GetAppIcon();

    /// <summary>
    /// Parses XAML markup and returns a runtime object reference to the parsed instance.
    /// This object will not be placed in any visual tree.
    /// </summary>
    /// <param name="xaml">The XAML data to parse</param>
    /// <returns>A reference to a runtime object of the parsed XAML</returns>
    /// <exception cref="Exception">Exceptions are propagated through the RPC mechanism</exception>
    Task<RuntimeObjectReference> ParseXaml(string xaml);

    /// <summary>
    /// Performs hot reload of XAML content.
    /// </summary>
    /// <param name="request">The hot reload request containing XAML content and target type information.</param>
    /// <returns>The result of the hot reload operation.</returns>
    Task<XamlReloadResult> ReloadXamlAsync(XamlReloadRequest request);

    /// <summary>
    /// Gets the application's located assets.
    /// </summary>
    /// <returns>List of assets.</returns>
    Task<IReadOnlyCollection<AssetMetadata>> GetAssets();

    /// <summary>
    /// Opens an asset stream based on asset type and URL.
    /// </summary>
    /// <param name="request">The opening request.</param>
    /// <returns>
    /// Either:
    /// <list type="bullet">
    ///   <item>
    ///     <term>A stream for asset root; <c>null</c> if such can't be gotten</term>
    ///     <description><c>null</c> if the asset is missing, not supported, etc.; non-null otherwise.</description>
    ///   </item>
    ///   <item>
    ///     <term>A stream of a certain asset by URL.</term>
    ///     <description><c>null</c> if the asset cannot be retrieved; non-null otherwise.</description>
    ///   </item>
    /// </list>
    /// </returns>
    Task<Stream?> OpenAsset(OpenAssetRequest request);

    /// <summary>
    /// Gets the app's resources based on the provided filtering options.
    /// </summary>
    /// <param name="filter">The options specifying what resources to get. Some filters will return an empty collection if not matched.</param>
    /// <returns>All resources, or just a subset if filtered.</returns>
    Task<ResourceProviderMetadata?> GetResources(ResourceFilter filter);

    /// <summary>
    /// Gets the resource entries for a resource list.
    /// </summary>
    /// <param name="request">The request containing the filtering options for the resources.</param>
    /// <returns>A list of the available resource entries in the requested resources list.</returns>
    Task<IReadOnlyCollection<ResourceEntry>> GetResourceEntries(ResourcesRequest request);

    /// <summary>
    /// Updates a resource entry with a new value.
    /// </summary>
    /// <remarks>
    /// The new value must match the expected type exactly, or otherwise cannot be set.
    /// </remarks>
    /// <param name="entry">The resource entry to update.</param>
    Task SetResourceValue(ResourceEntry entry);

    /// <summary>
    /// Observes any log entries added to the AppHost's logger.
    /// </summary>
    /// <param name="filter">A filter object which cuts off all log entries that cannot match the provided settings.</param>
    /// <returns>An observable which emits a log entry when one is added.</returns>
    IObservable<LogEntry> LogEntryAdded(LogEntryFilter? filter);

    /// <summary>
    /// Subscribes for hot key events from DiagnosticsClient.
    /// </summary>
    /// <param name="registration">The hot key registration.</param>
    /// <returns>An observable of hot key raised events.</returns>
    IObservable<RaisedHotKey> SubscribeOnHotKeys(HotKeyRegistration registration);
}
