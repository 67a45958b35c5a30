/*
 * Supplies System.Text.Json source-generated metadata for two protocol types, a key-up input event
 * and a multi-binding diagnostic, as part of one serializer context. For each type a Create_
 * method first asks TryGetTypeInfoForRuntimeCustomConverter for metadata. If none comes back, it
 * builds object metadata from a constructor-based creator, a lazy property initializer,
 * constructor parameter descriptions and, for the key-up event, a fast-path serialize handler. The
 * key-up event writes its two properties directly, hands the modifiers value to separate type
 * metadata, and is read back through its two-argument constructor. The multi-binding diagnostic's
 * metadata is reached through a public property that resolves it from the context's Options and
 * caches it.
 */
namespace CynoNor.DiagnosticsProtocol.Serialization {
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using System.Text.Json.Serialization.Metadata;
    
    
    /// <summary>
    /// Source-generation–based <see cref="T:System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver" /> for new-gen DevTools protocol types.
    /// </summary>
    internal partial class DevToolsSourceGenerationContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver {
        
        /// <summary>
        /// Returns metadata for KeyInputUpEvent; whichever path produced it, the result is stamped
        /// with this context as its originating resolver before it is returned.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.KeyInputUpEvent> Create_KeyInputUpEvent(global::System.Text.Json.JsonSerializerOptions options) {
            global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.KeyInputUpEvent> objectInfo;
            // When the helper returns true, objectInfo already holds usable metadata, so the whole
            // object description below is skipped and that metadata is used as is.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Visual.KeyInputUpEvent>(options, out objectInfo)) {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Visual.KeyInputUpEvent> objectInfo0 = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Visual.KeyInputUpEvent>() {
                    // No parameterless creator is given, so deserialization goes through the
                    // constructor delegate, which passes args[0] as the physical key string and
                    // args[1] as the modifiers, matching Position 0 and 1 in
                    // KeyInputUpEventCtorParamInit.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = new System.Func<object[], global::CynoNor.DiagnosticsProtocol.Visual.KeyInputUpEvent>((global::System.Object[] args) => new global::CynoNor.DiagnosticsProtocol.Visual.KeyInputUpEvent(((string)(args[0])), ((global::CynoNor.DiagnosticsProtocol.Visual.InputEventModifiers)(args[1])))),
                    PropertyMetadataInitializer = _ => KeyInputUpEventPropInit(options),
                    ConstructorParameterMetadataInitializer = KeyInputUpEventCtorParamInit,
                    SerializeHandler = KeyInputUpEventSerializeHandler,
                };
                objectInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Visual.KeyInputUpEvent>(options, objectInfo0);
                // Left at default, so number handling for this type falls back to whatever the
                // options specify.
                objectInfo.NumberHandling = default;
            }
            // Set outside the if, so metadata coming from the custom-converter path is also
            // attributed to this context.
            objectInfo.OriginatingResolver = this;
            return objectInfo;
        }
        
        /// <summary>
        /// Builds the two property descriptions in order, index 0 for PhysicalKey and index 1 for
        /// Modifiers; it runs only when the library invokes PropertyMetadataInitializer, using the
        /// options captured in Create_KeyInputUpEvent.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] KeyInputUpEventPropInit(global::System.Text.Json.JsonSerializerOptions options) {
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[2];
            
            // Both setters throw, so property values can only arrive through the constructor; the
            // getters are what reflection-free serialization reads.
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>() {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.KeyInputUpEvent),
                Converter = null,
                Getter = static (obj) => ((global::CynoNor.DiagnosticsProtocol.Visual.KeyInputUpEvent)obj).PhysicalKey,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "PhysicalKey",
                JsonPropertyName = null,
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
            
            // Modifiers is declared on InputEvent, so DeclaringType names that type and the getter
            // casts the incoming object to InputEvent rather than to KeyInputUpEvent.
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Visual.InputEventModifiers> info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Visual.InputEventModifiers>() {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.InputEvent),
                Converter = null,
                Getter = static (obj) => ((global::CynoNor.DiagnosticsProtocol.Visual.InputEvent)obj).Modifiers,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Modifiers",
                JsonPropertyName = null,
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::CynoNor.DiagnosticsProtocol.Visual.InputEventModifiers>(options, info1);
            
            return properties;
        }
        
        /// <summary>
        /// Writes the event without consulting the property metadata: a null instance becomes a
        /// JSON null, otherwise an object with the physical key followed by the modifiers.
        /// </summary>
        private void KeyInputUpEventSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Visual.KeyInputUpEvent value) {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            
            writer.WriteStartObject();
            // The key is written as a JSON string under the name held in PropName_PhysicalKey; a
            // null key is written as a JSON null value.
            writer.WriteString(PropName_PhysicalKey, ((global::CynoNor.DiagnosticsProtocol.Visual.KeyInputUpEvent)value).PhysicalKey);
            // The name is written on its own because the value comes from the serializer call
            // below, which writes only a value at the writer's current position.
            writer.WritePropertyName(PropName_Modifiers);
            // Serializing through the InputEventModifiers type metadata lets that metadata decide
            // how the modifiers value is represented, instead of this handler choosing a format.
            global::System.Text.Json.JsonSerializer.Serialize(writer, ((global::CynoNor.DiagnosticsProtocol.Visual.KeyInputUpEvent)value).Modifiers, InputEventModifiers);
            
            writer.WriteEndObject();
        }
        
        /// <summary>
        /// Describes the constructor's parameters; each Position must agree with the args index
        /// that the constructor delegate reads, and each Name is what incoming JSON property names
        /// are matched against.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] KeyInputUpEventCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] {
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues()
            {
                Name = "PhysicalKey",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues()
            {
                Name = "Modifiers",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.InputEventModifiers),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = global::CynoNor.DiagnosticsProtocol.Visual.InputEventModifiers.None,
            }};
        
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.MultiBindingDiagnostic> MultiBindingDiagnostic {
            // The first read resolves the metadata through Options.GetTypeInfo and stores it in
            // _MultiBindingDiagnostic; later reads return the stored instance without another
            // lookup.
            get => this._MultiBindingDiagnostic ?? (this._MultiBindingDiagnostic = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.MultiBindingDiagnostic>)this.Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Visual.MultiBindingDiagnostic)));
        }
        
        /// <summary>
        /// Builds MultiBindingDiagnostic metadata on the same pattern as Create_KeyInputUpEvent,
        /// except that the creator calls a parameterless constructor and fills members through an
        /// object initializer.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.MultiBindingDiagnostic> Create_MultiBindingDiagnostic(global::System.Text.Json.JsonSerializerOptions options) {
            global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.MultiBindingDiagnostic> objectInfo;
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Visual.MultiBindingDiagnostic>(options, out objectInfo)) {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Visual.MultiBindingDiagnostic> objectInfo0 = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Visual.MultiBindingDiagnostic>() {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = new System.Func<object[], global::CynoNor.DiagnosticsProtocol.Visual.MultiBindingDiagnostic>((global::System.Object[] args) => new global::CynoNor.DiagnosticsProtocol.Visual.MultiBindingDiagnostic() {
                            // The eight arguments are read by index, from args[0] for Bindings
                            // through args[7] for Validation, so their order has to line up with
                            // the parameter descriptions from MultiBindingDiagnosticCtorParamInit.
                            Bindings = ((global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Visual.ExpressionDiagnostic>)(args[0])),
                            Converter = ((global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectReference)(args[1])),
                            ConverterCulture = ((string)(args[2])),
                            ConverterParameter = ((global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant)(args[3])),
                            TargetNullValue = ((global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant)(args[4])),
                            FallbackValue = ((global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant)(args[5])),
                            StringFormat = ((string)(args[6])),
                            Validation = ((global::CynoNor.DiagnosticsProtocol.Visual.ExpressionValidation)(args[7])),
                        }),
                    PropertyMetadataInitializer = _ => MultiBindingDiagnosticPropInit(options),
                    ConstructorParameterMetadataInitializer = MultiBindingDiagnosticCtorParamInit,
                    SerializeHandler = MultiBindingDiagnosticSerializeHandler,
                };
                objectInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Visual.MultiBindingDiagnostic>(options, objectInfo0);
                // As for the key-up event, no type-level number handling is set, so the options
                // decide.
                objectInfo.NumberHandling = default;
            }
            // Assigned on both paths so the returned metadata always records this context as its
            // resolver.
            objectInfo.OriginatingResolver = this;
            return objectInfo;
        }
    }
}
