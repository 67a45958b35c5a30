/*
 * Supplies System.Text.Json metadata for NodeId, nullable NodeId and NodeRequest, as part of a
 * partial serializer context. Each public property resolves its type info once through
 * Options.GetTypeInfo and caches it. Each Create_ method builds the metadata from property
 * initializers, a creator delegate and a fast-path serialize handler, unless the options already
 * hold a runtime converter for that type. NodeRequest is rebuilt on read through a parameterized
 * constructor plus init-only assignments. NodeAttributesCtorParamInit describes the constructor
 * parameters of NodeAttributes, another protocol type.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using CynoNor.DiagnosticsProtocol.Application;
using CynoNor.DiagnosticsProtocol.Composition;
using CynoNor.DiagnosticsProtocol.Debugger;
using CynoNor.DiagnosticsProtocol.IDE;
using CynoNor.DiagnosticsProtocol.Profiler;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Serialization;
using CynoNor.DiagnosticsProtocol.Target;
using CynoNor.DiagnosticsProtocol.Tree;
using CynoNor.DiagnosticsProtocol.Visual;

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    internal partial class DevToolsSourceGenerationContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        public JsonTypeInfo<NodeId> NodeId
        {
            // The first read asks the options for the metadata and stores the result, so later
            // reads skip the lookup and cast.
            get => _NodeId ??= (JsonTypeInfo<NodeId>)Options.GetTypeInfo(typeof(NodeId));
        }

        private JsonTypeInfo<NodeId> Create_NodeId(JsonSerializerOptions options)
        {
            // If the options carry a custom converter for NodeId, that converter's metadata wins
            // and the object metadata below is not built.
            if (!TryGetTypeInfoForRuntimeCustomConverter<NodeId>(options, out JsonTypeInfo<NodeId> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<NodeId>
                {
                    ObjectCreator = static () => new NodeId(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => NodeIdPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    SerializeHandler = NodeIdSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                // A null here sets no type-level number handling, so the options' own setting
                // applies.
                jsonTypeInfo.NumberHandling = null;
            }

            // This is set on both paths, so the metadata records this context as its source
            // whether or not a runtime converter was found.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Describes the single Value property as an int, which the reader uses to fill a NodeId
        /// created by the parameterless creator.
        /// </summary>
        private static JsonPropertyInfo[] NodeIdPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[1];

            var info0 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(NodeId),
                Converter = null,
                Getter = static obj => ((NodeId)obj).Value,
                Setter = static (obj, value) => Unsafe.Unbox<NodeId>(obj).Value = value,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Value",
                JsonPropertyName = null
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

            return properties;
        }

        /// <summary>
        /// Fast path used when writing: a NodeId with Value 42 comes out as {"Value":42}, using the
        /// shared PropName_Value name rather than the property metadata.
        /// </summary>
        private void NodeIdSerializeHandler(Utf8JsonWriter writer, NodeId value)
        {
            writer.WriteStartObject();
            writer.WriteNumber(PropName_Value, value.Value);
            writer.WriteEndObject();
        }

        public JsonTypeInfo<NodeId?> NullableNodeId
        {
            get => _NullableNodeId ??= (JsonTypeInfo<NodeId?>)Options.GetTypeInfo(typeof(NodeId?));
        }

        /// <summary>
        /// Builds no object metadata of its own; the nullable converter wraps NodeId's converter,
        /// so null is written as JSON null and a present value is written as NodeId.
        /// </summary>
        private JsonTypeInfo<NodeId?> Create_NullableNodeId(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<NodeId?>(options, out JsonTypeInfo<NodeId?> jsonTypeInfo))
            {
                JsonConverter converter = JsonMetadataServices.GetNullableConverter<NodeId>(options);
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<NodeId?>(options, converter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        public JsonTypeInfo<NodeRequest> NodeRequest
        {
            get => _NodeRequest ??= (JsonTypeInfo<NodeRequest>)Options.GetTypeInfo(typeof(NodeRequest));
        }

        private JsonTypeInfo<NodeRequest> Create_NodeRequest(JsonSerializerOptions options)
        {
            // Same converter check and fallback as Create_NodeId, applied to NodeRequest.
            if (!TryGetTypeInfoForRuntimeCustomConverter<NodeRequest>(options, out JsonTypeInfo<NodeRequest> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<NodeRequest>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new NodeRequest((NodeId?)args[0], (RuntimeObjectId?)args[1]) { TreeId = (TreeId)args[2], IncludeContentPreview = (bool)args[3] },
                    PropertyMetadataInitializer = _ => NodeRequestPropInit(options),
                    ConstructorParameterMetadataInitializer = NodeRequestCtorParamInit,
                    SerializeHandler = NodeRequestSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Lists the four properties in the same order as the constructor argument slots. They are
        /// used for writing and for matching JSON names during reading.
        /// </summary>
        private static JsonPropertyInfo[] NodeRequestPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[4];

            var info0 = new JsonPropertyInfoValues<NodeId?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(NodeRequest),
                Converter = null,
                Getter = static obj => ((NodeRequest)obj).NodeId,
                Setter = static (_, _) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "NodeId",
                JsonPropertyName = null
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

            // ObjectId is nullable, so a missing or null value reaches the constructor as null
            // rather than a default id.
            var info1 = new JsonPropertyInfoValues<RuntimeObjectId?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(NodeRequest),
                Converter = null,
                Getter = static obj => ((NodeRequest)obj).ObjectId,
                Setter = static (_, _) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "ObjectId",
                JsonPropertyName = null
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

            // TreeId is not nullable, so an absent value is passed as its default before the cast
            // in the creator delegate.
            var info2 = new JsonPropertyInfoValues<TreeId>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(NodeRequest),
                Converter = null,
                Getter = static obj => ((NodeRequest)obj).TreeId,
                Setter = static (_, _) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "TreeId",
                JsonPropertyName = null
            };

            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);

            // IncludeContentPreview is a plain bool; without it in the JSON the creator receives
            // false.
            var info3 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(NodeRequest),
                Converter = null,
                Getter = static obj => ((NodeRequest)obj).IncludeContentPreview,
                Setter = static (_, _) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "IncludeContentPreview",
                JsonPropertyName = null
            };

            properties[3] = JsonMetadataServices.CreatePropertyInfo(options, info3);

            return properties;
        }

        /// <summary>
        /// Gives position, type and default data for the three NodeAttributes constructor
        /// parameters, so JSON names can be matched to argument slots 0 to 2.
        /// </summary>
        private static JsonParameterInfoValues[] NodeAttributesCtorParamInit() => new JsonParameterInfoValues[]
        {
            new JsonParameterInfoValues
            {
                // Name is matched against the incoming JSON property name to decide which slot a
                // value fills. HasDefaultValue false marks each parameter as having no declared
                // default.
                Name = "NodeId",
                ParameterType = typeof(NodeId),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = default(NodeId),
            },
            new JsonParameterInfoValues
            {
                Name = "PseudoClasses",
                ParameterType = typeof(IReadOnlyList<string>),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
            },
            new JsonParameterInfoValues
            {
                Name = "IsPopup",
                ParameterType = typeof(bool),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
            },
        };
    }
}
