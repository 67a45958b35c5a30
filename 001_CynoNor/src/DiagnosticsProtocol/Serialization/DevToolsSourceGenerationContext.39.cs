using CynoNor.DiagnosticsProtocol.Application;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Target;
using CynoNor.DiagnosticsProtocol.Tree;
using CynoNor.DiagnosticsProtocol.Visual;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Matrix4x4 = System.Numerics.Matrix4x4;

// ReSharper disable RedundantNameQualifier
namespace CynoNor.DiagnosticsProtocol.Serialization
{
    /// <summary>
    /// Source generator context
    /// </summary>
    /// <remarks>
    /// Source generated serializer context. The main purpose was to avoid using JsonIncludeAttribute,
    /// because it does not work on matrix
    /// </remarks>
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
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsRequest))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsFrame))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricInstrument))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityRequest))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityFrame))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.Debugger.Breakpoint))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.Debugger.BreakpointPlacement))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.Debugger.PropertyBreakpointPlacement))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.Debugger.EventBreakpointPlacement))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.Debugger.BreakpointHit))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.Composition.CompositionSnapshotParameters))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot))]
    [JsonSerializable(typeof(InvalidateElementKind))]
    [JsonSerializable(typeof(VisualCapabilities))]
    [JsonSerializable(typeof(RendererDiagnostics))]
    [JsonSerializable(typeof(InputEvent))]
    [JsonSerializable(typeof(InputEventResponse))]
    [JsonSerializable(typeof(IEnumerable<string>))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.IDE.ToolConnectRequest))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.IDE.ToolConnectionInfo))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.IDE.TargetInfo))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.IDE.TargetInfo[]))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.IDE.XamlUpdateRequest))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.IDE.XamlUpdateResponse))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.IDE.XamlTargetResult))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.IDE.XamlTargetResult[]))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.IDE.XamlDiagnostic))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.IDE.XamlDiagnostic[]))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.IDE.AssetUpdateRequest))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.IDE.AssetUpdateResponse))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.IDE.AssetTargetResult))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.IDE.AssetTargetResult[]))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.IDE.ExternalToolEvent))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.IDE.TargetConnectedEvent))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.IDE.TargetDisconnectedEvent))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.IDE.XamlDiagnosticsEvent))]
    [JsonSerializable(typeof(CynoNor.DiagnosticsProtocol.IDE.TargetLogEvent))]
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
    internal partial class DevToolsSourceGenerationContext : JsonSerializerContext
    {
    }
}
