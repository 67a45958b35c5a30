/*
 * Builds System.Text.Json metadata and writers for binding and expression diagnostics, in one part
 * of a partial serializer context. BindingDiagnosticSerializeHandler writes its object directly,
 * in a fixed property order. It hands nested values to other handlers in the context, and
 * ValueVariant values to JsonSerializer with the ValueVariant type info. ExpressionDiagnostic and
 * ExpressionValidation each expose a lazily cached JsonTypeInfo fetched through Options, and a
 * Create_ method that builds metadata unless a runtime custom converter applies. Both types are
 * read back through parameterized constructor creators whose argument order follows the matching
 * CtorParamInit positions.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Visual;

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    internal partial class DevToolsSourceGenerationContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// Writes one JSON object whose members follow the order of the write calls below, from
        /// Description down to Validation; a value equal to default becomes a JSON null instead of
        /// an object.
        /// </summary>
        private void BindingDiagnosticSerializeHandler(Utf8JsonWriter writer, BindingDiagnostic value)
        {
            if (value == default)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            // WriteString with a null string writes a JSON null, so a missing description still
            // produces the member.
            writer.WriteString(PropName_Description, value.Description);
            writer.WriteString(PropName_UpdateSourceTrigger, value.UpdateSourceTrigger);
            writer.WriteString(PropName_Mode, value.Mode);
            // The name is written on its own because RuntimeObjectReferenceSerializeHandler writes
            // only the value, which may itself be null.
            writer.WritePropertyName(PropName_Source);
            RuntimeObjectReferenceSerializeHandler(writer, value.Source);
            writer.WriteBoolean(PropName_IsSourceAttachedTreeNode, value.IsSourceAttachedTreeNode);
            writer.WritePropertyName(PropName_Converter);
            RuntimeObjectReferenceSerializeHandler(writer, value.Converter);
            writer.WriteString(PropName_ConverterCulture, value.ConverterCulture);
            writer.WritePropertyName(PropName_ConverterParameter);
            // ConverterParameter, TargetNullValue and FallbackValue go through the full serializer
            // with the ValueVariant type info, so any converter attached to that metadata is
            // applied.
            JsonSerializer.Serialize(writer, value.ConverterParameter, ValueVariant);
            writer.WritePropertyName(PropName_TargetNullValue);
            JsonSerializer.Serialize(writer, value.TargetNullValue, ValueVariant);
            writer.WritePropertyName(PropName_FallbackValue);
            JsonSerializer.Serialize(writer, value.FallbackValue, ValueVariant);
            writer.WriteString(PropName_StringFormat, value.StringFormat);
            writer.WritePropertyName(PropName_Validation);
            // Reuses the same handler that ExpressionValidation's fast path uses, so a null
            // Validation is written as null.
            ExpressionValidationSerializeHandler(writer, value.Validation);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Describes twelve constructor parameters at positions 0 to 11, in the same order the
        /// handler writes properties; on read, JSON members are matched to these parameters by
        /// Name.
        /// </summary>
        private static JsonParameterInfoValues[] BindingDiagnosticCtorParamInit() => new[]{
            new JsonParameterInfoValues{
                Name = "Description",
                ParameterType = typeof(string),
                Position = 0,
            },
            new JsonParameterInfoValues{
                Name = "UpdateSourceTrigger",
                ParameterType = typeof(string),
                Position = 1,
            },
            new JsonParameterInfoValues{
                Name = "Mode",
                ParameterType = typeof(string),
                Position = 2,
            },
            new JsonParameterInfoValues{
                Name = "Source",
                ParameterType = typeof(RuntimeObjectReference),
                Position = 3,
            },
            new JsonParameterInfoValues{
                Name = "IsSourceAttachedTreeNode",
                ParameterType = typeof(bool),
                Position = 4,
            },
            new JsonParameterInfoValues{
                Name = "Converter",
                ParameterType = typeof(RuntimeObjectReference),
                Position = 5,
            },
            new JsonParameterInfoValues{
                Name = "ConverterCulture",
                ParameterType = typeof(string),
                Position = 6,
            },
            new JsonParameterInfoValues{
                Name = "ConverterParameter",
                ParameterType = typeof(ValueVariant),
                Position = 7,
            },
            new JsonParameterInfoValues{
                Name = "TargetNullValue",
                ParameterType = typeof(ValueVariant),
                Position = 8,
            },
            new JsonParameterInfoValues{
                Name = "FallbackValue",
                ParameterType = typeof(ValueVariant),
                Position = 9,
            },
            new JsonParameterInfoValues{
                Name = "StringFormat",
                ParameterType = typeof(string),
                Position = 10,
            },
            new JsonParameterInfoValues{
                Name = "Validation",
                ParameterType = typeof(ExpressionValidation),
                Position = 11,
            }
        };

        /// <summary>
        /// The first read resolves the type info through Options and stores it in the backing
        /// field; later reads return the stored instance.
        /// </summary>
        public JsonTypeInfo<ExpressionDiagnostic> ExpressionDiagnostic { get => field ??= (JsonTypeInfo<ExpressionDiagnostic>)Options.GetTypeInfo(typeof(ExpressionDiagnostic)); }

        private JsonTypeInfo<ExpressionDiagnostic> Create_ExpressionDiagnostic(JsonSerializerOptions options)
        {
            // When the options carry a runtime custom converter for the type, the helper supplies
            // the type info and the metadata below is not built.
            if (!TryGetTypeInfoForRuntimeCustomConverter<ExpressionDiagnostic>(options, out JsonTypeInfo<ExpressionDiagnostic> jsonTypeInfo))
            {
                // With ObjectCreator null there is no parameterless path, so objects are built
                // only from the argument array: args[0] maps to Validation at position 0 of
                // ExpressionDiagnosticCtorParamInit. SerializeHandler is null, so writing goes
                // through the property metadata instead of a fast path.
                JsonObjectInfoValues<ExpressionDiagnostic> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new ExpressionDiagnostic { Validation = (ExpressionValidation)args[0] },
                    PropertyMetadataInitializer = _ => ExpressionDiagnosticPropInit(options),
                    ConstructorParameterMetadataInitializer = ExpressionDiagnosticCtorParamInit,
                    SerializeHandler = null
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                // A null NumberHandling leaves number handling to whatever the options specify.
                jsonTypeInfo.NumberHandling = null;
            }

            // Set in both branches, so type info from a custom converter is also tagged with this
            // context as its resolver.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static JsonPropertyInfo[] ExpressionDiagnosticPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[1];

            // The getter reads Validation for serialization; the setter throws because the value
            // arrives through the constructor argument and is never assigned afterwards.
            var info0 = new JsonPropertyInfoValues<ExpressionValidation>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(ExpressionDiagnostic),
                Converter = null,
                Getter = static obj => ((ExpressionDiagnostic)obj).Validation,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Validation",
                JsonPropertyName = null
            };

            // The single entry lets the reader find the Validation member and the writer emit it.
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

            return properties;
        }

        /// <summary>
        /// The Name must match the JSON member "Validation" for its value to land in args[0].
        /// </summary>
        private static JsonParameterInfoValues[] ExpressionDiagnosticCtorParamInit() => new[]{
            new JsonParameterInfoValues{
                Name = "Validation",
                ParameterType = typeof(ExpressionValidation),
                Position = 0,
            }
        };

        /// <summary>
        /// Same lazy caching as the ExpressionDiagnostic property: resolved on first read, reused
        /// afterwards.
        /// </summary>
        public JsonTypeInfo<ExpressionValidation> ExpressionValidation { get => field ??= (JsonTypeInfo<ExpressionValidation>)Options.GetTypeInfo(typeof(ExpressionValidation)); }

        private JsonTypeInfo<ExpressionValidation> Create_ExpressionValidation(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<ExpressionValidation>(options, out JsonTypeInfo<ExpressionValidation> jsonTypeInfo))
            {
                // Calls the positional constructor with args[0] as the bool and args[1] as the
                // RemoteException, matching positions 0 and 1 in
                // ExpressionValidationCtorParamInit. Unlike ExpressionDiagnostic, this type has a
                // fast-path SerializeHandler.
                JsonObjectInfoValues<ExpressionValidation> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new ExpressionValidation ( (bool)args[0], (RemoteException)args[1] ),
                    PropertyMetadataInitializer = _ => ExpressionValidationPropInit(options),
                    ConstructorParameterMetadataInitializer = ExpressionValidationCtorParamInit,
                    SerializeHandler = ExpressionValidationSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static JsonPropertyInfo[] ExpressionValidationPropInit(JsonSerializerOptions options)
        {
            // Two entries, DataValidationEnabled and Error, kept in the same order as the
            // constructor parameters.
            var properties = new JsonPropertyInfo[2];

            var info0 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(ExpressionValidation),
                Converter = null,
                Getter = static obj => ((ExpressionValidation)obj).DataValidationEnabled,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "DataValidationEnabled",
                JsonPropertyName = null
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

            // Error uses the RemoteException type's own metadata for both reading and writing,
            // because Converter is null.
            var info1 = new JsonPropertyInfoValues<RemoteException>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(ExpressionValidation),
                Converter = null,
                Getter = static obj => ((ExpressionValidation)obj).Error,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Error",
                JsonPropertyName = null
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

            return properties;
        }

        /// <summary>
        /// For an enabled validation with no error, this produces
        /// {"DataValidationEnabled":true,"Error":null}, with the names taken from the PropName
        /// fields.
        /// </summary>
        private void ExpressionValidationSerializeHandler(Utf8JsonWriter writer, ExpressionValidation value)
        {
            if (value == default)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteBoolean(PropName_DataValidationEnabled, value.DataValidationEnabled);
            writer.WritePropertyName(PropName_Error);
            // Writes the error value, which is null or a nested object, directly after its
            // property name.
            RemoteExceptionSerializeHandler(writer, value.Error);
            writer.WriteEndObject();
        }
    }
}
