#pragma warning disable CS0612 // Deprecated member type
#pragma warning disable CS0618 // Deprecated usage

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    using System;
    using System.Buffers;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using System.Text.Json.Serialization.Metadata;
    using System.Collections.Generic;
    using System.Numerics;

    internal partial class DevToolsSourceGenerationContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        private JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility> Create_SupportedFrameworkCompatibility(JsonSerializerOptions options)
        {
            // When the options hold a runtime converter for this type, that converter's metadata
            // takes precedence and the generated object metadata below is skipped.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility>(options, out JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility> objectInfo = new JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility>
                {
                    // There is no parameterless constructor path, so every instance is built
                    // through the parameterized creator below.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility((global::System.Version)args[0], (global::System.Version)args[1]),
                    PropertyMetadataInitializer = _ => SupportedFrameworkCompatibilityPropInit(options),
                    ConstructorParameterMetadataInitializer = SupportedFrameworkCompatibilityCtorParamInit,
                    SerializeHandler = SupportedFrameworkCompatibilitySerializeHandler,
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility>(options, objectInfo);
                // Null means no per-type override, so number handling comes from the options.
                jsonTypeInfo.NumberHandling = null;
            }

            // This is set on both branches so that every returned type info records this context
            // as its resolver, including the custom-converter one.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static JsonPropertyInfo[] SupportedFrameworkCompatibilityPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[2];

            JsonPropertyInfoValues<global::System.Version> info0 = new JsonPropertyInfoValues<global::System.Version>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility)obj).MinimumVersion,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "MinimumVersion",
                JsonPropertyName = null,
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo<global::System.Version>(options, info0);

            JsonPropertyInfoValues<global::System.Version> info1 = new JsonPropertyInfoValues<global::System.Version>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility)obj).MaximumVersion,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "MaximumVersion",
                JsonPropertyName = null,
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo<global::System.Version>(options, info1);

            return properties;
        }

        private void SupportedFrameworkCompatibilitySerializeHandler(Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Target.SupportedFrameworkCompatibility? value)
        {
            // A null instance is written as a JSON null literal instead of an empty object.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            // The properties are written in declaration order, MinimumVersion then MaximumVersion;
            // the fast path writes exactly these two names and ignores any other members.
            writer.WritePropertyName(PropName_MinimumVersion);
            // Each version goes through the Version type info with no inline writer code, so a
            // null bound is written as JSON null and a non-null one uses whatever converter the
            // options resolve for Version.
            JsonSerializer.Serialize(writer, value.MinimumVersion, Version);
            writer.WritePropertyName(PropName_MaximumVersion);
            JsonSerializer.Serialize(writer, value.MaximumVersion, Version);

            writer.WriteEndObject();
        }

        private static JsonParameterInfoValues[] SupportedFrameworkCompatibilityCtorParamInit() => new JsonParameterInfoValues[]
        {
            new JsonParameterInfoValues
            {
                // Parameter names match the property names case-sensitively, so the deserializer
                // binds the JSON "MinimumVersion" value to constructor argument 0 and
                // "MaximumVersion" to argument 1; renaming either side breaks that binding.
                Name = "MinimumVersion",
                ParameterType = typeof(global::System.Version),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
            },
            new JsonParameterInfoValues
            {
                Name = "MaximumVersion",
                ParameterType = typeof(global::System.Version),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
            },
        };

        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.TargetCapabilities> TargetCapabilities
        {
            // The lookup goes through Options so the options cache and any chained resolvers take
            // part; the result is kept in the field after the first successful call.
            get => _TargetCapabilities ??= (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.TargetCapabilities>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Target.TargetCapabilities));
        }

        private JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.TargetCapabilities> Create_TargetCapabilities(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Target.TargetCapabilities>(options, out JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Target.TargetCapabilities> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Target.TargetCapabilities> objectInfo = new JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Target.TargetCapabilities>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Target.TargetCapabilities { Services = (global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<string>>)args[0] },
                    PropertyMetadataInitializer = _ => TargetCapabilitiesPropInit(options),
                    ConstructorParameterMetadataInitializer = TargetCapabilitiesCtorParamInit,
                    SerializeHandler = TargetCapabilitiesSerializeHandler,
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Target.TargetCapabilities>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static JsonPropertyInfo[] TargetCapabilitiesPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[1];

            JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<string>>> info0 = new JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<string>>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Target.TargetCapabilities),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Target.TargetCapabilities)obj).Services,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Services",
                JsonPropertyName = null,
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<string>>>(options, info0);
            // Services is marked required, so reading a TargetCapabilities payload that has no
            // "Services" key fails instead of building an object with a null dictionary.
            properties[0].IsRequired = true;
            return properties;
        }

        private void TargetCapabilitiesSerializeHandler(Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Target.TargetCapabilities? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            writer.WritePropertyName(PropName_Services);
            // The nested dictionary of string lists uses its own handler and not JsonSerializer,
            // so it stays on the reflection-free fast path.
            IReadOnlyDictionaryStringIReadOnlyListStringSerializeHandler(writer, value.Services);

            writer.WriteEndObject();
        }

        private static JsonParameterInfoValues[] TargetCapabilitiesCtorParamInit() => new JsonParameterInfoValues[]
        {
            new JsonParameterInfoValues
            {
                // This is the only parameter listed, and its Position 0 must match args[0] in the
                // creator in Create_TargetCapabilities.
                Name = "Services",
                ParameterType = typeof(global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IReadOnlyList<string>>),
                Position = 0,
            },
        };

        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.ChildNodes> ChildNodes
        {
            get => _ChildNodes ??= (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.ChildNodes>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Tree.ChildNodes));
        }

        private JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.ChildNodes> Create_ChildNodes(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Tree.ChildNodes>(options, out JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.ChildNodes> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Tree.ChildNodes> objectInfo = new JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Tree.ChildNodes>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Tree.ChildNodes((global::CynoNor.DiagnosticsProtocol.Tree.NodeId?)args[0]) { Children = (global::System.Collections.Generic.IReadOnlyList<global::CynoNor.DiagnosticsProtocol.Tree.TreeNode>)args[1], TemplateRoot = (global::CynoNor.DiagnosticsProtocol.Tree.TreeNode)args[2] },
                    PropertyMetadataInitializer = _ => ChildNodesPropInit(options),
                    ConstructorParameterMetadataInitializer = ChildNodesCtorParamInit,
                    SerializeHandler = ChildNodesSerializeHandler,
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Tree.ChildNodes>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
