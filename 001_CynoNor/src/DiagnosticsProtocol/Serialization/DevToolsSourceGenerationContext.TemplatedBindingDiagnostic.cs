/*
 * Supplies System.Text.Json source-generated metadata for two protocol types, so they can be
 * serialized and deserialized without reflection. For TemplatedBindingDiagnostic it builds six
 * property descriptors whose setters reject writes. It pairs them with a matching list of six
 * constructor parameters, through which deserialized values arrive, and a fast path that writes
 * the object straight to a Utf8JsonWriter by handing nested values to other handlers of this
 * context. For TextInputInputEvent it exposes a cached JsonTypeInfo and the factory that builds
 * it, which prefers any converter the options supply at runtime.
 */
namespace CynoNor.DiagnosticsProtocol.Serialization {
    using System;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using System.Text.Json.Serialization.Metadata;
    using System.Numerics;

    #pragma warning disable CS8769 // Nullability of reference types in type doesn't match implemented member (possibly because of nullability attributes).
    internal partial class DevToolsSourceGenerationContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// Builds the descriptors for TemplatedBindingDiagnostic's members. The array index fixes
        /// property order, and each entry reads its value by casting the boxed object to the
        /// declaring type recorded beside it.
        /// </summary>
        private static JsonPropertyInfo[] TemplatedBindingDiagnosticPropInit(JsonSerializerOptions options)
        {
            // Six slots, one per serialized property, and every slot from 0 to 5 is filled below,
            // so adding a property needs a larger array.
            var properties = new JsonPropertyInfo[6];

            // Every setter in this method throws because the properties are init-only. Their
            // deserialized values are passed to the constructor described by
            // TemplatedBindingDiagnosticCtorParamInit instead of being assigned afterwards.
            var info0 = new JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyReference>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.TemplatedBindingDiagnostic),
                Converter = null,
                Getter = static (obj) => ((global::CynoNor.DiagnosticsProtocol.Visual.TemplatedBindingDiagnostic)obj).Property,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Property",
                JsonPropertyName = null,
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);
            // Marked required, so deserialization fails when the JSON lacks a Property member.
            // Mode is handled the same way below, while entries 2 to 5 stay optional.
            properties[0].IsRequired = true;

            var info2 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.TemplatedBindingDiagnostic),
                Converter = null,
                Getter = static (obj) => ((global::CynoNor.DiagnosticsProtocol.Visual.TemplatedBindingDiagnostic)obj).Mode,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Mode",
                JsonPropertyName = null,
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info2);
            properties[1].IsRequired = true;

            var info3 = new JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectReference>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.TemplatedBindingDiagnostic),
                Converter = null,
                Getter = static (obj) => ((global::CynoNor.DiagnosticsProtocol.Visual.TemplatedBindingDiagnostic)obj).Converter,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Converter",
                JsonPropertyName = null,
            };
            // Converter is not marked required, so JSON without it does not raise an error for a
            // missing member.
            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info3);

            var info5 = new JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.TemplatedBindingDiagnostic),
                Converter = null,
                Getter = static (obj) => ((global::CynoNor.DiagnosticsProtocol.Visual.TemplatedBindingDiagnostic)obj).ConverterParameter,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ConverterParameter",
                JsonPropertyName = null,
            };
            properties[3] = JsonMetadataServices.CreatePropertyInfo(options, info5);

            var info6 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.TemplatedBindingDiagnostic),
                Converter = null,
                Getter = static (obj) => ((global::CynoNor.DiagnosticsProtocol.Visual.TemplatedBindingDiagnostic)obj).ConverterCulture,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ConverterCulture",
                JsonPropertyName = null
            };
            properties[4] = JsonMetadataServices.CreatePropertyInfo(options, info6);

            // Unlike the other five entries, Validation is recorded with ExpressionDiagnostic as
            // its declaring type, and its getter casts to that type before reading the value.
            var info7 = new JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Visual.ExpressionValidation>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.ExpressionDiagnostic),
                Converter = null,
                Getter = static (obj) => ((global::CynoNor.DiagnosticsProtocol.Visual.ExpressionDiagnostic)obj).Validation,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Validation",
                JsonPropertyName = null
            };
            properties[5] = JsonMetadataServices.CreatePropertyInfo(options, info7);

            // The order of the returned array matches the order the serialize handler writes
            // members, from Property through Validation.
            return properties;
        }

        /// <summary>
        /// Writes the object in one pass without consulting the descriptors above, so any change to
        /// the property list has to be mirrored here by hand.
        /// </summary>
        private void TemplatedBindingDiagnosticSerializeHandler(Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Visual.TemplatedBindingDiagnostic value)
        {
            // A null instance becomes a JSON null literal instead of an object.
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            // Each name is written first, from the PropName_ fields, so the nested handler that
            // follows only has to emit the value itself.
            writer.WritePropertyName(PropName_Property);
            PropertyReferenceSerializeHandler(writer, value.Property);
            // Name and value go out in one call; a null Mode becomes a JSON null value rather than
            // an omitted member.
            writer.WriteString(PropName_Mode, value.Mode);
            writer.WritePropertyName(PropName_Converter);
            RuntimeObjectReferenceSerializeHandler(writer, value.Converter);
            writer.WritePropertyName(PropName_ConverterParameter);
            // ConverterParameter goes through JsonSerializer with this context's ValueVariant type
            // info rather than a direct handler, so whatever converter or metadata that type info
            // carries decides its JSON shape.
            JsonSerializer.Serialize(writer, value.ConverterParameter, ValueVariant);
            writer.WriteString(PropName_ConverterCulture, value.ConverterCulture);
            // Validation comes last, matching index 5 in both the property list and the
            // constructor parameter list.
            writer.WritePropertyName(PropName_Validation);
            ExpressionValidationSerializeHandler(writer, value.Validation);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Describes the constructor parameters for deserialization. Each Name matches a
        /// PropertyName above, so a JSON member is routed to the parameter at that Position, and
        /// positions 0 to 5 give the argument order the constructor receives.
        /// </summary>
        private static JsonParameterInfoValues[] TemplatedBindingDiagnosticCtorParamInit() => [
            new()
            {
                Name = "Property",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.PropertyReference),
                Position = 0
            },
            new()
            {
                Name = "Mode",
                ParameterType = typeof(string),
                Position = 1
            },
            new()
            {
                Name = "Converter",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectReference),
                Position = 2
            },
            new()
            {
                Name = "ConverterParameter",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant),
                Position = 3
            },
            new()
            {
                Name = "ConverterCulture",
                ParameterType = typeof(string),
                Position = 4
            },
            new()
            {
                Name = "Validation",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.ExpressionValidation),
                Position = 5
            }
        ];

        /// <summary>
        /// On first read, the type info is resolved through Options and stored in
        /// _TextInputInputEvent; later reads return the stored instance without another lookup.
        /// </summary>
        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.TextInputInputEvent> TextInputInputEvent
        {
            get => _TextInputInputEvent ??= (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.TextInputInputEvent>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Visual.TextInputInputEvent));
        }

        /// <summary>
        /// Builds the metadata for TextInputInputEvent from the given options. Property and
        /// constructor details are deferred to initializer delegates rather than built here.
        /// </summary>
        private JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.TextInputInputEvent> Create_TextInputInputEvent(JsonSerializerOptions options)
        {
            // When the options hold a converter for this type, that converter's type info is used
            // as is, and the generated object metadata below is skipped.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Visual.TextInputInputEvent>(options, out JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.TextInputInputEvent> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Visual.TextInputInputEvent>
                {
                    // With no parameterless creator, instances come only from the two-argument
                    // constructor: args[0] is cast to string and args[1] to InputEventModifiers,
                    // so TextInputInputEventCtorParamInit must list its parameters in that order.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Visual.TextInputInputEvent((string)args[0], (global::CynoNor.DiagnosticsProtocol.Visual.InputEventModifiers)args[1]),
                    PropertyMetadataInitializer = _ => TextInputInputEventPropInit(options),
                    ConstructorParameterMetadataInitializer = TextInputInputEventCtorParamInit,
                    SerializeHandler = TextInputInputEventSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Visual.TextInputInputEvent>(options, objectInfo);
                // Null leaves number handling to whatever the options specify rather than
                // overriding it for this type.
                jsonTypeInfo.NumberHandling = null;
            }

            // Set on both paths, so even a converter-backed type info reports this context as the
            // resolver that produced it.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
