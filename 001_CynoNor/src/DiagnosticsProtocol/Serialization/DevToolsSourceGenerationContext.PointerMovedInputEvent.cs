/*
 * Supplies System.Text.Json source-generated metadata for pointer input events in a partial
 * serializer context. Each event type has a public accessor that caches its type info after
 * resolving it through Options, and a Create_ method that builds that info unless a runtime custom
 * converter takes over. For the moved event, the property metadata, constructor parameter metadata
 * and a fast-path serialize handler are wired together. Deserialization must go through the
 * constructor, since ObjectCreator is null and every property setter throws. The pressed event is
 * wired the same way, but its constructor takes five arguments, the button first.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

using CynoNor.DiagnosticsProtocol.Application;
using CynoNor.DiagnosticsProtocol.Composition;
using CynoNor.DiagnosticsProtocol.Debugger;
using CynoNor.DiagnosticsProtocol.IDE;
using CynoNor.DiagnosticsProtocol.Profiler;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Serialization;
using CynoNor.DiagnosticsProtocol.Tree;
using CynoNor.DiagnosticsProtocol.Visual;
using CynoNor.DiagnosticsProtocol.Target;

namespace CynoNor.DiagnosticsProtocol.Serialization;

internal partial class DevToolsSourceGenerationContext : JsonSerializerContext
{
    public JsonTypeInfo<Visual.PointerMovedInputEvent> PointerMovedInputEvent
    {
        // After the first call, the cached field is returned without asking Options again; the
        // cast assumes Options yields the generic JsonTypeInfo for this exact type.
        get => _PointerMovedInputEvent ??= (JsonTypeInfo<Visual.PointerMovedInputEvent>)Options.GetTypeInfo(typeof(Visual.PointerMovedInputEvent));
    }

    private JsonTypeInfo<Visual.PointerMovedInputEvent> Create_PointerMovedInputEvent(JsonSerializerOptions options)
    {
        // When the options carry a converter for this type added at runtime, that converter's type
        // info is used and all the generated metadata below is skipped.
        if (!TryGetTypeInfoForRuntimeCustomConverter<Visual.PointerMovedInputEvent>(options, out JsonTypeInfo<Visual.PointerMovedInputEvent> jsonTypeInfo))
        {
            JsonObjectInfoValues<Visual.PointerMovedInputEvent> objectInfo = new JsonObjectInfoValues<Visual.PointerMovedInputEvent>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new Visual.PointerMovedInputEvent((double)args[0], (double)args[1], (Visual.PositionRelativity)args[2], (Visual.InputEventModifiers)args[3]),
                PropertyMetadataInitializer = _ => PointerMovedInputEventPropInit(options),
                ConstructorParameterMetadataInitializer = PointerMovedInputEventCtorParamInit,
                SerializeHandler = PointerMovedInputEventSerializeHandler
            };

            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<Visual.PointerMovedInputEvent>(options, objectInfo);
            // A null value sets no number handling on the type itself.
            jsonTypeInfo.NumberHandling = null;
        }

        // This runs on both paths, so the converter-based info is also tagged with this context as
        // its resolver.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    private static JsonPropertyInfo[] PointerMovedInputEventPropInit(JsonSerializerOptions options)
    {
        // The array length must match the four descriptors filled below, at indices 0 to 3.
        JsonPropertyInfo[] properties = new JsonPropertyInfo[4];

        var info0 = new JsonPropertyInfoValues<double>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(Visual.PointerMovedInputEvent),
            Converter = null,
            Getter = static obj => ((Visual.PointerMovedInputEvent)obj).X,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = """X""",
            JsonPropertyName = null
        };

        properties[0] = JsonMetadataServices.CreatePropertyInfo<double>(options, info0);

        var info1 = new JsonPropertyInfoValues<double>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(Visual.PointerMovedInputEvent),
            Converter = null,
            Getter = static obj => ((Visual.PointerMovedInputEvent)obj).Y,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = """Y""",
            JsonPropertyName = null
        };

        properties[1] = JsonMetadataServices.CreatePropertyInfo<double>(options, info1);

        var info2 = new JsonPropertyInfoValues<Visual.PositionRelativity>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(Visual.PointerMovedInputEvent),
            Converter = null,
            Getter = static obj => ((Visual.PointerMovedInputEvent)obj).Relativity,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = """Relativity""",
            JsonPropertyName = null
        };

        properties[2] = JsonMetadataServices.CreatePropertyInfo<Visual.PositionRelativity>(options, info2);

        var info3 = new JsonPropertyInfoValues<Visual.InputEventModifiers>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(Visual.InputEvent),
            Converter = null,
            Getter = static obj => ((Visual.InputEvent)obj).Modifiers,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = """Modifiers""",
            JsonPropertyName = null
        };

        properties[3] = JsonMetadataServices.CreatePropertyInfo<Visual.InputEventModifiers>(options, info3);

        return properties;
    }

    private void PointerMovedInputEventSerializeHandler(Utf8JsonWriter writer, Visual.PointerMovedInputEvent value)
    {
        // A null event is written as the JSON literal null, not as an empty object.
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();

        // X and Y are written inline as numbers under the precomputed PropName_ names, in the same
        // order as the property metadata.
        writer.WriteNumber(PropName_X, value.X);
        writer.WriteNumber(PropName_Y, value.Y);
        writer.WritePropertyName(PropName_Relativity);
        // The enum values are routed through the context's PositionRelativity and
        // InputEventModifiers type infos rather than written inline, so those types' own metadata
        // decides their JSON form.
        JsonSerializer.Serialize(writer, value.Relativity, PositionRelativity);
        writer.WritePropertyName(PropName_Modifiers);
        JsonSerializer.Serialize(writer, value.Modifiers, InputEventModifiers);
        writer.WriteEndObject();
    }

    private static JsonParameterInfoValues[] PointerMovedInputEventCtorParamInit() => new JsonParameterInfoValues[]
    {
        new()
        {
            // Name ties each parameter to the JSON member of that name, and Position gives its
            // slot in the args array used by the creator lambda. HasDefaultValue is false for all
            // four parameters.
            Name = "X",
            ParameterType = typeof(double),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = default(double)!
        },
        new()
        {
            Name = "Y",
            ParameterType = typeof(double),
            Position = 1,
            HasDefaultValue = false,
            DefaultValue = default(double)!
        },
        new()
        {
            Name = "Relativity",
            ParameterType = typeof(Visual.PositionRelativity),
            Position = 2,
            HasDefaultValue = false,
            DefaultValue = default(Visual.PositionRelativity)!
        },
        new()
        {
            Name = "Modifiers",
            ParameterType = typeof(Visual.InputEventModifiers),
            Position = 3,
            HasDefaultValue = false,
            DefaultValue = Visual.InputEventModifiers.None
        }
    };

    public JsonTypeInfo<Visual.PointerPressedInputEvent> PointerPressedInputEvent
    {
        get => _PointerPressedInputEvent ??= (JsonTypeInfo<Visual.PointerPressedInputEvent>)Options.GetTypeInfo(typeof(Visual.PointerPressedInputEvent));
    }

    private JsonTypeInfo<Visual.PointerPressedInputEvent> Create_PointerPressedInputEvent(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<Visual.PointerPressedInputEvent>(options, out JsonTypeInfo<Visual.PointerPressedInputEvent> jsonTypeInfo))
        {
            // The creator expects the button at 0, then X, Y, relativity and modifiers at 1 to 4.
            // That order has to match PointerPressedInputEventCtorParamInit, just as it does for
            // the moved event.
            JsonObjectInfoValues<Visual.PointerPressedInputEvent> objectInfo = new JsonObjectInfoValues<Visual.PointerPressedInputEvent>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new Visual.PointerPressedInputEvent((Visual.InputEventButton)args[0], (double)args[1], (double)args[2], (Visual.PositionRelativity)args[3], (Visual.InputEventModifiers)args[4]),
                PropertyMetadataInitializer = _ => PointerPressedInputEventPropInit(options),
                ConstructorParameterMetadataInitializer = PointerPressedInputEventCtorParamInit,
                SerializeHandler = PointerPressedInputEventSerializeHandler
            };

            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<Visual.PointerPressedInputEvent>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        // As with the moved event, the resolver is set whether the info came from a runtime
        // converter or from the generated metadata.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
}
