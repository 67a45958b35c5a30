/*
 * Supplies System.Text.Json source-generation metadata and fast-path writers for routed-event
 * chain links, routed-event-raised parameters and scroll input events, as part of a partial
 * serializer context. Each public type-info property caches on first use what Options.GetTypeInfo
 * returns, and the matching Create_ method builds it unless the options carry a runtime custom
 * converter for that type. The built metadata pairs a parameterized-constructor creator and
 * constructor parameter metadata for reading with property getters and a direct serialize handler
 * for writing. Reading goes through constructors because the property setters set up here throw
 * for init-only properties.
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
using CynoNor.DiagnosticsProtocol.Target;
using CynoNor.DiagnosticsProtocol.Tree;
using CynoNor.DiagnosticsProtocol.Visual;

namespace CynoNor.DiagnosticsProtocol.Serialization;

internal partial class DevToolsSourceGenerationContext : JsonSerializerContext, IJsonTypeInfoResolver
{
    /// <summary>
    /// Builds metadata for the Handler, Handled and Route properties in that order. Each getter
    /// casts the boxed object back to RoutedEventChainLink, and each setter throws, so deserialized
    /// values reach the object only through the constructor parameters listed in
    /// RoutedEventChainLinkCtorParamInit.
    /// </summary>
    private static JsonPropertyInfo[] RoutedEventChainLinkPropInit(JsonSerializerOptions options)
    {
        var properties = new JsonPropertyInfo[3];

        var info0 = new JsonPropertyInfoValues<RuntimeObjectReference>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(RoutedEventChainLink),
            Converter = null,
            Getter = static obj => ((RoutedEventChainLink)obj).Handler,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = default,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "Handler",
            JsonPropertyName = null,
        };

        // Converter is null, so the converter for RuntimeObjectReference is taken from the
        // supplied options when the property info is created.
        properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

        var info1 = new JsonPropertyInfoValues<bool>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(RoutedEventChainLink),
            Converter = null,
            Getter = static obj => ((RoutedEventChainLink)obj).Handled,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = default,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "Handled",
            JsonPropertyName = null,
        };

        properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

        var info2 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(RoutedEventChainLink),
            Converter = null,
            Getter = static obj => ((RoutedEventChainLink)obj).Route,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = default,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "Route",
            JsonPropertyName = null,
        };

        properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);

        return properties;
    }

    /// <summary>
    /// Writes a link straight to the writer without walking the property metadata. A null link
    /// becomes a JSON null instead of an object, and the member names come from the PropName_
    /// fields rather than from strings built per call.
    /// </summary>
    private void RoutedEventChainLinkSerializeHandler(Utf8JsonWriter writer, RoutedEventChainLink? value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        // Only the name is written here, because the nested handler writes the Handler value
        // itself, including a JSON null when Handler is null.
        writer.WritePropertyName(PropName_Handler);
        RuntimeObjectReferenceSerializeHandler(writer, value.Handler);
        writer.WriteBoolean(PropName_Handled, value.Handled);
        // A null Route is written as a JSON null value under the Route name.
        writer.WriteString(PropName_Route, value.Route);
        writer.WriteEndObject();
    }

    /// <summary>
    /// Position is the index into the argument array handed to the constructor creator, and Name is
    /// how JSON members are matched to parameters. Handled and Route leave HasDefaultValue unset,
    /// which is false.
    /// </summary>
    private static JsonParameterInfoValues[] RoutedEventChainLinkCtorParamInit() => new JsonParameterInfoValues[]
    {
        new()
        {
            Name = "Handler",
            ParameterType = typeof(RuntimeObjectReference),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null
        },

        new()
        {
            Name = "Handled",
            ParameterType = typeof(bool),
            Position = 1
        },

        new()
        {
            Name = "Route",
            ParameterType = typeof(string),
            Position = 2
        },
    };

    /// <summary>
    /// The first access fills the field through Options.GetTypeInfo, which reaches
    /// Create_RoutedEventRaisedParams through this resolver. Later accesses return the cached
    /// instance.
    /// </summary>
    public JsonTypeInfo<RoutedEventRaisedParams> RoutedEventRaisedParams => _RoutedEventRaisedParams ??= (JsonTypeInfo<RoutedEventRaisedParams>)Options.GetTypeInfo(typeof(RoutedEventRaisedParams));

    private JsonTypeInfo<RoutedEventRaisedParams> Create_RoutedEventRaisedParams(JsonSerializerOptions options)
    {
        // When the options supply a runtime custom converter for the type, the helper returns its
        // type info and none of the generated metadata below is used.
        if (!TryGetTypeInfoForRuntimeCustomConverter<RoutedEventRaisedParams>(options, out JsonTypeInfo<RoutedEventRaisedParams> jsonTypeInfo))
        {
            var objectInfo = new JsonObjectInfoValues<RoutedEventRaisedParams>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new RoutedEventRaisedParams((int)args[0]),
                PropertyMetadataInitializer = _ => RoutedEventRaisedParamsPropInit(options),
                ConstructorParameterMetadataInitializer = RoutedEventRaisedParamsCtorParamInit,
                SerializeHandler = RoutedEventRaisedParamsSerializeHandler
            };

            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
            // Default number handling means EventId is read and written only as a JSON number, not
            // as a quoted string.
            jsonTypeInfo.NumberHandling = default;
        }

        // Set in both branches, so converter-backed type info is also marked as coming from this
        // context.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Builds metadata for the single EventId property, with a throwing setter for the same reason
    /// as the chain-link properties.
    /// </summary>
    private static JsonPropertyInfo[] RoutedEventRaisedParamsPropInit(JsonSerializerOptions options)
    {
        var properties = new JsonPropertyInfo[1];

        var info0 = new JsonPropertyInfoValues<int>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(RoutedEventRaisedParams),
            Converter = null,
            Getter = static obj => ((RoutedEventRaisedParams)obj).EventId,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = default,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "EventId",
            JsonPropertyName = null,
        };

        properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

        return properties;
    }

    private void RoutedEventRaisedParamsSerializeHandler(Utf8JsonWriter writer, RoutedEventRaisedParams? value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        // An EventId of 42 produces an object with one numeric member whose value is 42.
        writer.WriteNumber(PropName_EventId, value.EventId);
        writer.WriteEndObject();
    }

    private static JsonParameterInfoValues[] RoutedEventRaisedParamsCtorParamInit() => new JsonParameterInfoValues[]
    {
        new()
        {
            // DefaultValue holds 0, the int default, even though HasDefaultValue is false.
            Name = "EventId",
            ParameterType = typeof(int),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = default(int)!
        },
    };

    /// <summary>
    /// Cached the same way as RoutedEventRaisedParams, through Options.GetTypeInfo and then
    /// Create_ScrollInputEvent.
    /// </summary>
    public JsonTypeInfo<ScrollInputEvent> ScrollInputEvent => _ScrollInputEvent ??= (JsonTypeInfo<ScrollInputEvent>)Options.GetTypeInfo(typeof(ScrollInputEvent));

    private JsonTypeInfo<ScrollInputEvent> Create_ScrollInputEvent(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<ScrollInputEvent>(options, out JsonTypeInfo<ScrollInputEvent> jsonTypeInfo))
        {
            var objectInfo = new JsonObjectInfoValues<ScrollInputEvent>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new ScrollInputEvent((double)args[0], (double)args[1], (double)args[2], (double)args[3], (PositionRelativity)args[4], (InputEventModifiers)args[5]),
                PropertyMetadataInitializer = _ => ScrollInputEventPropInit(options),
                ConstructorParameterMetadataInitializer = ScrollInputEventCtorParamInit,
                SerializeHandler = ScrollInputEventSerializeHandler
            };

            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
            jsonTypeInfo.NumberHandling = default;
        }

        // Marks the returned metadata, whether generated or converter-backed, as resolved by this
        // context.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
}
