/*
 * Supplies System.Text.Json source-generated metadata for two protocol types: a render snapshot
 * carrying a bitmap, a size and a 4×4 transform, and a debugger breakpoint made of three flags, a
 * hit count and a criteria kind. Property arrays describe each type for the metadata-driven path,
 * and every setter throws, so values can only be set through constructor-parameter binding and the
 * object creator. The snapshot also has a hand-written fast-path writer, which must emit the same
 * property names as its metadata. The Breakpoint accessor builds its type info lazily through the
 * context's options, which end up in Create_Breakpoint.
 */
namespace CynoNor.DiagnosticsProtocol.Serialization;

using System.Numerics;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using CynoNor.DiagnosticsProtocol.Composition;
using CynoNor.DiagnosticsProtocol.Debugger;

internal partial class DevToolsSourceGenerationContext : JsonSerializerContext
{
    /// <summary>
    /// Cached accessor: the first read asks Options.GetTypeInfo to resolve the type and stores the
    /// result in _Breakpoint, and later reads return that cached instance. The cast assumes the
    /// resolver returns the generic JsonTypeInfo for Breakpoint.
    /// </summary>
    public JsonTypeInfo<Breakpoint> Breakpoint
    {
        get => _Breakpoint ?? (_Breakpoint = (JsonTypeInfo<Breakpoint>)Options.GetTypeInfo(typeof(Breakpoint)));
    }

