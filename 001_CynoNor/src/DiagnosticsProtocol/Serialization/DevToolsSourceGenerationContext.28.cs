using System.Collections.Generic;
using System.Numerics;
using System.Text.Json.Serialization;
using CynoNor.DiagnosticsProtocol.Application;
using CynoNor.DiagnosticsProtocol.Composition;
using CynoNor.DiagnosticsProtocol.Debugger;
using CynoNor.DiagnosticsProtocol.IDE;
using CynoNor.DiagnosticsProtocol.Profiler;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Target;
using CynoNor.DiagnosticsProtocol.Tree;
using CynoNor.DiagnosticsProtocol.Visual;

namespace CynoNor.DiagnosticsProtocol.Serialization;

// Source-generated System.Text.Json context for the diagnostics protocol. A message type not
// listed here cannot go through this context, so each new message shape, and each distinct
// collection shape such as an array versus IReadOnlyList of the same element, needs its own
// attribute. The options below apply to every listed type: output is compact, enums are written as
// names rather than numbers, members typed as object come back as loose JSON nodes, nesting depth
// is unlimited so deep element trees do not fail, and NaN or Infinity are accepted as named
// literals so float values that are not finite can round-trip. MemberId and Matrix4x4 go through
// custom converters, and InvalidateElementKind has its own string enum converter.
[JsonSerializable(typeof(Matrix4x4))]

[JsonSerializable(typeof(TargetCapabilities))]
[JsonSerializable(typeof(ProductInformation))]
[JsonSerializable(typeof(PingPongMessage))]

[JsonSerializable(typeof(PropertyFilter))]
[JsonSerializable(typeof(IReadOnlyCollection<TypeDefinition>))]
[JsonSerializable(typeof(IReadOnlyCollection<EventDefinition>))]
[JsonSerializable(typeof(IReadOnlyCollection<PropertyDefinition>))]
[JsonSerializable(typeof(IReadOnlyDictionary<MemberId, PropertyValue>))]
[JsonSerializable(typeof(IReadOnlyCollection<MemberId>))]
[JsonSerializable(typeof(ImageOptions))]
[JsonSerializable(typeof(ExpressionDiagnostic))]
[JsonSerializable(typeof(ValueStoreDiagnostic))]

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

[JsonSerializable(typeof(PerformanceMetricsRequest))]
[JsonSerializable(typeof(PerformanceMetricsFrame))]
[JsonSerializable(typeof(PerformanceMetricInstrument))]
[JsonSerializable(typeof(PerformanceActivityRequest))]
[JsonSerializable(typeof(PerformanceActivityFrame))]

[JsonSerializable(typeof(Breakpoint))]
[JsonSerializable(typeof(BreakpointPlacement))]
[JsonSerializable(typeof(PropertyBreakpointPlacement))]
[JsonSerializable(typeof(EventBreakpointPlacement))]
[JsonSerializable(typeof(BreakpointHit))]
[JsonSerializable(typeof(CompositionSnapshotParameters))]
[JsonSerializable(typeof(CompositionVisualSnapshot))]
[JsonSerializable(typeof(InvalidateElementKind))]
[JsonSerializable(typeof(VisualCapabilities))]
[JsonSerializable(typeof(RendererDiagnostics))]
[JsonSerializable(typeof(InputEvent))]
[JsonSerializable(typeof(InputEventResponse))]
[JsonSerializable(typeof(IEnumerable<string>))]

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

[JsonSourceGenerationOptions(WriteIndented = false, UseStringEnumConverter = true, UnknownTypeHandling = JsonUnknownTypeHandling.JsonNode, MaxDepth = int.MaxValue, NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals, Converters = [typeof(MemberIdJsonConverter), typeof(Matrix4x4JsonConverter), typeof(JsonStringEnumConverter<InvalidateElementKind>)])]
internal partial class DevToolsSourceGenerationContext : JsonSerializerContext;
