/*
 * Supplies System.Text.Json source-generated metadata so EventBreakpointPlacement and
 * PropertyBreakpointPlacement can be read and written without reflection. For each type, a Create_
 * method builds a JsonTypeInfo from three pieces: constructor-parameter metadata, property
 * metadata, and a fast-path serialize handler. If a runtime custom converter is registered in the
 * options, that converter-based info is used instead. Reading goes through the two-argument
 * constructor, because every property setter throws. Writing goes straight through the handler in
 * a fixed property order. The public accessors resolve their JsonTypeInfo through Options on first
 * use and cache it in a backing field.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using CynoNor.DiagnosticsProtocol.Debugger;
using CynoNor.DiagnosticsProtocol.IDE;
using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsProtocol.Serialization;

internal partial class DevToolsSourceGenerationContext : JsonSerializerContext
{
    /// <summary>
    /// When TryGetTypeInfoForRuntimeCustomConverter succeeds, the converter-based info is returned
    /// and none of the object metadata below is built. OriginatingResolver is set on both paths.
    /// </summary>
    private JsonTypeInfo<EventBreakpointPlacement> Create_EventBreakpointPlacement(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<EventBreakpointPlacement>(options, out JsonTypeInfo<EventBreakpointPlacement> jsonTypeInfo))
        {
            JsonObjectInfoValues<EventBreakpointPlacement> createObjectInfo = new JsonObjectInfoValues<EventBreakpointPlacement>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = delegate(object[] args)
                { 
                    // The args array is filled in the order of the Position values declared in
                    // EventBreakpointPlacementCtorParamInit: index 0 holds ObjectId and index 1
                    // holds EventId. These casts must match the ParameterType declared at the same
                    // position, or unboxing fails.
                    return new EventBreakpointPlacement((RuntimeObjectId?)args[0], (int)args[1]); 
                },
                PropertyMetadataInitializer = (JsonSerializerContext _) => EventBreakpointPlacementPropInit(options),
                ConstructorParameterMetadataInitializer = EventBreakpointPlacementCtorParamInit,
                SerializeHandler = EventBreakpointPlacementSerializeHandler
            };
            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, createObjectInfo);
            // A null NumberHandling on the type info leaves number handling to whatever the
            // JsonSerializerOptions specify.
            jsonTypeInfo.NumberHandling = null;
        }
        // Records this context as the resolver that produced the info, including when it came from
        // the custom-converter path.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Array order is ObjectId, then EventId. Each PropertyName equals the Name of a constructor
    /// parameter, which is how values read from JSON are bound to constructor arguments.
    /// </summary>
    private static JsonPropertyInfo[] EventBreakpointPlacementPropInit(JsonSerializerOptions options)
    {
        JsonPropertyInfo[] array = new JsonPropertyInfo[2];
        JsonPropertyInfoValues<RuntimeObjectId?> createPropertyInfo = new JsonPropertyInfoValues<RuntimeObjectId?>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(EventBreakpointPlacement),
            Converter = null,
            Getter = (object obj) => ((EventBreakpointPlacement)obj).ObjectId,
            Setter = delegate(object obj, RuntimeObjectId? value)
            { 
                // Deserialization never reaches this setter because the object is built by the
                // parameterized constructor; calling it throws instead of mutating an init-only
                // property.
                throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."); 
            },
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "ObjectId",
            JsonPropertyName = null
        };
        array[0] = JsonMetadataServices.CreatePropertyInfo(options, createPropertyInfo);
        JsonPropertyInfoValues<int> createPropertyInfo2 = new JsonPropertyInfoValues<int>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(EventBreakpointPlacement),
            Converter = null,
            Getter = (object obj) => ((EventBreakpointPlacement)obj).EventId,
            Setter = delegate(object obj, int value)
            { 
                throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."); 
            },
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "EventId",
            JsonPropertyName = null
        };
        array[1] = JsonMetadataServices.CreatePropertyInfo(options, createPropertyInfo2);
        return array;
    }

    /// <summary>
    /// Writes a null instance as a JSON null. Otherwise it writes an object with ObjectId first and
    /// EventId second; for example, a null ObjectId and EventId 7 yield
    /// {"ObjectId":null,"EventId":7}.
    /// </summary>
    private void EventBreakpointPlacementSerializeHandler(Utf8JsonWriter writer, EventBreakpointPlacement? value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }
        writer.WriteStartObject();
        writer.WritePropertyName(PropName_ObjectId);
        // ObjectId is written through the NullableRuntimeObjectId type info, which decides how a
        // present or absent RuntimeObjectId appears in the output.
        JsonSerializer.Serialize(writer, value.ObjectId, NullableRuntimeObjectId);
        // EventId is a plain int, so it is written directly as a JSON number with no extra
        // metadata lookup.
        writer.WriteNumber(PropName_EventId, value.EventId);
        writer.WriteEndObject();
    }

    /// <summary>
    /// Positions 0 and 1 define the indexes of the args array passed to the constructor delegate.
    /// They must stay in sync with the constructor's parameter order and with the casts there.
    /// </summary>
    private static JsonParameterInfoValues[] EventBreakpointPlacementCtorParamInit()
    {
        return new JsonParameterInfoValues[2]
        {
            new JsonParameterInfoValues
            {
                Name = "ObjectId",
                ParameterType = typeof(RuntimeObjectId?),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null
            },
            new JsonParameterInfoValues
            {
                Name = "EventId",
                ParameterType = typeof(int),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = 0
            }
        };
    }

    /// <summary>
    /// Resolves the type info once through Options.GetTypeInfo and stores it in the backing field.
    /// Later reads return the cached instance; concurrent first reads may each resolve it before
    /// one assignment wins.
    /// </summary>
    public JsonTypeInfo<CynoNor.DiagnosticsProtocol.Debugger.PropertyBreakpointPlacement> PropertyBreakpointPlacement
    {
        get
        {
            return _PropertyBreakpointPlacement ?? (_PropertyBreakpointPlacement = (JsonTypeInfo<CynoNor.DiagnosticsProtocol.Debugger.PropertyBreakpointPlacement>)Options.GetTypeInfo(typeof(CynoNor.DiagnosticsProtocol.Debugger.PropertyBreakpointPlacement)));
        }
    }

    /// <summary>
    /// Same construction as for EventBreakpointPlacement, except that the second constructor
    /// argument is a MemberId rather than an int.
    /// </summary>
    private JsonTypeInfo<PropertyBreakpointPlacement> Create_PropertyBreakpointPlacement(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<PropertyBreakpointPlacement>(options, out JsonTypeInfo<PropertyBreakpointPlacement> jsonTypeInfo))
        {
            JsonObjectInfoValues<PropertyBreakpointPlacement> createObjectInfo = new JsonObjectInfoValues<PropertyBreakpointPlacement>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = delegate(object[] args)
                { 
                    // args[0] is ObjectId and args[1] is PropertyId, following the positions in
                    // PropertyBreakpointPlacementCtorParamInit.
                    return new PropertyBreakpointPlacement((RuntimeObjectId?)args[0], (MemberId)args[1]); 
                },
                PropertyMetadataInitializer = (JsonSerializerContext _) => PropertyBreakpointPlacementPropInit(options),
                ConstructorParameterMetadataInitializer = PropertyBreakpointPlacementCtorParamInit,
                SerializeHandler = PropertyBreakpointPlacementSerializeHandler
            };
            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, createObjectInfo);
            jsonTypeInfo.NumberHandling = null;
        }
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Array order is ObjectId, then PropertyId. The names mirror the constructor parameters so
    /// deserialized values bind to them.
    /// </summary>
    private static JsonPropertyInfo[] PropertyBreakpointPlacementPropInit(JsonSerializerOptions options)
    {
        JsonPropertyInfo[] array = new JsonPropertyInfo[2];
        JsonPropertyInfoValues<RuntimeObjectId?> createPropertyInfo = new JsonPropertyInfoValues<RuntimeObjectId?>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(PropertyBreakpointPlacement),
            Converter = null,
            Getter = (object obj) => ((CynoNor.DiagnosticsProtocol.Debugger.PropertyBreakpointPlacement)obj).ObjectId,
            Setter = delegate(object obj, RuntimeObjectId? value)
            { 
                // Init-only properties cannot be assigned here; values reach the object only
                // through the constructor delegate.
                throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."); 
            },
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "ObjectId",
            JsonPropertyName = null
        };
        array[0] = JsonMetadataServices.CreatePropertyInfo(options, createPropertyInfo);
        JsonPropertyInfoValues<MemberId> createPropertyInfo2 = new JsonPropertyInfoValues<MemberId>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(PropertyBreakpointPlacement),
            Converter = null,
            Getter = (object obj) => ((CynoNor.DiagnosticsProtocol.Debugger.PropertyBreakpointPlacement)obj).PropertyId,
            Setter = delegate(object obj, MemberId value)
            { 
                throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."); 
            },
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "PropertyId",
            JsonPropertyName = null
        };
        array[1] = JsonMetadataServices.CreatePropertyInfo(options, createPropertyInfo2);
        return array;
    }

    /// <summary>
    /// Mirrors EventBreakpointPlacementSerializeHandler. A null instance writes JSON null;
    /// otherwise it writes ObjectId and then PropertyId inside one object.
    /// </summary>
    private void PropertyBreakpointPlacementSerializeHandler(Utf8JsonWriter writer, PropertyBreakpointPlacement? value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }
        writer.WriteStartObject();
        writer.WritePropertyName(PropName_ObjectId);
        JsonSerializer.Serialize(writer, value.ObjectId, NullableRuntimeObjectId);
        writer.WritePropertyName(PropName_PropertyId);
        // PropertyId goes through MemberIdSerializeHandler directly instead of through
        // JsonSerializer.Serialize, so it writes the MemberId value at the writer's current
        // position right after its property name.
        MemberIdSerializeHandler(writer, value.PropertyId);
        writer.WriteEndObject();
    }

    /// <summary>
    /// Position 1 is typed MemberId to match the cast in the constructor delegate, and its
    /// DefaultValue is default(MemberId).
    /// </summary>
    private static JsonParameterInfoValues[] PropertyBreakpointPlacementCtorParamInit()
    {
        return new JsonParameterInfoValues[2]
        {
            new JsonParameterInfoValues
            {
                Name = "ObjectId",
                ParameterType = typeof(RuntimeObjectId?),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null
            },
            new JsonParameterInfoValues
            {
                Name = "PropertyId",
                ParameterType = typeof(MemberId),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = default(MemberId)
            }
        };
    }

    /// <summary>
    /// Lazily resolves and caches the AssetTargetResult type info the same way as the
    /// PropertyBreakpointPlacement accessor.
    /// </summary>
    public JsonTypeInfo<AssetTargetResult> AssetTargetResult
    {
        get
        {
            return _AssetTargetResult ?? (_AssetTargetResult = (JsonTypeInfo<AssetTargetResult>)Options.GetTypeInfo(typeof(AssetTargetResult)));
        }
    }
}
