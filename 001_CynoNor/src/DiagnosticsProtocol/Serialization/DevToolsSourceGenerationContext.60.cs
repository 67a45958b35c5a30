using System.Collections.Generic;
using System.Numerics;
using System.Text.Json.Serialization;
using CynoNor.DiagnosticsProtocol.Application;
using CynoNor.DiagnosticsProtocol.Composition;
using CynoNor.DiagnosticsProtocol.IDE;
using CynoNor.DiagnosticsProtocol.Profiler;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Target;
using CynoNor.DiagnosticsProtocol.Tree;
using CynoNor.DiagnosticsProtocol.Visual;

namespace CynoNor.DiagnosticsProtocol.Serialization;

[JsonSourceGenerationOptions(
    WriteIndented = false,
    UseStringEnumConverter = true,
    UnknownTypeHandling = JsonUnknownTypeHandling.JsonNode,
    MaxDepth = int.MaxValue,
    NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
    Converters = new[] { typeof(MemberIdJsonConverter), typeof(Matrix4x4JsonConverter), typeof(JsonStringEnumConverter<InvalidateElementKind>) })]
[JsonSerializable(typeof(Matrix4x4))]
[JsonSerializable(typeof(TargetCapabilities))]
[JsonSerializable(typeof(ProductInformation))]
[JsonSerializable(typeof(PingPongMessage))]
[JsonSerializable(typeof(PropertyFilter))]
[JsonSerializable(typeof(IReadOnlyCollection<Runtime.TypeDefinition>))]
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
[JsonSerializable(typeof(IReadOnlyCollection<Tree.TreeInfo>))]
[JsonSerializable(typeof(ChildNodesRequest))]
[JsonSerializable(typeof(ChildNodes))]
[JsonSerializable(typeof(ChildNodesChanged))]
[JsonSerializable(typeof(NodeRequest))]
[JsonSerializable(typeof(RequestedNode))]
[JsonSerializable(typeof(NodeAttributes))]
[JsonSerializable(typeof(ElementsTreeSearchRequest))]
[JsonSerializable(typeof(ElementsTreeSearchResponse))]
[JsonSerializable(typeof(IReadOnlyCollection<Runtime.TypeDefinition>))]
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
[JsonSerializable(typeof(Debugger.Breakpoint))]
[JsonSerializable(typeof(Debugger.BreakpointPlacement))]
[JsonSerializable(typeof(Debugger.PropertyBreakpointPlacement))]
[JsonSerializable(typeof(Debugger.EventBreakpointPlacement))]
[JsonSerializable(typeof(Debugger.BreakpointHit))]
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
internal partial class DevToolsSourceGenerationContext : JsonSerializerContext
{
}
