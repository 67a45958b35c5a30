using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using CynoNor.DiagnosticsProtocol.Application;
using CynoNor.DiagnosticsProtocol.Target;
using CynoNor.DiagnosticsProtocol.Tree;
using CynoNor.DiagnosticsProtocol.Profiler;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Debugger;
using CynoNor.DiagnosticsProtocol.Composition;
using CynoNor.DiagnosticsProtocol.Visual;
using CynoNor.DiagnosticsProtocol.IDE;
using CynoNor.DiagnosticsProtocol.Serialization;

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    internal partial class DevToolsSourceGenerationContext : global::System.Text.Json.Serialization.JsonSerializerContext
    {
        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<bool> Boolean
        {
            get => _Boolean ??= (JsonTypeInfo<bool>)Options.GetTypeInfo(typeof(bool));
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<byte[]> ByteArray
        {
            get => _ByteArray ??= (JsonTypeInfo<byte[]>)Options.GetTypeInfo(typeof(byte[]));
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<double> Double
        {
            get => _Double ??= (JsonTypeInfo<double>)Options.GetTypeInfo(typeof(double));
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<float> Single
        {
            get => _Single ??= (JsonTypeInfo<float>)Options.GetTypeInfo(typeof(float));
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata> AssetMetadata
        {
            get => _AssetMetadata ??= (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata));
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.HotKeyRegistration> HotKeyRegistration
        {
            get => _HotKeyRegistration ??= (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.HotKeyRegistration>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Application.HotKeyRegistration));
        }

        private JsonTypeInfo<bool> Create_Boolean(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<bool>(options, out JsonTypeInfo<bool> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<bool>(options, JsonMetadataServices.BooleanConverter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private JsonTypeInfo<byte[]> Create_ByteArray(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<byte[]>(options, out JsonTypeInfo<byte[]> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<byte[]>(options, JsonMetadataServices.ByteArrayConverter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private JsonTypeInfo<double> Create_Double(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<double>(options, out JsonTypeInfo<double> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<double>(options, JsonMetadataServices.DoubleConverter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private JsonTypeInfo<float> Create_Single(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<float>(options, out JsonTypeInfo<float> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<float>(options, JsonMetadataServices.SingleConverter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        #nullable disable annotations // Marked as disable to allow setters to be annotated as nullable.
        private JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata> Create_AssetMetadata(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata>(options, out JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata> objectInfo = new JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata>()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static ctorParams => new CynoNor.DiagnosticsProtocol.Application.AssetMetadata((System.String)ctorParams[0]) { RelativePath = (System.String)ctorParams[1], Assembly = (System.String)ctorParams[2], AssetType = (System.String)ctorParams[3], ContentType = (System.String)ctorParams[4], Length = (System.Int64?)ctorParams[5] },
                    PropertyMetadataInitializer = _ => AssetMetadataPropInit(options),
                    ConstructorParameterMetadataInitializer = AssetMetadataCtorParamInit,
                    SerializeHandler = AssetMetadataSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private static JsonPropertyInfo[] AssetMetadataPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[6];

            var info0 = new JsonPropertyInfoValues<global::System.String>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata)obj).AssetUri,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "AssetUri",
                JsonPropertyName = null
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

            var info1 = new JsonPropertyInfoValues<global::System.String>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata)obj).RelativePath,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "RelativePath",
                JsonPropertyName = null
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

            var info2 = new JsonPropertyInfoValues<global::System.String>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata)obj).Assembly,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Assembly",
                JsonPropertyName = null
            };

            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);

            var info3 = new JsonPropertyInfoValues<global::System.String>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata)obj).AssetType,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "AssetType",
                JsonPropertyName = null
            };

            properties[3] = JsonMetadataServices.CreatePropertyInfo(options, info3);

            var info4 = new JsonPropertyInfoValues<global::System.String>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata)obj).ContentType,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ContentType",
                JsonPropertyName = null
            };

            properties[4] = JsonMetadataServices.CreatePropertyInfo(options, info4);

            var info5 = new JsonPropertyInfoValues<global::System.Int64?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata)obj).Length,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Length",
                JsonPropertyName = null
            };

            properties[5] = JsonMetadataServices.CreatePropertyInfo<global::System.Int64?>(options, info5);

            return properties;
        }

        private void AssetMetadataSerializeHandler(Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteString(PropName_AssetUri, value.AssetUri);
            writer.WriteString(PropName_RelativePath, value.RelativePath);
            writer.WriteString(PropName_Assembly, value.Assembly);
            writer.WriteString(PropName_AssetType, value.AssetType);
            writer.WriteString(PropName_ContentType, value.ContentType);
            writer.WritePropertyName(PropName_Length);
            JsonSerializer.Serialize<global::System.Int64?>(writer, value.Length, NullableInt64);

            writer.WriteEndObject();
        }

        private static JsonParameterInfoValues[] AssetMetadataCtorParamInit() => new JsonParameterInfoValues[]
        {
            new()
            {
                Name = "AssetUri",
                ParameterType = typeof(global::System.String),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
            },
            new()
            {
                Name = "RelativePath",
                ParameterType = typeof(global::System.String),
                Position = 1,
            },
            new()
            {
                Name = "Assembly",
                ParameterType = typeof(global::System.String),
                Position = 2,
            },
            new()
            {
                Name = "AssetType",
                ParameterType = typeof(global::System.String),
                Position = 3,
            },
            new()
            {
                Name = "ContentType",
                ParameterType = typeof(global::System.String),
                Position = 4,
            },
            new()
            {
                Name = "Length",
                ParameterType = typeof(global::System.Int64?),
                Position = 5,
            }
        };
        #nullable restore annotations
    }
}
