/*
 * Builds System.Text.Json metadata for a tree of composition visual snapshots, where each node
 * carries its child nodes and a render info holding a bitmap, width, height and a 4x4 transform.
 * Each Create_ method first asks TryGetTypeInfoForRuntimeCustomConverter for type info. Only when
 * that reports none does it assemble object metadata from a property initializer, a
 * constructor-parameter initializer and a direct serialize handler. Because both types expose
 * init-only properties, reading fills an argument array whose positions come from the
 * CtorParamInit methods. Writing skips that metadata and emits JSON straight through the serialize
 * handlers.
 */
namespace CynoNor.DiagnosticsProtocol.Serialization;

internal partial class DevToolsSourceGenerationContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
{
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot> Create_CompositionVisualSnapshot(global::System.Text.Json.JsonSerializerOptions options)
    {
        // When this returns true, the out value is used as is and none of the object metadata
        // below is built.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot> jsonTypeInfo))
        {
            // ObjectCreator is null and the parameterized creator is set, so deserialization
            // always builds the snapshot from an argument array. For example, args[0] becomes
            // Children and args[1] becomes RenderInfo, matching positions 0 and 1 in
            // CompositionVisualSnapshotCtorParamInit.
            global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot> objectInfo = new()
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot() { Children = (global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot>)args[0], RenderInfo = (global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshotRenderInfo)args[1] },
                PropertyMetadataInitializer = _ => CompositionVisualSnapshotPropInit(options),
                ConstructorParameterMetadataInitializer = CompositionVisualSnapshotCtorParamInit,
                SerializeHandler = CompositionVisualSnapshotSerializeHandler
            };

            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot>(options, objectInfo);
            // Keeps the default number handling for the type, so no quoted-number reading or
            // writing is switched on here.
            jsonTypeInfo.NumberHandling = default;
        }

        // This runs on both branches, so type info obtained through the runtime-converter path is
        // also tagged with this context as its originating resolver.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
    /// <summary>
    /// Builds one JsonPropertyInfo per serialized property, in the order Children then RenderInfo.
    /// That order matches how the serialize handler writes them.
    /// </summary>
    private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] CompositionVisualSnapshotPropInit(global::System.Text.Json.JsonSerializerOptions options)
    {
        // The length of 2 must equal the number of properties filled below, or a null slot would
        // be returned.
        var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[2];

        // The setter throws because Children is init-only. Incoming values reach the object
        // through the constructor arguments, never through this setter.
        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot>> info0 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot),
            Converter = null,
            Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot)obj).Children,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = default,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "Children",
            JsonPropertyName = null
        };
        // Slot 0 holds Children, the collection that makes the snapshot recursive, since each
        // child is itself a CompositionVisualSnapshot.
        properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot>>(options, info0);

        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshotRenderInfo> info1 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot),
            Converter = null,
            Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot)obj).RenderInfo,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = default,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "RenderInfo",
            JsonPropertyName = null
        };
        // Slot 1 holds RenderInfo, whose own metadata comes from
        // Create_CompositionVisualSnapshotRenderInfo.
        properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshotRenderInfo>(options, info1);

        return properties;
    }
    
    /// <summary>
    /// Writes the object directly as {"Children": ..., "RenderInfo": ...}, always in that order,
    /// and delegates each value to the handler for its type.
    /// </summary>
    private void CompositionVisualSnapshotSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot value)
    {
        // A null snapshot, including a null entry inside a Children collection, becomes a JSON
        // null instead of an object.
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }
        
        writer.WriteStartObject();
        
        writer.WritePropertyName(PropName_Children);
        // The collection handler serializes each child, so a deep tree leads to recursion through
        // this method once per level.
        this.IReadOnlyCollectionCompositionVisualSnapshotSerializeHandler(writer, value.Children);
        
        writer.WritePropertyName(PropName_RenderInfo);
        this.CompositionVisualSnapshotRenderInfoSerializeHandler(writer, value.RenderInfo);
        
        writer.WriteEndObject();
    }
            
    /// <summary>
    /// The names must match the property names so that incoming JSON properties bind to the right
    /// argument slot. The positions must match the indices that the creator reads from args.
    /// </summary>
    private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] CompositionVisualSnapshotCtorParamInit()
    {
        return [
            new()
            {
                Name = "Children",
                ParameterType = typeof(global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshot>),
                Position = 0,
            },
            new()
            {
                Name = "RenderInfo",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshotRenderInfo),
                Position = 1,
            },
        ];
    }
    /// <summary>
    /// Exposes the render-info metadata to other code in this context, including the serialize call
    /// made for each snapshot's RenderInfo.
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshotRenderInfo> CompositionVisualSnapshotRenderInfo
    {
        // The lookup happens on first access and is cached in the backing field through ??=, so
        // later reads skip Options.GetTypeInfo. If two threads race, each may do the lookup, and
        // the last assignment wins.
        get => _CompositionVisualSnapshotRenderInfo ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshotRenderInfo>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshotRenderInfo));
    }

    /// <summary>
    /// Follows the same pattern as Create_CompositionVisualSnapshot, applied to the four
    /// render-info members.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshotRenderInfo> Create_CompositionVisualSnapshotRenderInfo(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshotRenderInfo>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshotRenderInfo> jsonTypeInfo))
        {
            // The creator reads args[0] as the byte[] Bitmap, args[1] and args[2] as float Width
            // and Height, and args[3] as a System.Numerics.Matrix4x4 Transform. Those casts only
            // succeed when CompositionVisualSnapshotRenderInfoCtorParamInit declares matching
            // types at positions 0 through 3.
            global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshotRenderInfo> objectInfo = new()
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshotRenderInfo() { Bitmap = (byte[])args[0], Width = (float)args[1], Height = (float)args[2], Transform = (global::System.Numerics.Matrix4x4)args[3] },
                PropertyMetadataInitializer = _ => CompositionVisualSnapshotRenderInfoPropInit(options),
                ConstructorParameterMetadataInitializer = CompositionVisualSnapshotRenderInfoCtorParamInit,
                SerializeHandler = CompositionVisualSnapshotRenderInfoSerializeHandler
            };

            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Composition.CompositionVisualSnapshotRenderInfo>(options, objectInfo);
            jsonTypeInfo.NumberHandling = default;
        }

        // Marks this context as the resolver that produced the render-info metadata, whichever
        // branch supplied it.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
}
