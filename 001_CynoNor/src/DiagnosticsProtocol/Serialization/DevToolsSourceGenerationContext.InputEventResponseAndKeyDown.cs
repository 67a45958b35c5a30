/*
 * Supplies System.Text.Json metadata for several diagnostics-protocol types: two enums that are
 * written as their names, an InputEventResponse with one Handled flag, and a KeyInputDownEvent
 * with a physical key plus modifiers. Each Create_ method first asks
 * TryGetTypeInfoForRuntimeCustomConverter for type info. Only when that fails does it build the
 * metadata itself, and both paths tag the result with this context as its origin. Object types
 * deserialize only through their constructors, because their creators take constructor arguments
 * and their property setters throw. The public properties at the end resolve each type's metadata
 * through Options on first use and cache it.
 */
#nullable disable
#pragma warning disable
namespace CynoNor.DiagnosticsProtocol.Serialization
{
    internal partial class DevToolsSourceGenerationContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        /// <summary>
        /// Builds metadata for InputEventModifiers so that its values are read and written as enum
        /// names rather than numbers.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.InputEventModifiers> Create_InputEventModifiers(global::System.Text.Json.JsonSerializerOptions options)
        {
            global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.InputEventModifiers> jsonTypeInfo;
            // When this returns true, the type info it produced is used as is. Only on false is
            // the string-enum handling below built.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Visual.InputEventModifiers>(options, out jsonTypeInfo))
            {
                // Each call creates a fresh JsonStringEnumConverter for this enum and hands it,
                // with the options, to ExpandConverter before it becomes the value info's
                // converter.
                global::System.Text.Json.Serialization.JsonConverter customConverter = ExpandConverter(typeof(global::CynoNor.DiagnosticsProtocol.Visual.InputEventModifiers), new global::System.Text.Json.Serialization.JsonStringEnumConverter<global::CynoNor.DiagnosticsProtocol.Visual.InputEventModifiers>(), options, true);
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::CynoNor.DiagnosticsProtocol.Visual.InputEventModifiers>(options, customConverter);
            }

            // This is set on both paths, so even type info obtained from the options check is
            // tagged with this context as the resolver it came from.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Builds object metadata for InputEventResponse, whose single Handled flag travels in and
        /// out as a JSON boolean.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.InputEventResponse> Create_InputEventResponse(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Visual.InputEventResponse>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.InputEventResponse> jsonTypeInfo))
            {
                // ObjectCreator is null, so there is no parameterless path. Reading JSON must
                // collect the Handled value and pass it as args[0] to the constructor; with
                // default naming, {"Handled":true} becomes new InputEventResponse(true).
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Visual.InputEventResponse> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Visual.InputEventResponse((bool)args[0]),
                    PropertyMetadataInitializer = _ => InputEventResponsePropInit(options),
                    ConstructorParameterMetadataInitializer = InputEventResponseCtorParamInit,
                    SerializeHandler = InputEventResponseSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Visual.InputEventResponse>(options, objectInfo);
                // A null here sets no number handling at the type level, so the options decide.
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Describes the one serializable property, Handled. The lambda that calls this captures
        /// options and ignores its own argument.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] InputEventResponsePropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[1];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                // The setter throws because Handled is init-only, so its value reaches the object
                // only through the constructor parameter of the same name. A null JsonPropertyName
                // means the JSON name comes from PropertyName under the options' naming policy.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.InputEventResponse),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Visual.InputEventResponse)obj).Handled,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = nameof(global::CynoNor.DiagnosticsProtocol.Visual.InputEventResponse.Handled),
                JsonPropertyName = null
            };

            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);
            return properties;
        }

        /// <summary>
        /// Writes an InputEventResponse straight to the writer without walking property metadata. A
        /// null instance becomes the JSON literal null rather than an empty object.
        /// </summary>
        private void InputEventResponseSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Visual.InputEventResponse value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteBoolean(PropName_Handled, value.Handled);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Lists the constructor parameters for InputEventResponse. Position 0 must agree with
        /// args[0] in the creator above, and the name lets the incoming Handled property be matched
        /// to it.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] InputEventResponseCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                // HasDefaultValue is false, so DefaultValue false is only bool's default and not a
                // declared optional value.
                Name = "Handled",
                ParameterType = typeof(bool),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = false
            },
        };

        /// <summary>
        /// Uses the same pattern as the modifiers enum: InvalidateElementKind values are read and
        /// written as names through a fresh JsonStringEnumConverter whenever the options check
        /// yields nothing.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.InvalidateElementKind> Create_InvalidateElementKind(global::System.Text.Json.JsonSerializerOptions options)
        {
            global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.InvalidateElementKind> jsonTypeInfo;
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Visual.InvalidateElementKind>(options, out jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.JsonConverter customConverter = ExpandConverter(typeof(global::CynoNor.DiagnosticsProtocol.Visual.InvalidateElementKind), new global::System.Text.Json.Serialization.JsonStringEnumConverter<global::CynoNor.DiagnosticsProtocol.Visual.InvalidateElementKind>(), options, true);
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::CynoNor.DiagnosticsProtocol.Visual.InvalidateElementKind>(options, customConverter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Builds object metadata for KeyInputDownEvent, which is constructed from a physical key
        /// string and a modifiers enum.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.KeyInputDownEvent> Create_KeyInputDownEvent(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Visual.KeyInputDownEvent>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.KeyInputDownEvent> jsonTypeInfo))
            {
                // Constructor arguments arrive by position: args[0] is the key string and args[1]
                // the modifiers, matching Positions 0 and 1 in KeyInputDownEventCtorParamInit.
                // Changing the order on one side only would send values into the wrong casts and
                // fail at run time.
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Visual.KeyInputDownEvent> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Visual.KeyInputDownEvent(
                            (string)args[0],
                            (global::CynoNor.DiagnosticsProtocol.Visual.InputEventModifiers)args[1]),
                    PropertyMetadataInitializer = _ => KeyInputDownEventPropInit(options),
                    ConstructorParameterMetadataInitializer = KeyInputDownEventCtorParamInit,
                    SerializeHandler = KeyInputDownEventSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Visual.KeyInputDownEvent>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Lists two properties, PhysicalKey then Modifiers. Both setters throw, so deserialization
        /// fills them only through the constructor.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] KeyInputDownEventPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[2];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.KeyInputDownEvent),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Visual.KeyInputDownEvent)obj).PhysicalKey,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = nameof(global::CynoNor.DiagnosticsProtocol.Visual.KeyInputDownEvent.PhysicalKey),
                JsonPropertyName = null
            };

            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);

            // Modifiers is declared on InputEvent, so its DeclaringType and getter use InputEvent,
            // and a KeyInputDownEvent instance is read through that type.
            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Visual.InputEventModifiers>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.InputEvent),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Visual.InputEvent)obj).Modifiers,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = nameof(global::CynoNor.DiagnosticsProtocol.Visual.InputEvent.Modifiers),
                JsonPropertyName = null
            };

            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);
            return properties;
        }

        /// <summary>
        /// Writes a KeyInputDownEvent directly. A null instance becomes JSON null; otherwise the
        /// output is an object holding the key and then the modifiers.
        /// </summary>
        private void KeyInputDownEventSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Visual.KeyInputDownEvent value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            // A null PhysicalKey is written as a JSON null value under its property name rather
            // than being left out.
            writer.WriteString(PropName_PhysicalKey, value.PhysicalKey);
            // The name must be written first so that the value serialized on the next line lands
            // as this property's value.
            writer.WritePropertyName(PropName_Modifiers);
            // Delegates to this context's InputEventModifiers type info, so the modifiers come out
            // through the enum's metadata, as a name string when the string-enum converter was
            // built.
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.Modifiers, InputEventModifiers);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Lists the constructor parameters for KeyInputDownEvent. Their names and positions line
        /// up with the args indexes the creator casts.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] KeyInputDownEventCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                // Neither parameter has a default, so the null and None given as DefaultValue are
                // only the types' default values.
                Name = "PhysicalKey",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null
            },
            new()
            {
                Name = "Modifiers",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.InputEventModifiers),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = global::CynoNor.DiagnosticsProtocol.Visual.InputEventModifiers.None
            },
        };

        /// <summary>
        /// Each of these properties resolves its type info through Options.GetTypeInfo on first
        /// access and keeps it in a backing field, so later reads return the same instance.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.InputEventResponse> InputEventResponse
        {
            // The cast requires Options to return metadata of the exact generic type requested. A
            // null result leaves the field empty, so the next read asks again.
            get => _InputEventResponse ?? (_InputEventResponse = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.InputEventResponse>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Visual.InputEventResponse)));
        }

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.InvalidateElementKind> InvalidateElementKind
        {
            get => _InvalidateElementKind ?? (_InvalidateElementKind = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.InvalidateElementKind>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Visual.InvalidateElementKind)));
        }

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.KeyInputDownEvent> KeyInputDownEvent
        {
            get => _KeyInputDownEvent ?? (_KeyInputDownEvent = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.KeyInputDownEvent>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Visual.KeyInputDownEvent)));
        }

        /// <summary>
        /// KeyInputUpEvent is cached the same way, from whatever metadata Options.GetTypeInfo
        /// yields for that type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.KeyInputUpEvent> KeyInputUpEvent
        {
            get => _KeyInputUpEvent ?? (_KeyInputUpEvent = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.KeyInputUpEvent>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Visual.KeyInputUpEvent)));
        }
    }
}
#pragma warning restore
#nullable restore
