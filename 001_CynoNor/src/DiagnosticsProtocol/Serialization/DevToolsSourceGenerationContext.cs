/*
 * Holds System.Text.Json type metadata so the diagnostics protocol messages can be serialized and
 * deserialized through a JsonSerializerContext instead of reflection. The internal partial class
 * derives from JsonSerializerContext and implements IJsonTypeInfoResolver. It can therefore be
 * passed to JsonSerializer overloads that take a context, or set on JsonSerializerOptions as the
 * resolver that answers GetTypeInfo for a requested Type. Every field is a JsonTypeInfo<T> for one
 * closed type: a protocol message, an enum or id it carries, a collection or dictionary shape it
 * uses, or a framework primitive. System.Text.Json keys metadata by exact type, so arrays, element
 * types, dictionary keys and values, and Nullable<T> forms each get their own field. Warnings
 * CS0162 and CS8776 are turned off here and turned back on after the closing brace, so the
 * suppression covers only this class.
 */
#pragma warning disable CS0162
#pragma warning disable CS8776
namespace CynoNor.DiagnosticsProtocol.Serialization
{
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Text.Json.SourceGeneration", "8.0.14.26413")]
  internal  partial class DevToolsSourceGenerationContext: global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
  {
    /// <summary>
    /// Each field caches the JsonTypeInfo for exactly one type. None has an initializer, so each
    /// starts as null until the class assigns it. Field names follow the type: the plain type name,
    /// an Array suffix for T[], a Nullable prefix for T?, and for generic interfaces the interface
    /// name followed by its type arguments, as in IReadOnlyDictionaryStringString. A new type needs
    /// a name that does not clash with these.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool> _Boolean;
    /// <summary>
    /// System.Text.Json's built-in handling writes byte[] as one Base64 string rather than a number
    /// array. For example, the three bytes 1, 2, 3 become "AQID". A null array is written as JSON
    /// null.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<byte[]> _ByteArray;
    /// <summary>
    /// Under default number handling, System.Text.Json rejects NaN and the infinities for double
    /// and float, because JSON has no literal for them. Passing such a value through this metadata
    /// fails unless the options allow named floating-point literals.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double> _Double;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<float> _Single;
    /// <summary>
    /// The Application group starts here. Several of these types also appear further down as
    /// collection elements or dictionary values, such as AssetMetadata inside
    /// IReadOnlyCollection&lt;AssetMetadata&gt;. The collection needs the element's metadata to
    /// handle each item, so the element field and the collection field go together.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata> _AssetMetadata;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.HotKeyRegistration> _HotKeyRegistration;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.LogEntry> _LogEntry;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.LogEntryFilter> _LogEntryFilter;
    /// <summary>
    /// LogEntryVerbosity is also the value type of IReadOnlyDictionary&lt;string,
    /// LogEntryVerbosity&gt;. Without a string enum converter in the options, System.Text.Json
    /// writes enum values as their underlying integers, so the same converter choice shapes both
    /// the standalone enum and every value in that dictionary.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity> _LogEntryVerbosity;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.OpenAssetRequest> _OpenAssetRequest;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.RaisedHotKey> _RaisedHotKey;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.ResourceEntry> _ResourceEntry;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.ResourceFilter> _ResourceFilter;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.ResourceProviderMetadata> _ResourceProviderMetadata;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.ResourceProviderType> _ResourceProviderType;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.ResourcesRequest> _ResourcesRequest;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic> _XamlReloadDiagnostic;
    /// <summary>
    /// XamlReloadDiagnostic[] has its own entry, separate from
    /// IReadOnlyList&lt;XamlReloadDiagnostic&gt; below. An array and a list interface are different
    /// types to System.Text.Json. A property declared with one shape cannot borrow the other's
    /// metadata.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic[]> _XamlReloadDiagnosticArray;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadRequest> _XamlReloadRequest;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadResult> _XamlReloadResult;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadSeverity> _XamlReloadSeverity;
    /// <summary>
    /// The Composition group covers snapshot parameters, a visual snapshot and its render info. The
    /// snapshot type is also used as the element of
    /// IReadOnlyCollection&lt;CompositionVisualSnapshot&gt; below.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Composition.CompositionSnapshotParameters> _CompositionSnapshotParameters;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot> _CompositionVisualSnapshot;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshotRenderInfo> _CompositionVisualSnapshotRenderInfo;
    /// <summary>
    /// The Debugger group lists BreakpointPlacement next to EventBreakpointPlacement and
    /// PropertyBreakpointPlacement as separate entries. System.Text.Json chooses metadata from the
    /// declared type of a property or call unless polymorphic handling is configured. A value
    /// declared as one of these types is written with that type's members only.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Debugger.Breakpoint> _Breakpoint;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointCriteriaKind> _BreakpointCriteriaKind;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointHit> _BreakpointHit;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointPlacement> _BreakpointPlacement;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Debugger.EventBreakpointPlacement> _EventBreakpointPlacement;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Debugger.PropertyBreakpointPlacement> _PropertyBreakpointPlacement;
    /// <summary>
    /// The IDE group pairs several types with array forms: AssetTargetResult, TargetInfo,
    /// XamlDiagnostic and XamlTargetResult. Each array's metadata handles its items through the
    /// element entry next to it, so changing either type changes the array's JSON as well.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.AssetTargetResult> _AssetTargetResult;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.AssetTargetResult[]> _AssetTargetResultArray;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateRequest> _AssetUpdateRequest;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateResponse> _AssetUpdateResponse;
    /// <summary>
    /// DiagnosticSeverity here, LogLevel below and XamlReloadSeverity above are three distinct
    /// enums with three distinct metadata entries. A value of one is never read or written through
    /// another's entry, even when their members look alike.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.DiagnosticSeverity> _DiagnosticSeverity;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.ExternalToolEvent> _ExternalToolEvent;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.LogLevel> _LogLevel;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetConnectedEvent> _TargetConnectedEvent;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetDisconnectedEvent> _TargetDisconnectedEvent;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo> _TargetInfo;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo[]> _TargetInfoArray;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetLogEvent> _TargetLogEvent;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.ToolConnectionInfo> _ToolConnectionInfo;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.ToolConnectRequest> _ToolConnectRequest;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.XamlDiagnostic> _XamlDiagnostic;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.XamlDiagnostic[]> _XamlDiagnosticArray;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.XamlDiagnosticsEvent> _XamlDiagnosticsEvent;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.XamlTargetResult> _XamlTargetResult;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.XamlTargetResult[]> _XamlTargetResultArray;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.XamlUpdateRequest> _XamlUpdateRequest;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.XamlUpdateResponse> _XamlUpdateResponse;
    /// <summary>
    /// The Profiler group holds activity frames with their items and types, and metrics frames with
    /// their instruments and values. PerformanceActivityFrameItem, PerformanceActivityType and
    /// PerformanceMetricValue also appear below inside IReadOnlyCollection or IReadOnlyList shapes.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityFrame> _PerformanceActivityFrame;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityFrameItem> _PerformanceActivityFrameItem;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityRequest> _PerformanceActivityRequest;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityType> _PerformanceActivityType;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricInstrument> _PerformanceMetricInstrument;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricInstrumentType> _PerformanceMetricInstrumentType;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsFrame> _PerformanceMetricsFrame;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsRequest> _PerformanceMetricsRequest;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricValue> _PerformanceMetricValue;
    /// <summary>
    /// The Runtime group lists ArrayValueVariant, ExceptionValueVariant, NullValueVariant,
    /// ObjectValueVariant, TypeValueVariant and UnsetValueVariant as separate entries from
    /// ValueVariant. IReadOnlyList&lt;ValueVariant&gt; and IReadOnlyDictionary&lt;string,
    /// ValueVariant&gt; below are declared with ValueVariant as their element, so their items go
    /// through ValueVariant's metadata unless polymorphic handling is configured for it.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.ArrayValueVariant> _ArrayValueVariant;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.EventDefinition> _EventDefinition;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.ExceptionValueVariant> _ExceptionValueVariant;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.ImageOptions> _ImageOptions;
    /// <summary>
    /// MemberId is also the key type of two dictionaries below. JSON object keys are always
    /// strings, so System.Text.Json can only write such a dictionary if the converter for MemberId
    /// supports reading and writing it as a property name.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.MemberId> _MemberId;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.NullValueVariant> _NullValueVariant;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.ObjectValueVariant> _ObjectValueVariant;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyDefinition> _PropertyDefinition;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorCategory> _PropertyEditorCategory;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyEditorInfo> _PropertyEditorInfo;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyFilter> _PropertyFilter;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyReference> _PropertyReference;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyValue> _PropertyValue;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyValueSource> _PropertyValueSource;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.RemoteException> _RemoteException;
    /// <summary>
    /// RuntimeObjectId and RuntimeObjectId? need separate metadata because
    /// Nullable&lt;RuntimeObjectId&gt; is a distinct type. The nullable entry writes JSON null when
    /// there is no value, and otherwise delegates to the underlying struct's handling.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId> _RuntimeObjectId;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId?> _NullableRuntimeObjectId;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectReference> _RuntimeObjectReference;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.TypeDefinition> _TypeDefinition;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.TypeId> _TypeId;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference> _TypeReference;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.TypeValueVariant> _TypeValueVariant;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.UnsetValueVariant> _UnsetValueVariant;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant> _ValueVariant;
    /// <summary>
    /// The Target group covers the process, framework, entry assembly, diagnostic library and
    /// product information, plus capabilities and a ping-pong message.
    /// SupportedFrameworkCompatibility is also the value type of IReadOnlyDictionary&lt;string,
    /// SupportedFrameworkCompatibility&gt; below.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.DiagnosticLibraryInformation> _DiagnosticLibraryInformation;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.EntryAssemblyInformation> _EntryAssemblyInformation;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.FrameworkInformation> _FrameworkInformation;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.PingPongMessage> _PingPongMessage;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.ProcessInformation> _ProcessInformation;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.ProductInformation> _ProductInformation;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility> _SupportedFrameworkCompatibility;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.TargetCapabilities> _TargetCapabilities;
    /// <summary>
    /// The Tree group covers node, child and search requests and responses, tree ids and info, and
    /// inspection and highlight settings. TreeNode is used directly and again inside both
    /// IEnumerable&lt;TreeNode&gt; and IReadOnlyList&lt;TreeNode&gt;, which need their own entries
    /// below.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.ChildNodes> _ChildNodes;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesChanged> _ChildNodesChanged;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesRequest> _ChildNodesRequest;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.ElementsTreeSearchRequest> _ElementsTreeSearchRequest;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.ElementsTreeSearchResponse> _ElementsTreeSearchResponse;
    /// <summary>
    /// SearchItem is nested inside ElementsTreeSearchResponse, but its field is named only
    /// _SearchItem, without the outer type. A second type named SearchItem added to this class
    /// would need a different field name to compile.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.ElementsTreeSearchResponse.SearchItem> _SearchItem;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.ElementTreeKind> _ElementTreeKind;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig> _HighlightConfig;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.InspectEvent> _InspectEvent;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.InspectEventMode> _InspectEventMode;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.InspectParams> _InspectParams;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.NodeAttributes> _NodeAttributes;
    /// <summary>
    /// NodeId? is the Nullable&lt;NodeId&gt; form and gets its own metadata, separate from NodeId.
    /// A property of type NodeId? reads JSON null as no value, while a plain NodeId property cannot
    /// hold null.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.NodeId> _NodeId;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.NodeId?> _NullableNodeId;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.NodeRequest> _NodeRequest;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.RequestedNode> _RequestedNode;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.TreeId> _TreeId;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.TreeInfo> _TreeInfo;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.TreeNode> _TreeNode;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.TreeSearchDirection> _TreeSearchDirection;
    /// <summary>
    /// The Visual group has several binding diagnostic types: indexed, multi, resource, templated
    /// and unknown, each with its own entry beside BindingDiagnostic. As with the value variants, a
    /// value declared as BindingDiagnostic is written through BindingDiagnostic's metadata unless
    /// polymorphic handling is configured.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.BindingDiagnostic> _BindingDiagnostic;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.ExpressionDiagnostic> _ExpressionDiagnostic;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.ExpressionValidation> _ExpressionValidation;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.FiredRoutedEvent> _FiredRoutedEvent;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.IndexedBindingDiagnostic> _IndexedBindingDiagnostic;
    /// <summary>
    /// InputEvent is followed by separate entries for key down and up, pointer moved, pressed and
    /// released, scroll and text input events, plus the button and modifier enums and the response.
    /// Each concrete event is read and written with the members of its own declared type.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.InputEvent> _InputEvent;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.InputEventButton> _InputEventButton;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.InputEventModifiers> _InputEventModifiers;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.InputEventResponse> _InputEventResponse;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.InvalidateElementKind> _InvalidateElementKind;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.KeyInputDownEvent> _KeyInputDownEvent;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.KeyInputUpEvent> _KeyInputUpEvent;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.MultiBindingDiagnostic> _MultiBindingDiagnostic;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.PointerMovedInputEvent> _PointerMovedInputEvent;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.PointerPressedInputEvent> _PointerPressedInputEvent;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.PointerReleasedInputEvent> _PointerReleasedInputEvent;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.PositionRelativity> _PositionRelativity;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.RendererDebugOverlays> _RendererDebugOverlays;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.RendererDiagnostics> _RendererDiagnostics;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.ResourceBindingDiagnostic> _ResourceBindingDiagnostic;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.RoutedEventChainLink> _RoutedEventChainLink;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.RoutedEventRaisedParams> _RoutedEventRaisedParams;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.ScrollInputEvent> _ScrollInputEvent;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.TemplatedBindingDiagnostic> _TemplatedBindingDiagnostic;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.TextInputInputEvent> _TextInputInputEvent;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.UnknownBindingDiagnostic> _UnknownBindingDiagnostic;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnostic> _ValueStoreDiagnostic;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticFrame> _ValueStoreDiagnosticFrame;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticFrameType> _ValueStoreDiagnosticFrameType;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticSetter> _ValueStoreDiagnosticSetter;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.VisualCapabilities> _VisualCapabilities;
    /// <summary>
    /// For read-only interface types such as IEnumerable&lt;T&gt;, IReadOnlyCollection&lt;T&gt; and
    /// IReadOnlyList&lt;T&gt;, System.Text.Json fills a concrete list when deserializing, and
    /// IReadOnlyDictionary&lt;TKey, TValue&gt; gets a concrete dictionary. On serialization it
    /// enumerates whatever instance it is given. Each element type needs its own entry.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IEnumerable<global::CynoNor.DiagnosticsProtocol.Tree.TreeNode>> _IEnumerableTreeNode;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IEnumerable<string>> _IEnumerableString;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata>> _IReadOnlyCollectionAssetMetadata;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Application.ResourceEntry>> _IReadOnlyCollectionResourceEntry;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot>> _IReadOnlyCollectionCompositionVisualSnapshot;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityFrameItem>> _IReadOnlyCollectionPerformanceActivityFrameItem;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceActivityType>> _IReadOnlyCollectionPerformanceActivityType;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.EventDefinition>> _IReadOnlyCollectionEventDefinition;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.MemberId>> _IReadOnlyCollectionMemberId;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.ObjectValueVariant>> _IReadOnlyCollectionObjectValueVariant;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyDefinition>> _IReadOnlyCollectionPropertyDefinition;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.RemoteException>> _IReadOnlyCollectionRemoteException;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Runtime.TypeDefinition>> _IReadOnlyCollectionTypeDefinition;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Tree.TreeInfo>> _IReadOnlyCollectionTreeInfo;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Visual.ExpressionDiagnostic>> _IReadOnlyCollectionExpressionDiagnostic;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Visual.RoutedEventChainLink>> _IReadOnlyCollectionRoutedEventChainLink;
    /// <summary>
    /// Both MemberId-keyed dictionaries write one JSON property per entry, with the key turned into
    /// a property name. This only works if the MemberId converter supports property names. If two
    /// keys produce the same name, the JSON holds a duplicate property, and reading it back keeps
    /// only one of them.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<global::CynoNor.DiagnosticsProtocol.Runtime.MemberId, global::CynoNor.DiagnosticsProtocol.Runtime.PropertyValue>> _IReadOnlyDictionaryMemberIdPropertyValue;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<global::CynoNor.DiagnosticsProtocol.Runtime.MemberId, global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticSetter>> _IReadOnlyDictionaryMemberIdValueStoreDiagnosticSetter;
    /// <summary>
    /// Integer dictionary keys are written as property-name strings and parsed back to int on read.
    /// For example, an entry with key 3 is written as "3": followed by the SearchItem object. A
    /// property name that does not parse as an int fails deserialization.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<int, global::CynoNor.DiagnosticsProtocol.Tree.ElementsTreeSearchResponse.SearchItem>> _IReadOnlyDictionaryInt32SearchItem;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Application.LogEntryVerbosity>> _IReadOnlyDictionaryStringLogEntryVerbosity;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Application.ResourceProviderMetadata>> _IReadOnlyDictionaryStringResourceProviderMetadata;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant>> _IReadOnlyDictionaryStringValueVariant;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility>> _IReadOnlyDictionaryStringSupportedFrameworkCompatibility;
    /// <summary>
    /// The values of this dictionary are IReadOnlyList&lt;string&gt;, handled through the
    /// _IReadOnlyListString entry further down. A JSON object whose properties are string arrays
    /// reads into a dictionary of lists, with one entry per property name.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<string>>> _IReadOnlyDictionaryStringIReadOnlyListString;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, string>> _IReadOnlyDictionaryStringString;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::CynoNor.DiagnosticsProtocol.Application.ResourceProviderMetadata>> _IReadOnlyListResourceProviderMetadata;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic>> _IReadOnlyListXamlReloadDiagnostic;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricValue>> _IReadOnlyListPerformanceMetricValue;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::CynoNor.DiagnosticsProtocol.Runtime.TypeId>> _IReadOnlyListTypeId;
    /// <summary>
    /// IEnumerable&lt;TypeId&gt; is a different type from IReadOnlyList&lt;TypeId&gt; just above,
    /// so it has its own metadata. Both produce a JSON array of TypeId values. Which one applies
    /// depends only on the declared type of the property or call.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IEnumerable<global::CynoNor.DiagnosticsProtocol.Runtime.TypeId>> _IEnumerableTypeId;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant>> _IReadOnlyListValueVariant;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::CynoNor.DiagnosticsProtocol.Tree.TreeNode>> _IReadOnlyListTreeNode;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticFrame>> _IReadOnlyListValueStoreDiagnosticFrame;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<string>> _IReadOnlyListString;
    /// <summary>
    /// System.Text.Json's built-in handling writes DateTime and DateTimeOffset as ISO 8601 strings,
    /// and DateTimeOffset keeps its offset. The DateTime? entry also accepts JSON null for a
    /// missing value, which the plain DateTime entry rejects.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.DateTime> _DateTime;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.DateTime?> _NullableDateTime;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.DateTimeOffset> _DateTimeOffset;
    /// <summary>
    /// Matrix4x4 and Vector3 expose their components as public fields. System.Text.Json includes
    /// fields only when the options or attributes ask for them. Whether these components reach the
    /// JSON depends on that setting rather than on these entries alone.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Numerics.Matrix4x4> _Matrix4x4;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Numerics.Vector3> _Vector3;
    /// <summary>
    /// JsonNode and JsonArray carry arbitrary JSON through unchanged, as a DOM tree rather than a
    /// fixed shape. Any valid JSON value can pass through a JsonNode. JsonArray accepts only a JSON
    /// array at its position.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Text.Json.Nodes.JsonArray> _JsonArray;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Text.Json.Nodes.JsonNode> _JsonNode;
    /// <summary>
    /// System.Text.Json's built-in TimeSpan handling writes the constant "c" format string. For
    /// example, 90 seconds becomes "00:01:30" and one day plus two hours becomes "1.02:00:00".
    /// TimeSpan? also accepts JSON null.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.TimeSpan> _TimeSpan;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.TimeSpan?> _NullableTimeSpan;
    /// <summary>
    /// Version is written as its dotted string and parsed back from that string. For example, a
    /// version of 1.2 round-trips as "1.2", and a string that cannot be parsed as a version fails
    /// deserialization.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Version> _Version;
    /// <summary>
    /// int and long read JSON numbers only within their ranges. A number that does not fit, or one
    /// with a fractional part such as 1.5, fails deserialization. The int? and long? entries add
    /// JSON null as the empty value.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<int> _Int32;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<int?> _NullableInt32;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<long> _Int64;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<long?> _NullableInt64;
    /// <summary>
    /// string, string[] and the string collection shapes above are separate entries that share
    /// element handling. string[] and IReadOnlyList&lt;string&gt; both appear as JSON arrays of
    /// strings, and a null string is written as JSON null.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<string> _String;
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<string[]> _StringArray;
    /// <summary>
    /// uint accepts only non-negative JSON integers up to 4294967295. For example, -1 or 4294967296
    /// in the input fails deserialization instead of wrapping around.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<uint> _UInt32;
  }
}
#pragma warning restore CS0162
#pragma warning restore CS8776
