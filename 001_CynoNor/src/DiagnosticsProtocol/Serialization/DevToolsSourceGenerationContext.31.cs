using System.Text.Json.Serialization;
using System.Collections.Generic;
using System.Numerics;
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

[JsonSourceGenerationOptions(
    WriteIndented = false,
    UseStringEnumConverter = true,
    UnknownTypeHandling = JsonUnknownTypeHandling.JsonNode,
    MaxDepth = int.MaxValue,
    NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
    Converters = [
        typeof(MemberIdJsonConverter),
        typeof(Matrix4x4JsonConverter),
        typeof(JsonStringEnumConverter<InvalidateElementKind>)
    ]
)]
[JsonSerializable(typeof(System.Numerics.Matrix4x4))]
[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Target.TargetCapabilities))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Target.ProductInformation))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Target.PingPongMessage))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Runtime.PropertyFilter))]

[JsonSerializable(typeof(global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.TypeDefinition>))]

[JsonSerializable(typeof(global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.EventDefinition>))]

[JsonSerializable(typeof(global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyDefinition>))]

[JsonSerializable(typeof(global::System.Collections.Generic.IReadOnlyDictionary<global::CynoNor.DiagnosticsProtocol.Runtime.MemberId, global::CynoNor.DiagnosticsProtocol.Runtime.PropertyValue>))]

[JsonSerializable(typeof(global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.MemberId>))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Runtime.ImageOptions))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Visual.ExpressionDiagnostic))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnostic))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Tree.InspectEvent))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Tree.TreeId))]

[JsonSerializable(typeof(global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Tree.TreeInfo>))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesRequest))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Tree.ChildNodes))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesChanged))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Tree.NodeRequest))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Tree.RequestedNode))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Tree.NodeAttributes))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Tree.ElementsTreeSearchRequest))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Tree.ElementsTreeSearchResponse))]

[JsonSerializable(typeof(global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.TypeDefinition>))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Tree.InspectParams))]

[JsonSerializable(typeof(global::System.Collections.Generic.IEnumerable<global::CynoNor.DiagnosticsProtocol.Tree.TreeNode>))]

[JsonSerializable(typeof(global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.EventDefinition>))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Visual.RoutedEventRaisedParams))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Visual.FiredRoutedEvent))]

[JsonSerializable(typeof(global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata>))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Application.OpenAssetRequest))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Application.ResourceProviderMetadata))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Application.ResourceFilter))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Application.ResourcesRequest))]

[JsonSerializable(typeof(global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Application.ResourceEntry>))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Application.LogEntryFilter))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Application.LogEntry))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Application.HotKeyRegistration))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Application.RaisedHotKey))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Application.XamlReloadRequest))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Application.XamlReloadResult))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic[]))]

[JsonSerializable(typeof(global::System.Collections.Generic.IReadOnlyList<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic>))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsRequest))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsFrame))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricInstrument))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityRequest))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityFrame))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Debugger.Breakpoint))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointPlacement))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Debugger.PropertyBreakpointPlacement))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Debugger.EventBreakpointPlacement))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointHit))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Composition.CompositionSnapshotParameters))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Visual.InvalidateElementKind))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Visual.VisualCapabilities))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Visual.RendererDiagnostics))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Visual.InputEvent))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.Visual.InputEventResponse))]

[JsonSerializable(typeof(global::System.Collections.Generic.IEnumerable<global::System.String>))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.IDE.ToolConnectRequest))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.IDE.ToolConnectionInfo))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo[]))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.IDE.XamlUpdateRequest))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.IDE.XamlUpdateResponse))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.IDE.XamlTargetResult))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.IDE.XamlTargetResult[]))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.IDE.XamlDiagnostic))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.IDE.XamlDiagnostic[]))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateRequest))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateResponse))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.IDE.AssetTargetResult))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.IDE.AssetTargetResult[]))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.IDE.ExternalToolEvent))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.IDE.TargetConnectedEvent))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.IDE.TargetDisconnectedEvent))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.IDE.XamlDiagnosticsEvent))]

[JsonSerializable(typeof(global::CynoNor.DiagnosticsProtocol.IDE.TargetLogEvent))]
internal partial class DevToolsSourceGenerationContext : JsonSerializerContext
{
}
