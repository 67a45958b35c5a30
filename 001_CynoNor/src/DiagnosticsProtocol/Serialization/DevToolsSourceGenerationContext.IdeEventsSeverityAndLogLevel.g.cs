namespace CynoNor.DiagnosticsProtocol.Serialization
{
    internal partial class DevToolsSourceGenerationContext : global::System.Text.Json.Serialization.JsonSerializerContext
    {
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.DiagnosticSeverity> Create_DiagnosticSeverity(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.IDE.DiagnosticSeverity>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.DiagnosticSeverity> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.JsonConverter converter = ExpandConverter(typeof(global::CynoNor.DiagnosticsProtocol.IDE.DiagnosticSeverity), new global::System.Text.Json.Serialization.JsonStringEnumConverter<global::CynoNor.DiagnosticsProtocol.IDE.DiagnosticSeverity>(), options, true);
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::CynoNor.DiagnosticsProtocol.IDE.DiagnosticSeverity>(options, converter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <inheritdoc/>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.ExternalToolEvent> ExternalToolEvent
        {
            get => _ExternalToolEvent ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.ExternalToolEvent>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.IDE.ExternalToolEvent));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.ExternalToolEvent> Create_ExternalToolEvent(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.IDE.ExternalToolEvent>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.ExternalToolEvent> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.IDE.ExternalToolEvent>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => ExternalToolEventPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    SerializeHandler = ExternalToolEventSerializeHandler
                };
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.IDE.ExternalToolEvent>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] ExternalToolEventPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[0];
            return properties;
        }
        private void ExternalToolEventSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.IDE.ExternalToolEvent? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            writer.WriteStartObject();

            writer.WriteEndObject();
        }
        /// <inheritdoc/>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.LogLevel> LogLevel
        {
            get => _LogLevel ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.LogLevel>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.IDE.LogLevel));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.LogLevel> Create_LogLevel(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.IDE.LogLevel>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.LogLevel> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.JsonConverter converter = ExpandConverter(typeof(global::CynoNor.DiagnosticsProtocol.IDE.LogLevel), new global::System.Text.Json.Serialization.JsonStringEnumConverter<global::CynoNor.DiagnosticsProtocol.IDE.LogLevel>(), options, true);
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::CynoNor.DiagnosticsProtocol.IDE.LogLevel>(options, converter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <inheritdoc/>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetConnectedEvent> TargetConnectedEvent
        {
            get => _TargetConnectedEvent ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetConnectedEvent>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.IDE.TargetConnectedEvent));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetConnectedEvent> Create_TargetConnectedEvent(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.IDE.TargetConnectedEvent>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetConnectedEvent> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.IDE.TargetConnectedEvent>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.IDE.TargetConnectedEvent((global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo)args[0]),
                    PropertyMetadataInitializer = _ => TargetConnectedEventPropInit(options),
                    ConstructorParameterMetadataInitializer = TargetConnectedEventCtorParamInit,
                    SerializeHandler = TargetConnectedEventSerializeHandler
                };
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetConnectedEvent>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] TargetConnectedEventPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[1];
            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.IDE.TargetConnectedEvent),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.IDE.TargetConnectedEvent)obj).Target,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Target",
                JsonPropertyName = null
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo>(options, info0);
            return properties;
        }
        private void TargetConnectedEventSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.IDE.TargetConnectedEvent? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            writer.WriteStartObject();

            writer.WritePropertyName(PropName_Target);
            TargetInfoSerializeHandler(writer, value.Target);

            writer.WriteEndObject();
        }
        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] TargetConnectedEventCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Target",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.IDE.TargetInfo),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null
            }
        };

        /// <inheritdoc/>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetDisconnectedEvent> TargetDisconnectedEvent
        {
            get => _TargetDisconnectedEvent ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetDisconnectedEvent>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.IDE.TargetDisconnectedEvent));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetDisconnectedEvent> Create_TargetDisconnectedEvent(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.IDE.TargetDisconnectedEvent>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetDisconnectedEvent> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.IDE.TargetDisconnectedEvent>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.IDE.TargetDisconnectedEvent((string)args[0]),
                    PropertyMetadataInitializer = _ => TargetDisconnectedEventPropInit(options),
                    ConstructorParameterMetadataInitializer = TargetDisconnectedEventCtorParamInit,
                    SerializeHandler = TargetDisconnectedEventSerializeHandler
                };
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.IDE.TargetDisconnectedEvent>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] TargetDisconnectedEventPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[1];
            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.IDE.TargetDisconnectedEvent),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.IDE.TargetDisconnectedEvent)obj).TargetId,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "TargetId",
                JsonPropertyName = null
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
            return properties;
        }
    }
}
