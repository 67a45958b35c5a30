/*
 * Supplies System.Text.Json source-generated metadata for PropertyReference and PropertyValue
 * inside a partial JsonSerializerContext. For PropertyReference it builds five property
 * descriptors, four constructor-parameter descriptors and a fast-path writer that emits the JSON
 * object directly. For PropertyValue it exposes a lazily cached JsonTypeInfo built by
 * Create_PropertyValue. The property and constructor metadata work as a pair. Setters here either
 * throw or are absent, so on read, values reach a new PropertyReference through constructor
 * parameters matched by name.
 */
namespace CynoNor.DiagnosticsProtocol.Serialization
{
    internal partial class DevToolsSourceGenerationContext : global::System.Text.Json.Serialization.JsonSerializerContext
    {
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] PropertyReferencePropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            // The array size must equal the five descriptors filled below, and indices 0 to 4 fix
            // the order in which the metadata lists them.
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[5];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.PropertyReference),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.PropertyReference)obj).PropertyType,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "PropertyType",
                JsonPropertyName = null
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);
            // Marked required, so JSON without a "PropertyType" member makes deserialization fail
            // rather than leaving the value unset.
            properties[0].IsRequired = true;

            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.MemberId>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.MemberDefinition),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.MemberDefinition)obj).Id,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Id",
                JsonPropertyName = null
            };
            // Id and Name are not marked required, so when they are missing from the JSON the
            // constructor receives default(MemberId) and null.
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);

            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.MemberDefinition),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.MemberDefinition)obj).Name,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Name",
                JsonPropertyName = null
            };
            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info2);

            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.MemberDefinition),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.MemberDefinition)obj).DeclaringType,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "DeclaringType",
                JsonPropertyName = null
            };
            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info3);
            // DeclaringType is required like PropertyType, so a missing "DeclaringType" member
            // also fails deserialization.
            properties[3].IsRequired = true;

            var info4 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.MemberDefinition),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.MemberDefinition)obj).FullName,
                Setter = null,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "FullName",
                JsonPropertyName = null
            };
            properties[4] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info4);

            return properties;
        }

        private void PropertyReferenceSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Runtime.PropertyReference value)
        {
            // A null reference is written as the JSON literal null instead of an empty object.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            // Members are written in the same order as the metadata indices. The reader matches
            // them to constructor parameters by name, so the different parameter order below is
            // harmless.
            writer.WriteStartObject();
            writer.WritePropertyName(PropName_PropertyType);
            // Nested TypeReference values go through the context's TypeReference type info, so
            // they follow that type's own converter or fast path.
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.PropertyType, TypeReference);

            writer.WritePropertyName(PropName_Id);
            // Id is written by calling its serialize handler directly rather than going through
            // JsonSerializer.
            MemberIdSerializeHandler(writer, value.Id);

            // Utf8JsonWriter.WriteString writes JSON null when the string is null, so a missing
            // Name still produces the property.
            writer.WriteString(PropName_Name, value.Name);

            writer.WritePropertyName(PropName_DeclaringType);
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.DeclaringType, TypeReference);

            // FullName is written even though deserialization never assigns it back.
            writer.WriteString(PropName_FullName, value.FullName);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Positions 0 to 3 must match the argument order of the PropertyReference constructor, and
        /// the names link each argument to its JSON property. FullName has no entry, which matches
        /// its null setter.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] PropertyReferenceCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Id",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.MemberId),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = default(global::CynoNor.DiagnosticsProtocol.Runtime.MemberId)!
            },
            new()
            {
                Name = "Name",
                ParameterType = typeof(string),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = default(string)!
            },
            new()
            {
                Name = "PropertyType",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference),
                Position = 2
            },
            new()
            {
                Name = "DeclaringType",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference),
                Position = 3
            }
        };

        /// <summary>
        /// The first access resolves the type info through Options.GetTypeInfo and stores it in
        /// _PropertyValue. Later accesses return the stored instance.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyValue> PropertyValue => _PropertyValue ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyValue>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Runtime.PropertyValue));

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyValue> Create_PropertyValue(global::System.Text.Json.JsonSerializerOptions options)
        {
            // If the helper returns a type info for a runtime custom converter, building the
            // object metadata is skipped, and only the resolver assignment below applies.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyValue>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyValue> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.PropertyValue>
                {
                    // With no parameterless creator, every deserialized PropertyValue is built by
                    // the parameterized creator on the next line.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Runtime.PropertyValue((global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant)args[0], (global::CynoNor.DiagnosticsProtocol.Runtime.PropertyValueSource)args[1]) { Expression = (global::CynoNor.DiagnosticsProtocol.Visual.ExpressionDiagnostic)args[2] },
                    PropertyMetadataInitializer = _ => PropertyValuePropInit(options),
                    ConstructorParameterMetadataInitializer = static () => PropertyValueCtorParamInit(),
                    SerializeHandler = PropertyValueSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                // Null leaves number handling at the setting given by the options rather than
                // overriding it for this type.
                jsonTypeInfo.NumberHandling = null;
            }

            // Both the converter path and the generated path end here, so either type info records
            // this context as its originating resolver.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
