#pragma warning disable 618

namespace CynoNor.DiagnosticsProtocol.Serialization;

using CynoNor.DiagnosticsProtocol.Application;
using CynoNor.DiagnosticsProtocol.Composition;
using CynoNor.DiagnosticsProtocol.Debugger;
using CynoNor.DiagnosticsProtocol.IDE;
using CynoNor.DiagnosticsProtocol.Profiler;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Target;
using CynoNor.DiagnosticsProtocol.Tree;
using CynoNor.DiagnosticsProtocol.Visual;

using System.Collections.Generic;
using System.Numerics;
using System.Text.Json;
using System.Text.Json.Serialization;

using System.Diagnostics.CodeAnalysis;

/// <summary>
///     Contains source generated <see cref="JsonSerializerContext" /> instances for the DevTools protocol.
/// </summary>
[JsonSourceGenerationOptions(
    WriteIndented = false,
    UseStringEnumConverter = true,
    UnknownTypeHandling = JsonUnknownTypeHandling.JsonNode,
    MaxDepth = int.MaxValue,
    NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
    Converters = [
        typeof(MemberIdJsonConverter),
        typeof(Matrix4x4JsonConverter),
        typeof(JsonStringEnumConverter<InvalidateElementKind>),
    ])]

// only the concrete types actually used in serialization are included;
// adding classes, structs and their array types here is necessary so they don't have to get rooted

// Miscellaneous utility converters
[JsonSerializable(typeof(Matrix4x4))]

// Target
[JsonSerializable(typeof(TargetCapabilities))]
[JsonSerializable(typeof(ProductInformation))]
[JsonSerializable(typeof(PingPongMessage))]

// Runtime
[JsonSerializable(typeof(PropertyFilter))]

[JsonSerializable(typeof(IReadOnlyCollection<TypeDefinition>))]
[JsonSerializable(typeof(IReadOnlyCollection<EventDefinition>))]
[JsonSerializable(typeof(IReadOnlyCollection<PropertyDefinition>))]
[JsonSerializable(typeof(IReadOnlyDictionary<MemberId, PropertyValue>))]
[JsonSerializable(typeof(IReadOnlyCollection<MemberId>))]

[JsonSerializable(typeof(ImageOptions))]

// Visual
[JsonSerializable(typeof(ExpressionDiagnostic))]
[JsonSerializable(typeof(ValueStoreDiagnostic))]

// Tree
[JsonSerializable(typeof(HighlightConfig))]
[JsonSerializable(typeof(InspectEvent))]
[JsonSerializable(typeof(TreeId))]
[JsonSerializable(typeof(IReadOnlyCollection<TreeInfo>))]
[JsonSerializable(typeof(ChildNodesRequest))]
[JsonSerializable(typeof(ChildNodes))]
[JsonSerializable(typeof(ChildNodesChanged))]
[JsonSerializable(typeof(NodeRequest))]
[JsonSerializable(typeof(RequestedNode))]
[JsonSerializable(typeof(NodeAttributes))]

[JsonSerializable(typeof(ElementsTreeSearchRequest))]
[JsonSerializable(typeof(ElementsTreeSearchResponse))]

[JsonSerializable(typeof(IReadOnlyCollection<TypeDefinition>))]

[JsonSerializable(typeof(InspectParams))]
[JsonSerializable(typeof(IEnumerable<TreeNode>))]
[JsonSerializable(typeof(IReadOnlyCollection<EventDefinition>))]
[JsonSerializable(typeof(RoutedEventRaisedParams))]
[JsonSerializable(typeof(FiredRoutedEvent))]

// Application
[JsonSerializable(typeof(IReadOnlyCollection<AssetMetadata>))]
[JsonSerializable(typeof(OpenAssetRequest))]
[JsonSerializable(typeof(ResourceProviderMetadata))]
[JsonSerializable(typeof(ResourceFilter))]
[JsonSerializable(typeof(ResourcesRequest))]
[JsonSerializable(typeof(IReadOnlyCollection<ResourceEntry>))]
[JsonSerializable(typeof(LogEntryFilter))]
[JsonSerializable(typeof(LogEntry))]
[JsonSerializable(typeof(HotKeyRegistration))]
[JsonSerializable(typeof(RaisedHotKey))]
[JsonSerializable(typeof(XamlReloadRequest))]
[JsonSerializable(typeof(XamlReloadResult))]
[JsonSerializable(typeof(XamlReloadDiagnostic))]
[JsonSerializable(typeof(XamlReloadDiagnostic[]))]
[JsonSerializable(typeof(IReadOnlyList<XamlReloadDiagnostic>))]

// Profiler
[JsonSerializable(typeof(PerformanceMetricsRequest))]
[JsonSerializable(typeof(PerformanceMetricsFrame))]
[JsonSerializable(typeof(PerformanceMetricInstrument))]
[JsonSerializable(typeof(PerformanceActivityRequest))]
[JsonSerializable(typeof(PerformanceActivityFrame))]

// Debugger
[JsonSerializable(typeof(Breakpoint))]
[JsonSerializable(typeof(BreakpointPlacement))]
[JsonSerializable(typeof(PropertyBreakpointPlacement))]
[JsonSerializable(typeof(EventBreakpointPlacement))]
[JsonSerializable(typeof(BreakpointHit))]

// Composition
[JsonSerializable(typeof(CompositionSnapshotParameters))]
[JsonSerializable(typeof(CompositionVisualSnapshot))]

[JsonSerializable(typeof(InvalidateElementKind))]
[JsonSerializable(typeof(VisualCapabilities))]
[JsonSerializable(typeof(RendererDiagnostics))]
[JsonSerializable(typeof(InputEvent))]
[JsonSerializable(typeof(InputEventResponse))]

// Collections
[JsonSerializable(typeof(IEnumerable<string>))]

// IDE
[JsonSerializable(typeof(ToolConnectRequest))]
[JsonSerializable(typeof(ToolConnectionInfo))]
[JsonSerializable(typeof(TargetInfo))]
[JsonSerializable(typeof(TargetInfo[]))]
[JsonSerializable(typeof(XamlUpdateRequest))]
[JsonSerializable(typeof(XamlUpdateResponse))]
[JsonSerializable(typeof(XamlTargetResult))]
[JsonSerializable(typeof(XamlTargetResult[]))]
[JsonSerializable(typeof(XamlDiagnostic))]
[JsonSerializable(typeof(XamlDiagnostic[]))]
[JsonSerializable(typeof(AssetUpdateRequest))]
[JsonSerializable(typeof(AssetUpdateResponse))]
[JsonSerializable(typeof(AssetTargetResult))]
[JsonSerializable(typeof(AssetTargetResult[]))]
[JsonSerializable(typeof(ExternalToolEvent))]
[JsonSerializable(typeof(TargetConnectedEvent))]
[JsonSerializable(typeof(TargetDisconnectedEvent))]
[JsonSerializable(typeof(XamlDiagnosticsEvent))]
[JsonSerializable(typeof(TargetLogEvent))]
partial class DevToolsSourceGenerationContext : JsonSerializerContext;
