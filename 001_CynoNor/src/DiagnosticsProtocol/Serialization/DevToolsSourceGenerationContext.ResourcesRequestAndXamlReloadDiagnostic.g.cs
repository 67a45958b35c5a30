#pragma warning disable CS0105

using CynoNor.DiagnosticsProtocol.Application;
using CynoNor.DiagnosticsProtocol.Composition;
using CynoNor.DiagnosticsProtocol.Debugger;
using CynoNor.DiagnosticsProtocol.IDE;
using CynoNor.DiagnosticsProtocol.Profiler;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Target;
using CynoNor.DiagnosticsProtocol.Tree;
using CynoNor.DiagnosticsProtocol.Visual;
using System.Numerics;

#pragma warning restore CS0105

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    internal partial class DevToolsSourceGenerationContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.ResourceProviderType> ResourceProviderType => _ResourceProviderType ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.ResourceProviderType>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Application.ResourceProviderType));

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.ResourceProviderType> Create_ResourceProviderType(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Application.ResourceProviderType>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.ResourceProviderType> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.JsonConverter valueConverter = ExpandConverter(typeof(global::CynoNor.DiagnosticsProtocol.Application.ResourceProviderType), new global::System.Text.Json.Serialization.JsonStringEnumConverter<global::CynoNor.DiagnosticsProtocol.Application.ResourceProviderType>(), options);
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::CynoNor.DiagnosticsProtocol.Application.ResourceProviderType>(options, valueConverter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.ResourcesRequest> ResourcesRequest => _ResourcesRequest ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.ResourcesRequest>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Application.ResourcesRequest));

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.ResourcesRequest> Create_ResourcesRequest(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Application.ResourcesRequest>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.ResourcesRequest> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Application.ResourcesRequest> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Application.ResourcesRequest((global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId)args[0])
                    {
                        FetchAll = (bool)args[1],
                        ThemeVariant = (string)args[2],
                    },
                    PropertyMetadataInitializer = _ => ResourcesRequestPropInit(options),
                    ConstructorParameterMetadataInitializer = ResourcesRequestCtorParamInit,
                    SerializeHandler = ResourcesRequestSerializeHandler,
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Application.ResourcesRequest>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] ResourcesRequestPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[3];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.ResourcesRequest),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Application.ResourcesRequest)obj).AnchorId,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "AnchorId",
                JsonPropertyName = null
            };

            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId>(options, info0);

            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.ResourcesRequest),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Application.ResourcesRequest)obj).FetchAll,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "FetchAll",
                JsonPropertyName = null
            };

            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info1);

            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Application.ResourcesRequest),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Application.ResourcesRequest)obj).ThemeVariant,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "ThemeVariant",
                JsonPropertyName = null
            };

            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info2);

            return properties;
        }

        private void ResourcesRequestSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Application.ResourcesRequest? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WritePropertyName(PropName_AnchorId);
            RuntimeObjectIdSerializeHandler(writer, value.AnchorId);
            writer.WriteBoolean(PropName_FetchAll, value.FetchAll);
            writer.WriteString(PropName_ThemeVariant, value.ThemeVariant);
            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] ResourcesRequestCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "AnchorId",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = default(global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId)!
            },

            new()
            {
                Name = "FetchAll",
                ParameterType = typeof(bool),
                Position = 1,
            },

            new()
            {
                Name = "ThemeVariant",
                ParameterType = typeof(string),
                Position = 2,
            },
        };

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic> XamlReloadDiagnostic => _XamlReloadDiagnostic ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic));

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic> Create_XamlReloadDiagnostic(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic((global::CynoNor.DiagnosticsProtocol.Application.XamlReloadSeverity)args[0], (string)args[1], (string)args[2], (global::System.Nullable<int>)args[3], (global::System.Nullable<int>)args[4]),
                    PropertyMetadataInitializer = _ => XamlReloadDiagnosticPropInit(options),
                    ConstructorParameterMetadataInitializer = XamlReloadDiagnosticCtorParamInit,
                    SerializeHandler = XamlReloadDiagnosticSerializeHandler,
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Application.XamlReloadDiagnostic>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