    /// <summary>
    /// Builds the four property descriptors for the snapshot, in the same order as its constructor
    /// parameters and its fast-path writer: Bitmap, Width, Height, Transform. The setters throw
    /// because the properties are init-only, so reading JSON has to fill them through constructor
    /// arguments instead.
    /// </summary>
    private static JsonPropertyInfo[] CompositionVisualSnapshotRenderInfoPropInit(JsonSerializerOptions options)
    {
        var info = new JsonPropertyInfo[4];
        // Bitmap is a byte array with no explicit converter, so the options' default byte-array
        // handling applies, which reads and writes Base64 text.
        info[0] = JsonMetadataServices.CreatePropertyInfo<byte[]>(options, new JsonPropertyInfoValues<byte[]>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(CompositionVisualSnapshotRenderInfo),
            Converter = null,
            Getter = static obj => ((CompositionVisualSnapshotRenderInfo)obj).Bitmap,
            Setter = static (obj, value) =>
                throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Bitmap",
            JsonPropertyName = null
        });
        // Width and Height are both floats with NumberHandling left null, so the options decide
        // whether numbers may appear as strings.
        info[1] = JsonMetadataServices.CreatePropertyInfo<float>(options, new JsonPropertyInfoValues<float>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(CompositionVisualSnapshotRenderInfo),
            Converter = null,
            Getter = static obj => ((CompositionVisualSnapshotRenderInfo)obj).Width,
            Setter = static (obj, value) =>
                throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Width",
            JsonPropertyName = null
        });
        info[2] = JsonMetadataServices.CreatePropertyInfo<float>(options, new JsonPropertyInfoValues<float>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(CompositionVisualSnapshotRenderInfo),
            Converter = null,
            Getter = static obj => ((CompositionVisualSnapshotRenderInfo)obj).Height,
            Setter = static (obj, value) =>
                throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Height",
            JsonPropertyName = null
        });
        // Transform has no converter set here, so the Matrix4x4 converter is looked up from the
        // options when this descriptor is built.
        info[3] = JsonMetadataServices.CreatePropertyInfo<Matrix4x4>(options, new JsonPropertyInfoValues<Matrix4x4>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(CompositionVisualSnapshotRenderInfo),
            Converter = null,
            Getter = static obj => ((CompositionVisualSnapshotRenderInfo)obj).Transform,
            Setter = static (obj, value) =>
                throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Transform",
            JsonPropertyName = null
        });
        return info;
    }

    /// <summary>
    /// Fast-path writer that bypasses the property descriptors and writes the object directly. A
    /// null snapshot becomes a JSON null with no braces. Otherwise it yields, for example,
    /// {"Bitmap":"…","Width":2.5,"Height":1,"Transform":{…}}.
    /// </summary>
    private void CompositionVisualSnapshotRenderInfoSerializeHandler(Utf8JsonWriter writer, CompositionVisualSnapshotRenderInfo value)
    {
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        // The byte array is passed as a span, so a null Bitmap becomes an empty span and is
        // written as an empty Base64 string, not null.
        writer.WriteBase64String(PropName_Bitmap, value.Bitmap);
        writer.WriteNumber(PropName_Width, value.Width);
        writer.WriteNumber(PropName_Height, value.Height);
        // The property name must be written before the matrix handler runs, because that handler
        // writes only the value; reversing the two calls would leave the value without a key.
        writer.WritePropertyName(PropName_Transform);
        Matrix4x4SerializeHandler(writer, value.Transform);
        writer.WriteEndObject();
    }

    /// <summary>
    /// Constructor parameter metadata for the snapshot. Position is the slot in the argument array,
    /// and each Name matches a property name above so incoming JSON members can be bound to
    /// arguments.
    /// </summary>
    private static JsonParameterInfoValues[] CompositionVisualSnapshotRenderInfoCtorParamInit() => new JsonParameterInfoValues[]
    {
        new()
        {
            Name = "Bitmap",
            ParameterType = typeof(byte[]),
            Position = 0
        },
        new()
        {
            Name = "Width",
            ParameterType = typeof(float),
            Position = 1
        },
        new()
        {
            Name = "Height",
            ParameterType = typeof(float),
            Position = 2
        },
        new()
        {
            Name = "Transform",
            ParameterType = typeof(Matrix4x4),
            Position = 3
        }
    };

    /// <summary>
    /// Creates Breakpoint metadata. If the options carry a runtime custom converter for Breakpoint,
    /// that converter's type info is used unchanged. Otherwise object metadata is assembled from
    /// the initializers below, with BreakpointSerializeHandler as the fast path.
    /// </summary>
    private JsonTypeInfo<Breakpoint> Create_Breakpoint(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<Breakpoint>(options, out JsonTypeInfo<Breakpoint> jsonTypeInfo))
        {
            // The creator reads args by position: 0 LogMessage, 1 SuspendExecution, 2
            // RemoveOnceHit, 3 CriteriaHitCount as int, 4 CriteriaKind. It then assigns them in an
            // object initializer, where init-only setters are allowed. If the position order
            // changed, the casts would fail or values would land in the wrong properties.
            JsonObjectInfoValues<Breakpoint> objectInfo = new JsonObjectInfoValues<Breakpoint>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new Breakpoint() { LogMessage = (bool)args[0], SuspendExecution = (bool)args[1], RemoveOnceHit = (bool)args[2], CriteriaHitCount = (int)args[3], CriteriaKind = (BreakpointCriteriaKind)args[4] },
                PropertyMetadataInitializer = _ => BreakpointPropInit(options),
                ConstructorParameterMetadataInitializer = BreakpointCtorParamInit,
                SerializeHandler = BreakpointSerializeHandler
            };

            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<Breakpoint>(options, objectInfo);
            // A null NumberHandling on the type means the options-level number handling applies to
            // Breakpoint.
            jsonTypeInfo.NumberHandling = null;
        }

        // Set on both branches so the resulting type info, including one taken from a custom
        // converter, reports this context as the resolver that produced it.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Five descriptors in the same order as the creator's argument slots. Every setter throws
    /// because the properties are init-only, so on read their values come only through the
    /// parameterized creator.
    /// </summary>
    private static JsonPropertyInfo[] BreakpointPropInit(JsonSerializerOptions options)
    {
        var properties = new JsonPropertyInfo[5];
        properties[0] = JsonMetadataServices.CreatePropertyInfo<bool>(options, new JsonPropertyInfoValues<bool>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(Breakpoint),
            Converter = null,
            Getter = static obj => ((Breakpoint)obj).LogMessage,
            Setter = static (obj, value) =>
                throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "LogMessage",
            JsonPropertyName = null
        });
        properties[1] = JsonMetadataServices.CreatePropertyInfo<bool>(options, new JsonPropertyInfoValues<bool>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(Breakpoint),
            Converter = null,
            Getter = static obj => ((Breakpoint)obj).SuspendExecution,
            Setter = static (obj, value) =>
                throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "SuspendExecution",
            JsonPropertyName = null
        });
        properties[2] = JsonMetadataServices.CreatePropertyInfo<bool>(options, new JsonPropertyInfoValues<bool>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(Breakpoint),
            Converter = null,
            Getter = static obj => ((Breakpoint)obj).RemoveOnceHit,
            Setter = static (obj, value) =>
                throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "RemoveOnceHit",
            JsonPropertyName = null
        });
        // CriteriaHitCount is a plain int, so values outside the Int32 range fail when read unless
        // the options' number handling says otherwise.
        properties[3] = JsonMetadataServices.CreatePropertyInfo<int>(options, new JsonPropertyInfoValues<int>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(Breakpoint),
            Converter = null,
            Getter = static obj => ((Breakpoint)obj).CriteriaHitCount,
            Setter = static (obj, value) =>
                throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "CriteriaHitCount",
            JsonPropertyName = null
        });
        // No converter is set for the enum, so BreakpointCriteriaKind uses whatever enum converter
        // the options supply, and is written as its underlying number when none is registered.
        properties[4] = JsonMetadataServices.CreatePropertyInfo<BreakpointCriteriaKind>(options, new JsonPropertyInfoValues<BreakpointCriteriaKind>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(Breakpoint),
            Converter = null,
            Getter = static obj => ((Breakpoint)obj).CriteriaKind,
            Setter = static (obj, value) =>
                throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "CriteriaKind",
            JsonPropertyName = null
        });
        return properties;
    }
}
