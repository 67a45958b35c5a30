/*
 * Supplies System.Text.Json metadata for the debugger breakpoint types: lazily cached JsonTypeInfo
 * accessors, factory methods that build each type's info, and per-type property,
 * constructor-parameter and direct-write descriptions. Each Create_ method first lets a converter
 * configured at runtime on the options take over, and only otherwise assembles info from the
 * helpers here, then stamps the result with this context as its resolver. Breakpoint and
 * BreakpointHit values are written member by member by their serialize handlers, with the criteria
 * kind handed to the enum's own type info. BreakpointHit is read back through its three-argument
 * constructor, because its properties cannot be set.
 */
#nullable enable annotations
#pragma warning disable 219, 162

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Concurrent;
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
    using System.Numerics;

    internal partial class DevToolsSourceGenerationContext : JsonSerializerContext
    {


        private void BreakpointSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Debugger.Breakpoint? value)
        {
            // A null reference becomes the JSON null literal and the method returns before any
            // object braces are opened.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            // The five members are written in the same order as the constructor parameter
            // positions below, using the PropName_ names as the keys.
            writer.WriteStartObject();
            writer.WriteBoolean(PropName_LogMessage, value.LogMessage);
            writer.WriteBoolean(PropName_SuspendExecution, value.SuspendExecution);
            writer.WriteBoolean(PropName_RemoveOnceHit, value.RemoveOnceHit);
            writer.WriteNumber(PropName_CriteriaHitCount, value.CriteriaHitCount);
            // The key is written on its own because the value is not written directly;
            // JsonSerializer writes it with the BreakpointCriteriaKind type info, which uses a
            // string enum converter unless the options supply a custom one.
            writer.WritePropertyName(PropName_CriteriaKind);
            JsonSerializer.Serialize(writer, value.CriteriaKind, BreakpointCriteriaKind);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Position must match the order of the Breakpoint constructor's parameters, and Name must
        /// match the property name so JSON members can be bound to the right argument slot.
        /// </summary>
        private static JsonParameterInfoValues[] BreakpointCtorParamInit() => new JsonParameterInfoValues[]
        {
            new()
            {
                Name = "LogMessage",
                ParameterType = typeof(bool),
                Position = 0,
            },

            new()
            {
                Name = "SuspendExecution",
                ParameterType = typeof(bool),
                Position = 1,
            },

            new()
            {
                Name = "RemoveOnceHit",
                ParameterType = typeof(bool),
                Position = 2,
            },

            new()
            {
                Name = "CriteriaHitCount",
                ParameterType = typeof(int),
                Position = 3,
            },

            new()
            {
                Name = "CriteriaKind",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointCriteriaKind),
                Position = 4,
            }
        };

        /// <summary>
        /// The first access looks the info up through Options.GetTypeInfo and keeps it in the
        /// backing field, so later accesses return the same instance; the cast expects info for
        /// exactly this enum type.
        /// </summary>
        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointCriteriaKind> BreakpointCriteriaKind
            => _BreakpointCriteriaKind ??= (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointCriteriaKind>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointCriteriaKind));

        private JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointCriteriaKind> Create_BreakpointCriteriaKind(JsonSerializerOptions options)
        {
            // If the options carry a converter registered for this enum at runtime, that
            // converter's info is used as is and the string enum converter below is not created.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointCriteriaKind>(options, out JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointCriteriaKind> jsonTypeInfo))
            {
                // With the string enum converter, values are written and read as member names
                // rather than as their underlying integers.
                JsonConverter converter = ExpandConverter(typeof(global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointCriteriaKind), new System.Text.Json.Serialization.JsonStringEnumConverter<global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointCriteriaKind>(), options, true);
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointCriteriaKind>(options, converter);
            }

            // Set on both paths, so even info taken from a runtime converter is marked as coming
            // from this context.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointHit> BreakpointHit
            => _BreakpointHit ??= (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointHit>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointHit));

        private JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointHit> Create_BreakpointHit(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointHit>(options, out JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointHit> jsonTypeInfo))
            {
                // ObjectCreator is null, so there is no parameterless path; reading builds the
                // instance from the constructor arguments, e.g.
                // {"BreakpointId":3,"HitCount":1,"Remove":true} gives args [3, 1, true] and new
                // BreakpointHit(3, 1, true).
                JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointHit> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointHit((int)args[0], (int)args[1], (bool)args[2]),
                    PropertyMetadataInitializer = _ => BreakpointHitPropInit(options),
                    ConstructorParameterMetadataInitializer = BreakpointHitCtorParamInit,
                    SerializeHandler = BreakpointHitSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointHit>(options, objectInfo);
                // Null here means no per-type override, so number handling comes from the options
                // or the property settings.
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static JsonPropertyInfo[] BreakpointHitPropInit(JsonSerializerOptions options)
        {
            // The array length must equal the number of descriptions filled below; slots 0 to 2
            // hold BreakpointId, HitCount and Remove.
            var properties = new JsonPropertyInfo[3];

            // The getter reads the value for writing through metadata; the setter only throws,
            // because an init-only property is filled through the constructor argument with the
            // same name.
            var info0 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointHit),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointHit)obj).BreakpointId,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "BreakpointId",
                JsonPropertyName = null
            };

            // The same options object is passed to each property, so all three share its
            // converters and settings.
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

            var info1 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointHit),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointHit)obj).HitCount,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "HitCount",
                JsonPropertyName = null
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

            var info2 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointHit),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointHit)obj).Remove,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Remove",
                JsonPropertyName = null
            };

            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);

            return properties;
        }

        private void BreakpointHitSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointHit? value)
        {
            // Mirrors the Breakpoint handler: null becomes the JSON null literal with no object
            // written.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            // Written in constructor order: two numbers followed by one boolean.
            writer.WriteNumber(PropName_BreakpointId, value.BreakpointId);
            writer.WriteNumber(PropName_HitCount, value.HitCount);
            writer.WriteBoolean(PropName_Remove, value.Remove);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Positions 0, 1 and 2 line up with the args indexes cast in
        /// ObjectWithParameterizedConstructorCreator; changing one without the other would put a
        /// value in the wrong argument or fail the cast.
        /// </summary>
        private static JsonParameterInfoValues[] BreakpointHitCtorParamInit() => new JsonParameterInfoValues[]
        {
            new()
            {
                Name = "BreakpointId",
                ParameterType = typeof(int),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = default(int)!
            },

            new()
            {
                Name = "HitCount",
                ParameterType = typeof(int),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = default(int)!
            },

            new()
            {
                Name = "Remove",
                ParameterType = typeof(bool),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = default(bool)!
            }
        };

        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointPlacement> BreakpointPlacement
            => _BreakpointPlacement ??= (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointPlacement>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointPlacement));

        private JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointPlacement> Create_BreakpointPlacement(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointPlacement>(options, out JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointPlacement> jsonTypeInfo))
            {
                // Both creators are null and no constructor parameters are described, so this info
                // gives the serializer no way to make an instance; SerializeHandler is null as
                // well, so writing goes through property metadata rather than a direct writer.
                JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointPlacement> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => BreakpointPlacementPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    SerializeHandler = null
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Debugger.BreakpointPlacement>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static JsonPropertyInfo[] BreakpointPlacementPropInit(JsonSerializerOptions options)
        {
            // An empty array: BreakpointPlacement contributes no members of its own to read or
            // write.
            var properties = new JsonPropertyInfo[0];
            return properties;
        }

        /// <summary>
        /// Same lazy pattern as the other accessors: resolved once through Options.GetTypeInfo,
        /// then returned from the cached field.
        /// </summary>
        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Debugger.EventBreakpointPlacement> EventBreakpointPlacement
            => _EventBreakpointPlacement ??= (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Debugger.EventBreakpointPlacement>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Debugger.EventBreakpointPlacement));
    }
}
