#pragma warning disable CS1591

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    using System;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using System.Diagnostics.CodeAnalysis;
    using System.Text.Json.Serialization.Metadata;
    using global::CynoNor.DiagnosticsProtocol.Application;
    using global::CynoNor.DiagnosticsProtocol.Visual;
    using global::CynoNor.DiagnosticsProtocol.IDE;
    using global::CynoNor.DiagnosticsProtocol.Profiler;
    using global::CynoNor.DiagnosticsProtocol.Debugger;
    using global::CynoNor.DiagnosticsProtocol.Composition;
    using global::CynoNor.DiagnosticsProtocol.Target;
    using global::CynoNor.DiagnosticsProtocol.Runtime;
    using global::CynoNor.DiagnosticsProtocol.Tree;

    /// <summary>
    /// Source-generated JSON serialization context.
    /// </summary>
    internal partial class DevToolsSourceGenerationContext : JsonSerializerContext,
        IJsonTypeInfoResolver
    {
        private void ChildNodesChangedSerializeHandler(Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesChanged value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WritePropertyName(PropName_TreeId);
            TreeIdSerializeHandler(writer, value.TreeId);
            writer.WritePropertyName(PropName_ParentId);
            NodeIdSerializeHandler(writer, value.ParentId);
            writer.WriteBoolean(PropName_HasChildren, value.HasChildren);
            writer.WriteBoolean(PropName_HasTemplate, value.HasTemplate);
            writer.WriteEndObject();
        }

        private static JsonParameterInfoValues[] ChildNodesChangedCtorParamInit() => new JsonParameterInfoValues[]
        {
            new()
            {
                Name = "TreeId",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.TreeId),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = default(global::CynoNor.DiagnosticsProtocol.Tree.TreeId)!
            },
            new()
            {
                Name = "ParentId",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.NodeId),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = default(global::CynoNor.DiagnosticsProtocol.Tree.NodeId)!
            },
            new()
            {
                Name = "HasChildren",
                ParameterType = typeof(bool),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = false
            },
            new()
            {
                Name = "HasTemplate",
                ParameterType = typeof(bool),
                Position = 3,
                HasDefaultValue = false,
                DefaultValue = false
            }
        };

        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesRequest> ChildNodesRequest
        {
            get
            {
                return _ChildNodesRequest ?? (_ChildNodesRequest = (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesRequest>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesRequest)));
            }
        }

        private JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesRequest> Create_ChildNodesRequest(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesRequest>(options, out JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesRequest> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesRequest>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesRequest((global::CynoNor.DiagnosticsProtocol.Tree.NodeId)args[0])
                    {
                        Depth = (int)args[1],
                        StopOnNextTemplate = (bool)args[2],
                        IncludeContentPreview = (bool)args[3]
                    },
                    PropertyMetadataInitializer = _ => ChildNodesRequestPropInit(options),
                    ConstructorParameterMetadataInitializer = ChildNodesRequestCtorParamInit,
                    SerializeHandler = ChildNodesRequestSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesRequest>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }



        private static JsonPropertyInfo[] ChildNodesRequestPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[4];

            var info0 = new JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Tree.NodeId>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesRequest),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesRequest)obj).NodeId,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "NodeId",
                JsonPropertyName = null
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);




            var info1 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesRequest),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesRequest)obj).Depth,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Depth",
                JsonPropertyName = null
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);
            properties[1].IsRequired = true;



            var info2 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesRequest),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesRequest)obj).StopOnNextTemplate,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "StopOnNextTemplate",
                JsonPropertyName = null
            };

            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);




            var info3 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesRequest),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesRequest)obj).IncludeContentPreview,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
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

        private void ChildNodesRequestSerializeHandler(Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesRequest value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WritePropertyName(PropName_NodeId);
            NodeIdSerializeHandler(writer, value.NodeId);
            writer.WriteNumber(PropName_Depth, value.Depth);
            writer.WriteBoolean(PropName_StopOnNextTemplate, value.StopOnNextTemplate);
            writer.WriteBoolean(PropName_IncludeContentPreview, value.IncludeContentPreview);
            writer.WriteEndObject();
        }

        private static JsonParameterInfoValues[] ChildNodesRequestCtorParamInit() => new JsonParameterInfoValues[]
        {
            new()
            {
                Name = "NodeId",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.NodeId),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = default(global::CynoNor.DiagnosticsProtocol.Tree.NodeId)!
            },
            new()
            {
                Name = "Depth",
                ParameterType = typeof(int),
                Position = 1
            },
            new()
            {
                Name = "StopOnNextTemplate",
                ParameterType = typeof(bool),
                Position = 2
            },
            new()
            {
                Name = "IncludeContentPreview",
                ParameterType = typeof(bool),
                Position = 3
            }
        };








        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.ElementsTreeSearchRequest> ElementsTreeSearchRequest
        {
            get
            {
                return _ElementsTreeSearchRequest ?? (_ElementsTreeSearchRequest = (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.ElementsTreeSearchRequest>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Tree.ElementsTreeSearchRequest)));
            }
        }

        private JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.ElementsTreeSearchRequest> Create_ElementsTreeSearchRequest(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Tree.ElementsTreeSearchRequest>(options, out JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.ElementsTreeSearchRequest> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Tree.ElementsTreeSearchRequest>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Tree.ElementsTreeSearchRequest((global::CynoNor.DiagnosticsProtocol.Tree.NodeId)args[0])
                    {
                        TreeId = (global::CynoNor.DiagnosticsProtocol.Tree.TreeId)args[1],
                        SearchTerm = (string)args[2],
                        Direction = (global::CynoNor.DiagnosticsProtocol.Tree.TreeSearchDirection)args[3]
                    },
                    PropertyMetadataInitializer = _ => ElementsTreeSearchRequestPropInit(options),
                    ConstructorParameterMetadataInitializer = ElementsTreeSearchRequestCtorParamInit,
                    SerializeHandler = ElementsTreeSearchRequestSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Tree.ElementsTreeSearchRequest>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
#pragma warning restore CS1591
