/*
 * Supplies System.Text.Json metadata for ValueStoreDiagnostic and ValueStoreDiagnosticFrame on the
 * shared serializer context. Property descriptors expose getters, while deserialization fills
 * values through constructor parameters, since the setters throw. A direct handler writes
 * ValueStoreDiagnostic to a Utf8JsonWriter and passes nested values to other handlers on the
 * context. The ValueStoreDiagnosticFrame type info is fetched once through Options.GetTypeInfo and
 * then cached in a field.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using CynoNor.DiagnosticsProtocol.Application;
using CynoNor.DiagnosticsProtocol.Composition;
using CynoNor.DiagnosticsProtocol.Debugger;
using CynoNor.DiagnosticsProtocol.IDE;
using CynoNor.DiagnosticsProtocol.Profiler;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Target;
using CynoNor.DiagnosticsProtocol.Tree;
using CynoNor.DiagnosticsProtocol.Visual;

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    partial class DevToolsSourceGenerationContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// Builds the two ValueStoreDiagnostic property descriptors. Their setters throw because
        /// both properties are init-only, so reading JSON must bind values through
        /// ValueStoreDiagnosticCtorParamInit instead.
        /// </summary>
        private static JsonPropertyInfo[] ValueStoreDiagnosticPropInit(JsonSerializerOptions options)
        {
            JsonPropertyInfo[] properties = new JsonPropertyInfo[2];
            var info0 = new JsonPropertyInfoValues<RuntimeObjectId>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(ValueStoreDiagnostic),
                Converter = null,
                Getter = static obj => ((ValueStoreDiagnostic)obj).ObjectId,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ObjectId",
                JsonPropertyName = null
            };

            // Binds the descriptor to these options, so converter lookup and naming policy come
            // from them.
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);
            var info1 = new JsonPropertyInfoValues<IReadOnlyList<ValueStoreDiagnosticFrame>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(ValueStoreDiagnostic),
                Converter = null,
                Getter = static obj => ((ValueStoreDiagnostic)obj).ValueStoreFrames,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ValueStoreFrames",
                JsonPropertyName = null
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);
            // Only ValueStoreFrames is required: JSON that lacks it fails to deserialize, while a
            // missing ObjectId is not rejected by this flag.
            properties[1].IsRequired = true;
            return properties;
        }

        /// <summary>
        /// Writes JSON null for a null instance. Otherwise it writes an object holding ObjectId and
        /// then ValueStoreFrames, using the cached PropName_ names and the matching handlers for
        /// each value.
        /// </summary>
        private void ValueStoreDiagnosticSerializeHandler(Utf8JsonWriter writer, ValueStoreDiagnostic value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WritePropertyName(PropName_ObjectId);
            RuntimeObjectIdSerializeHandler(writer, value.ObjectId);
            writer.WritePropertyName(PropName_ValueStoreFrames);
            IReadOnlyListValueStoreDiagnosticFrameSerializeHandler(writer, value.ValueStoreFrames);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Positions 0 and 1 give the order of constructor arguments, and Name ties each one to its
        /// JSON property. Only ObjectId sets an explicit default.
        /// </summary>
        private static JsonParameterInfoValues[] ValueStoreDiagnosticCtorParamInit() => new JsonParameterInfoValues[]
        {
            new()
            {
                Name = "ObjectId",
                ParameterType = typeof(RuntimeObjectId),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = default(RuntimeObjectId)!
            },
            new()
            {
                Name = "ValueStoreFrames",
                ParameterType = typeof(IReadOnlyList<ValueStoreDiagnosticFrame>),
                Position = 1,
            }
        };
        /// <summary>
        /// The ??= keeps the first cast result, so later reads skip the options lookup.
        /// </summary>
        public JsonTypeInfo<ValueStoreDiagnosticFrame> ValueStoreDiagnosticFrame => _ValueStoreDiagnosticFrame ??= (JsonTypeInfo<ValueStoreDiagnosticFrame>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Visual.ValueStoreDiagnosticFrame));
        private JsonTypeInfo<ValueStoreDiagnosticFrame> Create_ValueStoreDiagnosticFrame(JsonSerializerOptions options)
        {
            // If the options carry a custom converter for this type, its type info is used as is
            // and the object metadata below is never built.
            if (!TryGetTypeInfoForRuntimeCustomConverter<ValueStoreDiagnosticFrame>(options, out JsonTypeInfo<ValueStoreDiagnosticFrame> jsonTypeInfo))
            {
                // Constructor arguments arrive by index. args[0] goes to the constructor, and
                // args[1] to args[5] are assigned as init properties.
                // ValueStoreDiagnosticFrameCtorParamInit must therefore list the parameters in
                // that same order.
                JsonObjectInfoValues<ValueStoreDiagnosticFrame> objectInfo = new JsonObjectInfoValues<ValueStoreDiagnosticFrame>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new ValueStoreDiagnosticFrame((ValueStoreDiagnosticFrameType)args[0]) { SourceSelector = (string)args[1], SourceType = (TypeReference)args[2], Priority = (string)args[3], IsActive = (bool)args[4], Setters = (IReadOnlyDictionary<MemberId, ValueStoreDiagnosticSetter>)args[5] },
                    PropertyMetadataInitializer = _ => ValueStoreDiagnosticFramePropInit(options),
                    ConstructorParameterMetadataInitializer = ValueStoreDiagnosticFrameCtorParamInit,
                    SerializeHandler = ValueStoreDiagnosticFrameSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                // A null value here leaves number handling to the options-wide setting.
                jsonTypeInfo.NumberHandling = null;
            }

            // Set on both paths, so the returned info is tied to this context whether a custom
            // converter was used or not.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
