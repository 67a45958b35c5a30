namespace CynoNor.DiagnosticsProtocol.Serialization
{
    using System;
    using System.Buffers;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using System.Text.Json.Serialization.Metadata;
    using global::CynoNor.DiagnosticsProtocol.Tree;
    
    internal partial class DevToolsSourceGenerationContext : JsonSerializerContext
    {
    
    #nullable disable annotations // Marking the property type as nullable-oblivious.
        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.InspectEvent> InspectEvent
        {
            get => _InspectEvent ??= (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.InspectEvent>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Tree.InspectEvent));
        }
    
        private JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.InspectEvent> Create_InspectEvent(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Tree.InspectEvent>(options, out JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.InspectEvent> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Tree.InspectEvent>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Tree.InspectEvent((global::CynoNor.DiagnosticsProtocol.Tree.NodeId)args[0],((global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId)args[1]),((global::CynoNor.DiagnosticsProtocol.Tree.InspectEventMode)args[2])!),
                    PropertyMetadataInitializer = _ => InspectEventPropInit(options),
                    ConstructorParameterMetadataInitializer = InspectEventCtorParamInit,
                    SerializeHandler = InspectEventSerializeHandler
                };
    
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Tree.InspectEvent>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }
    
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    
        private static JsonPropertyInfo[] HighlightConfigPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[9];
    
            var info0 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig)obj).ShowRulers,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "ShowRulers",
                JsonPropertyName = null
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

            var info1 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig)obj).ShowExtensionLines,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "ShowExtensionLines",
                JsonPropertyName = null
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

            var info2 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig)obj).ShowInfo,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "ShowInfo",
                JsonPropertyName = null
            };
            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);

            var info3 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig)obj).VisualizePadding,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "VisualizePadding",
                JsonPropertyName = null
            };
            properties[3] = JsonMetadataServices.CreatePropertyInfo(options, info3);

            var info4 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig)obj).VisualizeMargin,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "VisualizeMargin",
                JsonPropertyName = null
            };
            properties[4] = JsonMetadataServices.CreatePropertyInfo(options, info4);

            var info5 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig)obj).VisualizeBorder,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "VisualizeBorder",
                JsonPropertyName = null
            };
            properties[5] = JsonMetadataServices.CreatePropertyInfo(options, info5);

            var info6 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig)obj).VisualizeContent,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "VisualizeContent",
                JsonPropertyName = null
            };
            properties[6] = JsonMetadataServices.CreatePropertyInfo(options, info6);

            var info7 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig)obj).VisualizeTarget,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "VisualizeTarget",
                JsonPropertyName = null
            };
            properties[7] = JsonMetadataServices.CreatePropertyInfo(options, info7);

            var info8 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig)obj).VisualizeMarginPadding,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "VisualizeMarginPadding",
                JsonPropertyName = null
            };
            properties[8] = JsonMetadataServices.CreatePropertyInfo(options, info8);
    
            return properties;
        }
    #nullable restore

        private void HighlightConfigSerializeHandler(Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig ? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteBoolean(PropName_ShowRulers, value.ShowRulers);
            writer.WriteBoolean(PropName_ShowExtensionLines, value.ShowExtensionLines);
            writer.WriteBoolean(PropName_ShowInfo, value.ShowInfo);
            writer.WriteBoolean(PropName_VisualizePadding, value.VisualizePadding);
            writer.WriteBoolean(PropName_VisualizeMargin, value.VisualizeMargin);
            writer.WriteBoolean(PropName_VisualizeBorder, value.VisualizeBorder);
            writer.WriteBoolean(PropName_VisualizeContent, value.VisualizeContent);
            writer.WriteBoolean(PropName_VisualizeTarget, value.VisualizeTarget);
            writer.WriteBoolean(PropName_VisualizeMarginPadding, value.VisualizeMarginPadding);
    
            writer.WriteEndObject();        
        }

        private static JsonParameterInfoValues[] HighlightConfigCtorParamInit() => [
            new()
            {
                Name = "ShowRulers",
                ParameterType = typeof(bool),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = default(bool),
            },
            new()
            {
                Name = "ShowExtensionLines",
                ParameterType = typeof(bool),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = default(bool),
            },
            new()
            {
                Name = "ShowInfo",
                ParameterType = typeof(bool),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = default(bool),
            },
            new()
            {
                Name = "VisualizePadding",
                ParameterType = typeof(bool),
                Position = 3,
                HasDefaultValue = false,
                DefaultValue = default(bool),
            },
            new()
            {
                Name = "VisualizeMargin",
                ParameterType = typeof(bool),
                Position = 4,
                HasDefaultValue = false,
                DefaultValue = default(bool),
            },
            new()
            {
                Name = "VisualizeBorder",
                ParameterType = typeof(bool),
                Position = 5,
                HasDefaultValue = false,
                DefaultValue = default(bool),
            },
            new()
            {
                Name = "VisualizeContent",
                ParameterType = typeof(bool),
                Position = 6,
                HasDefaultValue = false,
                DefaultValue = default(bool),
            },
            new()
            {
                Name = "VisualizeTarget",
                ParameterType = typeof(bool),
                Position = 7,
                HasDefaultValue = false,
                DefaultValue = default(bool),
            },
            new()
            {
                Name = "VisualizeMarginPadding",
                ParameterType = typeof(bool),
                Position = 8,
                HasDefaultValue = false,
                DefaultValue = default(bool),
            },
        ];
    }
}
