#nullable enable
#pragma warning disable CS0162 // unreachable code
#pragma warning disable CS0219 // unused variables
#pragma warning disable SYSLIB1104  // Obsolete converter
#pragma warning disable CA1869      // JsonSerializerOptions caching
#pragma warning disable IL2026      // deserialization trimming warning
#pragma warning disable IL3050      // AOT compilation warning

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    using CynoNor.DiagnosticsProtocol.Application;
    using CynoNor.DiagnosticsProtocol.Composition;
    using CynoNor.DiagnosticsProtocol.Debugger;
    using CynoNor.DiagnosticsProtocol.IDE;
    using CynoNor.DiagnosticsProtocol.Profiler;
    using CynoNor.DiagnosticsProtocol.Runtime;
    using CynoNor.DiagnosticsProtocol.Target;
    using CynoNor.DiagnosticsProtocol.Tree;
    using CynoNor.DiagnosticsProtocol.Visual;
    using System;
    using System.Collections.Generic;
    using System.Text.Encodings.Web;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using System.Text.Json.Serialization.Metadata;

    internal partial class DevToolsSourceGenerationContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        private JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.UnsetValueVariant> Create_UnsetValueVariant(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Runtime.UnsetValueVariant>(options, out JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.UnsetValueVariant> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.UnsetValueVariant>
                {
                    ObjectCreator = static () => new global::CynoNor.DiagnosticsProtocol.Runtime.UnsetValueVariant(),
                    PropertyMetadataInitializer = _ => UnsetValueVariantPropInit(options),
                    SerializeHandler = UnsetValueVariantSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private static JsonPropertyInfo[] UnsetValueVariantPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[0];
            return properties;
        }
        private void UnsetValueVariantSerializeHandler(Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Runtime.UnsetValueVariant? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteEndObject();
        }

        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant> ValueVariant => _ValueVariant ?? (_ValueVariant = (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant)));

        private JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant> Create_ValueVariant(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant>(options, out JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.ValueVariant>
                {
                    PropertyMetadataInitializer = _ => ValueVariantPropInit(options),
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private static JsonPropertyInfo[] ValueVariantPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[0];
            return properties;
        }
        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.DiagnosticLibraryInformation> DiagnosticLibraryInformation => _DiagnosticLibraryInformation ?? (_DiagnosticLibraryInformation = (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.DiagnosticLibraryInformation>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Target.DiagnosticLibraryInformation)));

        private JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.DiagnosticLibraryInformation> Create_DiagnosticLibraryInformation(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Target.DiagnosticLibraryInformation>(options, out JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.DiagnosticLibraryInformation> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Target.DiagnosticLibraryInformation>
                {
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Target.DiagnosticLibraryInformation((string)args[0], (string)args[1])
                    {
                        FrameworkCompatibility = (global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility>)args[2],
                    },
                    PropertyMetadataInitializer = _ => DiagnosticLibraryInformationPropInit(options),
                    ConstructorParameterMetadataInitializer = DiagnosticLibraryInformationCtorParamInit,
                    SerializeHandler = DiagnosticLibraryInformationSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private static JsonPropertyInfo[] DiagnosticLibraryInformationPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[3];

            var info0 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Target.DiagnosticLibraryInformation),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Target.DiagnosticLibraryInformation)obj).Version,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Version",
                JsonPropertyName = null
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);
            var info1 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Target.DiagnosticLibraryInformation),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Target.DiagnosticLibraryInformation)obj).ProtocolVersion,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ProtocolVersion",
                JsonPropertyName = null
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);
            var info2 = new JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Target.DiagnosticLibraryInformation),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Target.DiagnosticLibraryInformation)obj).FrameworkCompatibility,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "FrameworkCompatibility",
                JsonPropertyName = null
            };
            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);

            return properties;
        }
        private void DiagnosticLibraryInformationSerializeHandler(Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Target.DiagnosticLibraryInformation? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteString(PropName_Version, value.Version);
            writer.WriteString(PropName_ProtocolVersion, value.ProtocolVersion);
            writer.WritePropertyName(PropName_FrameworkCompatibility);
            IReadOnlyDictionaryStringSupportedFrameworkCompatibilitySerializeHandler(writer, value.FrameworkCompatibility);
            writer.WriteEndObject();
        }

        private static JsonParameterInfoValues[] DiagnosticLibraryInformationCtorParamInit() => new JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Version",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null
            },
            new()
            {
                Name = "ProtocolVersion",
                ParameterType = typeof(string),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null
            },
            new()
            {
                Name = "FrameworkCompatibility",
                ParameterType = typeof(global::System.Collections.Generic.IReadOnlyDictionary<string, global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility>),
                Position = 2
            }
        };
        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.EntryAssemblyInformation> EntryAssemblyInformation => _EntryAssemblyInformation ?? (_EntryAssemblyInformation = (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.EntryAssemblyInformation>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Target.EntryAssemblyInformation)));
    }
}
