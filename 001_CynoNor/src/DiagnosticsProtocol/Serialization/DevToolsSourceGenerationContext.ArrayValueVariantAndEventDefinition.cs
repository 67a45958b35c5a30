/*
 * Supplies System.Text.Json source-generation metadata for ArrayValueVariant and EventDefinition
 * as part of the shared serializer context. For ArrayValueVariant, the property initializer, the
 * constructor-parameter list and the fast-path serialize handler all cover the same three members
 * in the same order: ValueAsJson, ElementTypeReference, DisplayPreview. Because the property
 * setters throw, deserialized values can only enter through the parameterized constructor that the
 * parameter metadata describes. EventDefinition type info is resolved through Options the first
 * time it is requested and then cached. Create_EventDefinition uses a registered custom converter
 * when there is one and otherwise builds object metadata with a constructor-based creator.
 */
#pragma warning disable CS0618 // Type or member is obsolete
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

using CynoNor.DiagnosticsProtocol.Runtime;

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    internal partial class DevToolsSourceGenerationContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// Array slots 0, 1 and 2 hold ValueAsJson, ElementTypeReference and DisplayPreview. Each
        /// getter casts the boxed instance to ArrayValueVariant. Each setter throws because the
        /// properties are init-only, so serialization reads them and deserialization fills them
        /// through the constructor.
        /// </summary>
        private static JsonPropertyInfo[] ArrayValueVariantPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[3];

            // Converter is null, so the converter for JsonArray comes from the options.
            // JsonPropertyName is null, so the JSON name is PropertyName, adjusted by any naming
            // policy set in the options.
            var valueAsJsonProp = new JsonPropertyInfoValues<global::System.Text.Json.Nodes.JsonArray>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(ArrayValueVariant),
                Converter = null,
                Getter = static obj => ((ArrayValueVariant)obj).ValueAsJson,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ValueAsJson",
                JsonPropertyName = null
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, valueAsJsonProp);

            var elementTypeReferenceProp = new JsonPropertyInfoValues<TypeReference>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(ArrayValueVariant),
                Converter = null,
                Getter = static obj => ((ArrayValueVariant)obj).ElementTypeReference,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ElementTypeReference",
                JsonPropertyName = null
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, elementTypeReferenceProp);

            var displayPreviewProp = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(ArrayValueVariant),
                Converter = null,
                Getter = static obj => ((ArrayValueVariant)obj).DisplayPreview,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "DisplayPreview",
                JsonPropertyName = null
            };

            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, displayPreviewProp);

            return properties;
        }

        /// <summary>
        /// A null value writes a JSON null literal and returns before WriteStartObject, so start
        /// and end object calls stay balanced. Nested values are delegated to the context's
        /// JsonArray and TypeReference type infos rather than resolved at run time.
        /// </summary>
        private void ArrayValueVariantSerializeHandler(Utf8JsonWriter writer, ArrayValueVariant value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            // Property names are written from the PropName_ fields of the context, and the order
            // matches the property metadata.
            writer.WritePropertyName(PropName_ValueAsJson);
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.ValueAsJson, JsonArray);
            writer.WritePropertyName(PropName_ElementTypeReference);
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.ElementTypeReference, TypeReference);
            // A null DisplayPreview is written as a JSON null rather than skipped.
            writer.WriteString(PropName_DisplayPreview, value.DisplayPreview);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Position is the index into the argument array handed to the constructor delegate. The
        /// names and positions here must stay in step with the constructor and with the property
        /// metadata above.
        /// </summary>
        private static JsonParameterInfoValues[] ArrayValueVariantCtorParamInit() => new JsonParameterInfoValues[]
        {
            new JsonParameterInfoValues
            {
                Name = "ValueAsJson",
                ParameterType = typeof(global::System.Text.Json.Nodes.JsonArray),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null
            },

            new JsonParameterInfoValues
            {
                Name = "ElementTypeReference",
                ParameterType = typeof(TypeReference),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null
            },
            new JsonParameterInfoValues
            {
                Name = "DisplayPreview",
                ParameterType = typeof(string),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null
            }
        };

        /// <summary>
        /// The first access resolves the type info through Options.GetTypeInfo and stores it in
        /// _EventDefinition. Later accesses return the stored instance.
        /// </summary>
        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.EventDefinition> EventDefinition
            => _EventDefinition ??= (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.EventDefinition>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Runtime.EventDefinition));

        private JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.EventDefinition> Create_EventDefinition(JsonSerializerOptions options)
        {
            // When the options supply a custom converter for EventDefinition, the type info built
            // for that converter is used and no object metadata is created.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Runtime.EventDefinition>(options, out JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.EventDefinition> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.EventDefinition> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Runtime.EventDefinition((global::CynoNor.DiagnosticsProtocol.Runtime.MemberId)args[0], (string)args[1])
                    {
                        EventArgsType = (global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference)args[2],
                        IsRouted = (bool)args[3],
                        DeclaringType = (global::CynoNor.DiagnosticsProtocol.Runtime.TypeReference)args[4]
                    },
                    PropertyMetadataInitializer = _ => EventDefinitionPropInit(options),
                    ConstructorParameterMetadataInitializer = EventDefinitionCtorParamInit,
                    SerializeHandler = EventDefinitionSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                // Null leaves number handling to the options' default.
                jsonTypeInfo.NumberHandling = null;
            }

            // Set in both branches, so this context is recorded as the resolver for the returned
            // type info whether or not a custom converter was used.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
