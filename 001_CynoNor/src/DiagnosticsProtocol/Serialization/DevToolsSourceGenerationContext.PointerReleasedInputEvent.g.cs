namespace CynoNor.DiagnosticsProtocol.Serialization
{
    internal partial class DevToolsSourceGenerationContext : global::System.Text.Json.Serialization.JsonSerializerContext
    {
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] PointerReleasedInputEventPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[5];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Visual.InputEventButton>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.PointerReleasedInputEvent),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Visual.PointerReleasedInputEvent)obj).Button,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Button",
                JsonPropertyName = null,
            };

            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);

            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<double>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.PointerReleasedInputEvent),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Visual.PointerReleasedInputEvent)obj).X,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "X",
                JsonPropertyName = null,
            };

            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);

            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<double>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.PointerReleasedInputEvent),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Visual.PointerReleasedInputEvent)obj).Y,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Y",
                JsonPropertyName = null,
            };

            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info2);

            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Visual.PositionRelativity>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.PointerReleasedInputEvent),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Visual.PointerReleasedInputEvent)obj).Relativity,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Relativity",
                JsonPropertyName = null,
            };

            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info3);

            var info4 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Visual.InputEventModifiers>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.InputEvent),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Visual.InputEvent)obj).Modifiers,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Modifiers",
                JsonPropertyName = null,
            };

            properties[4] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info4);

            return properties;
        }

        private void PointerReleasedInputEventSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Visual.PointerReleasedInputEvent? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WritePropertyName(PropName_Button);
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.Button, InputEventButton);
            writer.WriteNumber(PropName_X, value.X);
            writer.WriteNumber(PropName_Y, value.Y);
            writer.WritePropertyName(PropName_Relativity);
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.Relativity, PositionRelativity);
            writer.WritePropertyName(PropName_Modifiers);
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.Modifiers, InputEventModifiers);
            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] PointerReleasedInputEventCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Button",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.InputEventButton),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = default(global::CynoNor.DiagnosticsProtocol.Visual.InputEventButton)!,
            },
            new()
            {
                Name = "X",
                ParameterType = typeof(double),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = default(double)!,
            },
            new()
            {
                Name = "Y",
                ParameterType = typeof(double),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = default(double)!,
            },
            new()
            {
                Name = "Relativity",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.PositionRelativity),
                Position = 3,
                HasDefaultValue = false,
                DefaultValue = default(global::CynoNor.DiagnosticsProtocol.Visual.PositionRelativity)!,
            },
            new()
            {
                Name = "Modifiers",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.InputEventModifiers),
                Position = 4,
                HasDefaultValue = false,
                DefaultValue = default(global::CynoNor.DiagnosticsProtocol.Visual.InputEventModifiers)!,
            }
        };

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.PositionRelativity> PositionRelativity
        {
            get => _PositionRelativity ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.PositionRelativity>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Visual.PositionRelativity));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.PositionRelativity> Create_PositionRelativity(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Visual.PositionRelativity>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.PositionRelativity> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.JsonConverter converter = ExpandConverter(typeof(global::CynoNor.DiagnosticsProtocol.Visual.PositionRelativity), new global::System.Text.Json.Serialization.JsonStringEnumConverter<global::CynoNor.DiagnosticsProtocol.Visual.PositionRelativity>(), options, true);
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::CynoNor.DiagnosticsProtocol.Visual.PositionRelativity>(options, converter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.RendererDebugOverlays> RendererDebugOverlays
        {
            get => _RendererDebugOverlays ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.RendererDebugOverlays>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Visual.RendererDebugOverlays));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.RendererDebugOverlays> Create_RendererDebugOverlays(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Visual.RendererDebugOverlays>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.RendererDebugOverlays> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.JsonConverter converter = ExpandConverter(typeof(global::CynoNor.DiagnosticsProtocol.Visual.RendererDebugOverlays), new global::System.Text.Json.Serialization.JsonStringEnumConverter<global::CynoNor.DiagnosticsProtocol.Visual.RendererDebugOverlays>(), options, true);
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::CynoNor.DiagnosticsProtocol.Visual.RendererDebugOverlays>(options, converter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.RendererDiagnostics> RendererDiagnostics
        {
            get => _RendererDiagnostics ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.RendererDiagnostics>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Visual.RendererDiagnostics));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.RendererDiagnostics> Create_RendererDiagnostics(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Visual.RendererDiagnostics>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Visual.RendererDiagnostics> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Visual.RendererDiagnostics>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Visual.RendererDiagnostics { DebugOverlays = (global::CynoNor.DiagnosticsProtocol.Visual.RendererDebugOverlays)args[0] },
                    PropertyMetadataInitializer = _ => RendererDiagnosticsPropInit(options),
                    ConstructorParameterMetadataInitializer = RendererDiagnosticsCtorParamInit,
                    SerializeHandler = RendererDiagnosticsSerializeHandler,
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Visual.RendererDiagnostics>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
