using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Text.Json;
using System.Text.Json.Serialization;
using CynoNor.DiagnosticsProtocol.Application;
using CynoNor.DiagnosticsProtocol.Debugger;
using CynoNor.DiagnosticsProtocol.Composition;
using CynoNor.DiagnosticsProtocol.IDE;
using CynoNor.DiagnosticsProtocol.Profiler;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Tree;
using CynoNor.DiagnosticsProtocol.Visual;
using CynoNor.DiagnosticsProtocol.Target;

namespace CynoNor.DiagnosticsProtocol.Serialization;

/// <summary>
/// All types are deliberately gathered in one JsonSerializerContext for performances, binary-size and dependency reasons,
/// see: https://github.com/dotnet/runtime/blob/main/src/libraries/System.Text.Json/gen/JsonSourceGenerator.Parser.cs
/// </summary>
[JsonSourceGenerationOptions(
    WriteIndented = false,
    UseStringEnumConverter = true,
    UnknownTypeHandling = JsonUnknownTypeHandling.JsonNode,
    MaxDepth = int.MaxValue,
    NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
    Converters = [typeof(MemberIdJsonConverter), typeof(Matrix4x4JsonConverter), typeof(JsonStringEnumConverter<InvalidateElementKind>)])]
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
// ElementTree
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
// Inspect
[JsonSerializable(typeof(IReadOnlyCollection<TypeDefinition>))]
[JsonSerializable(typeof(InspectParams))]
[JsonSerializable(typeof(IEnumerable<TreeNode>))]
[JsonSerializable(typeof(IEnumerable<TypeId>))]
[JsonSerializable(typeof(IReadOnlyCollection<EventDefinition>))]
// Events
[JsonSerializable(typeof(RoutedEventRaisedParams))]
[JsonSerializable(typeof(FiredRoutedEvent))]
// Assets
[JsonSerializable(typeof(IReadOnlyCollection<AssetMetadata>))]
[JsonSerializable(typeof(OpenAssetRequest))]
// Resources
[JsonSerializable(typeof(ResourceProviderMetadata))]
[JsonSerializable(typeof(ResourceFilter))]
[JsonSerializable(typeof(ResourcesRequest))]
[JsonSerializable(typeof(IReadOnlyCollection<ResourceEntry>))]
// Logging
[JsonSerializable(typeof(LogEntryFilter))]
[JsonSerializable(typeof(LogEntry))]
// HotKeys
[JsonSerializable(typeof(HotKeyRegistration))]
[JsonSerializable(typeof(RaisedHotKey))]
// XAML Hot Reload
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
// Composition Visualizer
[JsonSerializable(typeof(CompositionSnapshotParameters))]
[JsonSerializable(typeof(CompositionVisualSnapshot))]
// Visual Diagnostics
[JsonSerializable(typeof(InvalidateElementKind))]
[JsonSerializable(typeof(VisualCapabilities))]
[JsonSerializable(typeof(RendererDiagnostics))]
// Input Simulation
[JsonSerializable(typeof(InputEvent))]
[JsonSerializable(typeof(InputEventResponse))]
// IDE Protocol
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
[SuppressMessage("Usage", "SYSLIB0020:JsonSourceGenerationOptions.UseStringEnumConverter is obsolete", Justification = "Want to use a native converter where possible")]
partial class DevToolsSourceGenerationContext : JsonSerializerContext;
