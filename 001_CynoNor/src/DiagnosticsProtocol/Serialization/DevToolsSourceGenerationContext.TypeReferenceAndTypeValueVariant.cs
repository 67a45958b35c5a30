/*
 * Supplies System.Text.Json metadata for TypeReference and TypeValueVariant so this serializer
 * context can read and write them. Each Create_ method first checks whether the options carry a
 * custom converter for the type. If not, it builds object metadata in which reading goes through a
 * parameterized constructor, matched by name and position to a parameter list, while writing reads
 * the public getters. TypeValueVariant also gets a hand-written serialize handler that writes the
 * nested TypeReference through that type's own metadata. The public properties resolve their
 * metadata lazily and cache it in backing fields.
 */
namespace CynoNor.DiagnosticsProtocol.Serialization
{
    using System;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using System.Text.Json.Serialization.Metadata;

    internal partial class DevToolsSourceGenerationContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// If the options supply a custom converter for TypeReference, that converter's metadata is
        /// used as is and no object metadata is built.
        /// </summary>
        private JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference> Create_TypeReference(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference>(options, out JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference>? jsonTypeInfo))
            {
                JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference> objectInfo = new JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference>
                {
                    // The args indexes follow the Position values in TypeReferenceCtorParamInit: 0
                    // is Id, 1 is Namespace and 2 is Name. Reordering either list without the
                    // other breaks these casts or swaps the Namespace and Name strings.
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference((global::CynoNor.DiagnosticsProtocol.Runtime.TypeId)args[0], (string)args[1], (string)args[2]),
                    PropertyMetadataInitializer = _ => TypeReferencePropInit(options),
                    ConstructorParameterMetadataInitializer = TypeReferenceCtorParamInit,
                };
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                // A null NumberHandling leaves number handling to whatever the options specify.
                jsonTypeInfo.NumberHandling = null;
            }

            // This runs on both branches, so even converter-backed metadata reports this context
            // as its resolver.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Four properties are returned but the constructor takes only three. FullName has no
        /// setter and no constructor parameter, so it is written on serialize but cannot be filled
        /// on deserialize.
        /// </summary>
        private static JsonPropertyInfo[] TypeReferencePropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[4];
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.TypeId>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference)obj).Id,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Id",
                JsonPropertyName = null,
            });
            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference)obj).Namespace,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Namespace",
                JsonPropertyName = null,
            });
            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference)obj).Name,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Name",
                JsonPropertyName = null,
            });
            properties[3] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference)obj).FullName,
                Setter = null,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "FullName",
                JsonPropertyName = null,
            });
            return properties;
        }

        /// <summary>
        /// The parameter names match the property names, which lets values read from JSON
        /// properties be passed to the matching constructor arguments.
        /// </summary>
        private static JsonParameterInfoValues[] TypeReferenceCtorParamInit() => new JsonParameterInfoValues[]
        {
            new JsonParameterInfoValues
            {
                // HasDefaultValue is false for all three parameters, so none is treated as
                // optional in the constructor signature.
                Name = "Id",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.TypeId),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = default(global::CynoNor.DiagnosticsProtocol.Runtime.TypeId)!,
            },
            new JsonParameterInfoValues
            {
                Name = "Namespace",
                ParameterType = typeof(string),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
            },
            new JsonParameterInfoValues
            {
                Name = "Name",
                ParameterType = typeof(string),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
            },
        };

        /// <summary>
        /// On first access the metadata is fetched through Options.GetTypeInfo and stored in
        /// _TypeValueVariant. Later calls return the cached instance. Two threads reaching this at
        /// once may each fetch it, and the last assignment is the one kept.
        /// </summary>
        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.TypeValueVariant> TypeValueVariant
        {
            get => _TypeValueVariant ?? (_TypeValueVariant = (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.TypeValueVariant>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Runtime.TypeValueVariant)));
        }

        private JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.TypeValueVariant> Create_TypeValueVariant(JsonSerializerOptions options)
        {
            // The structure matches Create_TypeReference, with the addition of a serialize
            // handler.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Runtime.TypeValueVariant>(options, out JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.TypeValueVariant>? jsonTypeInfo))
            {
                JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.TypeValueVariant> objectInfo = new JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.TypeValueVariant>
                {
                    // The single constructor argument at position 0 is the TypeReference. It is
                    // cast from args without a null check, so a null read from JSON is passed
                    // through as null.
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Runtime.TypeValueVariant((global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference)args[0]),
                    PropertyMetadataInitializer = _ => TypeValueVariantPropInit(options),
                    ConstructorParameterMetadataInitializer = TypeValueVariantCtorParamInit,
                    SerializeHandler = TypeValueVariantSerializeHandler,
                };
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// There is one property, and it pairs with the single constructor parameter in
        /// TypeValueVariantCtorParamInit.
        /// </summary>
        private static JsonPropertyInfo[] TypeValueVariantPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[1];
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.TypeValueVariant),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Runtime.TypeValueVariant)obj).TypeReference,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "TypeReference",
                JsonPropertyName = null,
            });
            return properties;
        }

        /// <summary>
        /// The output is either a JSON null or an object with one member holding the nested
        /// TypeReference.
        /// </summary>
        private void TypeValueVariantSerializeHandler(System.Text.Json.Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Runtime.TypeValueVariant value)
        {
            // A null variant is written as a JSON null rather than an empty object.
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            // The property name comes from a shared field, so it must stay equal to the
            // "TypeReference" name used in the property metadata for output to agree with what the
            // reader expects.
            writer.WritePropertyName(PropName_TypeReference);
            // The nested value is serialized through the context's TypeReference metadata, which
            // keeps any custom converter registered for TypeReference in effect inside the
            // variant.
            JsonSerializer.Serialize(writer, value.TypeReference, TypeReference);
            writer.WriteEndObject();
        }

        private static JsonParameterInfoValues[] TypeValueVariantCtorParamInit() => new JsonParameterInfoValues[]
        {
            new JsonParameterInfoValues
            {
                Name = "TypeReference",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
            },
        };
        /// <summary>
        /// This property uses the same lazy fetch-and-cache pattern as TypeValueVariant, with
        /// _UnsetValueVariant as the cache field.
        /// </summary>
        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.UnsetValueVariant> UnsetValueVariant => _UnsetValueVariant ?? (_UnsetValueVariant = (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.UnsetValueVariant>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Runtime.UnsetValueVariant)));
    }
}
