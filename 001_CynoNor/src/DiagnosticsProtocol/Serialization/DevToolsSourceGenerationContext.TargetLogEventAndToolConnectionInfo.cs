/*
 * Supplies System.Text.Json serializer metadata for two immutable types, TargetLogEvent and
 * ToolConnectionInfo, as part of the partial DevToolsSourceGenerationContext. For each type, a
 * Create_ method returns type info that the options' resolver asks for. It either reuses info from
 * a custom converter in the options, or builds object info from three pieces: a property
 * initializer, a constructor-parameter initializer, and a serialize handler. Every property setter
 * throws, so reading JSON fills an instance only by collecting values into an argument array and
 * calling the type's three-argument constructor. Writing JSON can skip per-property metadata and
 * use the handler directly.
 */
#pragma warning disable 0219, 0162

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
using System.Diagnostics;
using System.Numerics;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    internal partial class DevToolsSourceGenerationContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// Deserialization builds TargetLogEvent through the parameterized-constructor lambda,
        /// whose args indices 0, 1 and 2 are the Position values set in
        /// TargetLogEventCtorParamInit. The property and parameter lists are passed as delegates,
        /// so they are built only when the library first needs them.
        /// </summary>
        private JsonTypeInfo<TargetLogEvent> Create_TargetLogEvent(JsonSerializerOptions options)
        {
            // When this returns true, the info it produced is used as is and all the object
            // metadata below is skipped. The resolver is stamped on the result on either path.
            if (!TryGetTypeInfoForRuntimeCustomConverter<TargetLogEvent>(options, out JsonTypeInfo<TargetLogEvent> jsonTypeInfo))
            {
                JsonObjectInfoValues<TargetLogEvent> objectInfo = new JsonObjectInfoValues<TargetLogEvent>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new TargetLogEvent((string)args[0]!, (string)args[1]!, (global::CynoNor.DiagnosticsProtocol.IDE.LogLevel)args[2]!),
                    PropertyMetadataInitializer = _ => TargetLogEventPropInit(options),
                    ConstructorParameterMetadataInitializer = TargetLogEventCtorParamInit,
                    SerializeHandler = TargetLogEventSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<TargetLogEvent>(options, objectInfo);
                // A null NumberHandling sets no type-level number rule, so number handling is left
                // to the options.
                jsonTypeInfo.NumberHandling = null;
            }

            // Recording this context as the originating resolver ties the info to the resolver
            // that created it.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Builds one property entry per constructor value, in the order TargetId, Message, Level.
        /// The Getter lambdas cast the boxed object back to TargetLogEvent, so they must only ever
        /// receive that type.
        /// </summary>
        private static JsonPropertyInfo[] TargetLogEventPropInit(JsonSerializerOptions options)
        {
            JsonPropertyInfo[] properties = new JsonPropertyInfo[3];

            var info0 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(TargetLogEvent),
                Converter = null,
                Getter = static obj => ((TargetLogEvent)obj).TargetId,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "TargetId",
                JsonPropertyName = null
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

            var info1 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(TargetLogEvent),
                Converter = null,
                Getter = static obj => ((TargetLogEvent)obj).Message,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Message",
                JsonPropertyName = null
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

            var info2 = new JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.IDE.LogLevel>
            {
                // Level is typed as the IDE LogLevel enum rather than string, so its JSON form
                // comes from whatever converter the options pick for that enum.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(TargetLogEvent),
                Converter = null,
                Getter = static obj => ((TargetLogEvent)obj).Level,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Level",
                JsonPropertyName = null
            };

            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);

            return properties;
        }

        /// <summary>
        /// The fast write path emits a JSON null for a null instance, and otherwise emits one
        /// object with three members in fixed order. The strings are written through the cached
        /// PropName_ fields, so the keys are not re-encoded on every call.
        /// </summary>
        private void TargetLogEventSerializeHandler(Utf8JsonWriter writer, TargetLogEvent? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteString(PropName_TargetId, value.TargetId);
            writer.WriteString(PropName_Message, value.Message);
            // Level is written as a separate name followed by a nested Serialize call. This passes
            // the context's LogLevel type info, so the enum's own converter decides whether the
            // value is a number or a name.
            writer.WritePropertyName(PropName_Level);
            JsonSerializer.Serialize(writer, value.Level, LogLevel);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Name lets incoming JSON keys be matched to constructor arguments, and Position fixes the
        /// slot in the args array. For example, a "Message" key fills args[1], which the creator
        /// lambda casts to string and passes as the second argument. All three parameters declare
        /// HasDefaultValue false.
        /// </summary>
        private static JsonParameterInfoValues[] TargetLogEventCtorParamInit() => [
            new JsonParameterInfoValues
            {
                Name = "TargetId",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null
            },
            new JsonParameterInfoValues
            {
                Name = "Message",
                ParameterType = typeof(string),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null
            },
            new JsonParameterInfoValues
            {
                Name = "Level",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.IDE.LogLevel),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = global::CynoNor.DiagnosticsProtocol.IDE.LogLevel.Debug
            }];
        /// <summary>
        /// Caches the ToolConnectionInfo type info on first access by asking Options, which
        /// resolves through this context to Create_ToolConnectionInfo. Later accesses return the
        /// stored field without another lookup.
        /// </summary>
        public JsonTypeInfo<ToolConnectionInfo> ToolConnectionInfo => _ToolConnectionInfo ??= (JsonTypeInfo<ToolConnectionInfo>)Options.GetTypeInfo(typeof(ToolConnectionInfo));

        /// <summary>
        /// Works the same way as Create_TargetLogEvent, except that the constructor takes three
        /// strings in ConnectionId, ServerVersion, ProtocolVersion order.
        /// </summary>
        private JsonTypeInfo<ToolConnectionInfo> Create_ToolConnectionInfo(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<ToolConnectionInfo>(options, out JsonTypeInfo<ToolConnectionInfo> jsonTypeInfo))
            {
                JsonObjectInfoValues<ToolConnectionInfo> objectInfo = new JsonObjectInfoValues<ToolConnectionInfo>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new ToolConnectionInfo((string)args[0]!, (string)args[1]!, (string)args[2]!),
                    PropertyMetadataInitializer = _ => ToolConnectionInfoPropInit(options),
                    ConstructorParameterMetadataInitializer = ToolConnectionInfoCtorParamInit,
                    SerializeHandler = ToolConnectionInfoSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<ToolConnectionInfo>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Builds three string property entries whose order matches the constructor positions:
        /// ConnectionId, ServerVersion, then ProtocolVersion.
        /// </summary>
        private static JsonPropertyInfo[] ToolConnectionInfoPropInit(JsonSerializerOptions options)
        {
            JsonPropertyInfo[] properties = new JsonPropertyInfo[3];

            var info0 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(ToolConnectionInfo),
                Converter = null,
                Getter = static obj => ((ToolConnectionInfo)obj).ConnectionId,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ConnectionId",
                JsonPropertyName = null
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

            var info1 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(ToolConnectionInfo),
                Converter = null,
                Getter = static obj => ((ToolConnectionInfo)obj).ServerVersion,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ServerVersion",
                JsonPropertyName = null
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

            var info2 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(ToolConnectionInfo),
                Converter = null,
                Getter = static obj => ((ToolConnectionInfo)obj).ProtocolVersion,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ProtocolVersion",
                JsonPropertyName = null
            };

            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);

            return properties;
        }

        /// <summary>
        /// Writes all three members as plain strings, with no nested serializer call, because none
        /// of them needs another converter. A null instance becomes a JSON null.
        /// </summary>
        private void ToolConnectionInfoSerializeHandler(Utf8JsonWriter writer, ToolConnectionInfo? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            // Keys go out in the same order as the property and parameter metadata. Readers that
            // match by name do not depend on this order.
            writer.WriteString(PropName_ConnectionId, value.ConnectionId);
            writer.WriteString(PropName_ServerVersion, value.ServerVersion);
            writer.WriteString(PropName_ProtocolVersion, value.ProtocolVersion);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Gives the constructor names and positions 0 to 2 that the creator lambda's args indices
        /// rely on. Reordering entries here without changing that lambda would pass the wrong
        /// string to each argument.
        /// </summary>
        private static JsonParameterInfoValues[] ToolConnectionInfoCtorParamInit() => [
            new JsonParameterInfoValues
            {
                Name = "ConnectionId",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null
            },
            new JsonParameterInfoValues
            {
                Name = "ServerVersion",
                ParameterType = typeof(string),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null
            },
            new JsonParameterInfoValues
            {
                Name = "ProtocolVersion",
                ParameterType = typeof(string),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null
            }];
    }
}
