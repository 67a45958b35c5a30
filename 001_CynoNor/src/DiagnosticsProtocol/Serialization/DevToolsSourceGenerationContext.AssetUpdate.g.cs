#nullable disable annotations

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Text.Json;
    using System.Text.Json.Nodes;
    using System.Text.Json.Serialization;
    using System.Text.Json.Serialization.Metadata;
    
    internal partial class DevToolsSourceGenerationContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        private static JsonPropertyInfo[] AssetUpdateRequestPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[4];

            var info0 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateRequest),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateRequest)obj).ResourceUri,
                // Init only properties are not supported in source generation mode.
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "ResourceUri",
                JsonPropertyName = null
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo<string>(options, info0);

            var info1 = new JsonPropertyInfoValues<byte[]>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateRequest),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateRequest)obj).Content,
                // Init only properties are not supported in source generation mode.
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Content",
                JsonPropertyName = null
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo<byte[]>(options, info1);

            var info2 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateRequest),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateRequest)obj).TargetId,
                // Init only properties are not supported in source generation mode.
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "TargetId",
                JsonPropertyName = null
            };

            properties[2] = JsonMetadataServices.CreatePropertyInfo<string>(options, info2);

            var info3 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateRequest),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateRequest)obj).ContentType,
                // Init only properties are not supported in source generation mode.
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "ContentType",
                JsonPropertyName = null
            };

            properties[3] = JsonMetadataServices.CreatePropertyInfo<string>(options, info3);

            return properties;
        }

        private void AssetUpdateRequestSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateRequest value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteString(PropName_ResourceUri, value.ResourceUri);
            writer.WriteBase64String(PropName_Content, value.Content);
            writer.WriteString(PropName_TargetId, value.TargetId);
            writer.WriteString(PropName_ContentType, value.ContentType);
            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] AssetUpdateRequestCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "ResourceUri",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = default(string)!,
            },
            new()
            {
                Name = "Content",
                ParameterType = typeof(byte[]),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = default(byte[])!,
            },
            new()
            {
                Name = "TargetId",
                ParameterType = typeof(string),
                Position = 2,
                HasDefaultValue = true,
                DefaultValue = default(string)!,
            },
            new()
            {
                Name = "ContentType",
                ParameterType = typeof(string),
                Position = 3,
                HasDefaultValue = true,
                DefaultValue = default(string)!,
            },
        };

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateResponse> AssetUpdateResponse
        {
            get => _AssetUpdateResponse ?? (_AssetUpdateResponse = (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateResponse>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateResponse)));
        }

        private JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateResponse> Create_AssetUpdateResponse(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateResponse>(options, out JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateResponse> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateResponse>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateResponse((bool)args[0], (global::CynoNor.DiagnosticsProtocol.IDE.AssetTargetResult[])args[1], (string)args[2]),
                    PropertyMetadataInitializer = _ => AssetUpdateResponsePropInit(options),
                    ConstructorParameterMetadataInitializer = AssetUpdateResponseCtorParamInit,
                    SerializeHandler = AssetUpdateResponseSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateResponse>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static JsonPropertyInfo[] AssetUpdateResponsePropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[3];

            var info0 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateResponse),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateResponse)obj).Success,
                // Init only properties are not supported in source generation mode.
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Success",
                JsonPropertyName = null
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo<bool>(options, info0);

            var info1 = new JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.IDE.AssetTargetResult[]>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateResponse),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateResponse)obj).TargetResults,
                // Init only properties are not supported in source generation mode.
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "TargetResults",
                JsonPropertyName = null
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo<global::CynoNor.DiagnosticsProtocol.IDE.AssetTargetResult[]>(options, info1);

            var info2 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateResponse),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateResponse)obj).ErrorMessage,
                // Init only properties are not supported in source generation mode.
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "ErrorMessage",
                JsonPropertyName = null
            };

            properties[2] = JsonMetadataServices.CreatePropertyInfo<string>(options, info2);

            return properties;
        }

        private void AssetUpdateResponseSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.IDE.AssetUpdateResponse value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteBoolean(PropName_Success, value.Success);
            writer.WritePropertyName(PropName_TargetResults);
            AssetTargetResultArraySerializeHandler(writer, value.TargetResults);
            writer.WriteString(PropName_ErrorMessage, value.ErrorMessage);
            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] AssetUpdateResponseCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Success",
                ParameterType = typeof(bool),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = default(bool),
            },
            new()
            {
                Name = "TargetResults",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.IDE.AssetTargetResult[]),
                Position = 1,
                HasDefaultValue = true,
                DefaultValue = default(global::CynoNor.DiagnosticsProtocol.IDE.AssetTargetResult[])!,
            },
            new()
            {
                Name = "ErrorMessage",
                ParameterType = typeof(string),
                Position = 2,
                HasDefaultValue = true,
                DefaultValue = default(string)!,
            },
        };

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.DiagnosticSeverity> DiagnosticSeverity
        {
            get => _DiagnosticSeverity ?? (_DiagnosticSeverity = (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.DiagnosticSeverity>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.IDE.DiagnosticSeverity)));
        }
    }
}
