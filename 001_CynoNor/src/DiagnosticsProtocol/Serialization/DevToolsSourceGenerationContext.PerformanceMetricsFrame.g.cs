#nullable disable annotations // Allow implicit nullable when initializing properties with null

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    internal partial class DevToolsSourceGenerationContext : global::System.Text.Json.Serialization.JsonSerializerContext
    {
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsFrame> PerformanceMetricsFrame
        {
            get => _PerformanceMetricsFrame ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsFrame>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsFrame));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsFrame> Create_PerformanceMetricsFrame(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsFrame>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsFrame> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsFrame> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsFrame() { InstrumentName = (global::System.String)args[0], MeasuredFrom = (global::System.DateTime)args[1], TimeStamp = (global::System.DateTime)args[2], Metrics = (global::System.Collections.Generic.IReadOnlyList<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricValue>)args[3] },
                    PropertyMetadataInitializer = _ => PerformanceMetricsFramePropInit(options),
                    ConstructorParameterMetadataInitializer = PerformanceMetricsFrameCtorParamInit,
                    SerializeHandler = PerformanceMetricsFrameSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsFrame>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] PerformanceMetricsFramePropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[4];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.String>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsFrame),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsFrame)obj).InstrumentName,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "InstrumentName",
                JsonPropertyName = null
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.String>(options, info0);
            properties[0].IsRequired = true;

            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.DateTime>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsFrame),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsFrame)obj).MeasuredFrom,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "MeasuredFrom",
                JsonPropertyName = null
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.DateTime>(options, info1);
            properties[1].IsRequired = true;

            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.DateTime>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsFrame),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsFrame)obj).TimeStamp,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "TimeStamp",
                JsonPropertyName = null
            };
            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.DateTime>(options, info2);
            properties[2].IsRequired = true;

            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyList<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricValue>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsFrame),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsFrame)obj).Metrics,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Metrics",
                JsonPropertyName = null
            };
            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.IReadOnlyList<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricValue>>(options, info3);
            properties[3].IsRequired = true;

            return properties;
        }

        private void PerformanceMetricsFrameSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsFrame value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteString(PropName_InstrumentName, value.InstrumentName);
            writer.WriteString(PropName_MeasuredFrom, value.MeasuredFrom);
            writer.WriteString(PropName_TimeStamp, value.TimeStamp);
            writer.WritePropertyName(PropName_Metrics);
            IReadOnlyListPerformanceMetricValueSerializeHandler(writer, value.Metrics);
            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] PerformanceMetricsFrameCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "InstrumentName",
                ParameterType = typeof(global::System.String),
                Position = 0,
            },
            new()
            {
                Name = "MeasuredFrom",
                ParameterType = typeof(global::System.DateTime),
                Position = 1,
            },
            new()
            {
                Name = "TimeStamp",
                ParameterType = typeof(global::System.DateTime),
                Position = 2,
            },
            new()
            {
                Name = "Metrics",
                ParameterType = typeof(global::System.Collections.Generic.IReadOnlyList<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricValue>),
                Position = 3,
            }
        };

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsRequest> PerformanceMetricsRequest
        {
            get => _PerformanceMetricsRequest ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsRequest>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsRequest));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsRequest> Create_PerformanceMetricsRequest(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsRequest>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsRequest> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsRequest> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsRequest((global::System.TimeSpan)args[0], (global::System.TimeSpan)args[1]),
                    PropertyMetadataInitializer = _ => PerformanceMetricsRequestPropInit(options),
                    ConstructorParameterMetadataInitializer = PerformanceMetricsRequestCtorParamInit,
                    SerializeHandler = PerformanceMetricsRequestSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Profiler.PerformanceMetricsRequest>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
#nullable restore
