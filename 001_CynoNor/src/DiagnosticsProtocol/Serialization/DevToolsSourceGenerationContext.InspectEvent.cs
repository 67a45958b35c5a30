/*
 * Supplies System.Text.Json source-generation metadata for InspectEvent, InspectEventMode and
 * InspectParams as part of the partial serializer context. InspectEvent is written by a
 * hand-written fast path that emits its three members in a fixed order. For reading, it is
 * described by getter-only property infos plus constructor parameter infos, so values arrive
 * through the record's constructor rather than setters. InspectEventMode and InspectParams each
 * expose a lazily cached type-info property resolved through Options.GetTypeInfo. Each also has a
 * Create_ method that prefers a converter registered at runtime, otherwise builds the metadata
 * here, and tags the result with this context as its resolver.
 */
using System;
using System.CodeDom.Compiler;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using System.Text.Json.Nodes;
using System.Diagnostics.CodeAnalysis;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Tree;

#pragma warning disable CS0162 // Unreachable code
#pragma warning disable CS0219 // Variable assigned but never used
#pragma warning disable CS8604 // Possible null reference argument for parameter
#pragma warning disable CS8620 // Argument cannot be used for parameter due to differences in the nullability of reference types

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    internal partial class DevToolsSourceGenerationContext : JsonSerializerContext
    {
        /// <summary>
        /// Builds one property info per InspectEvent member, in the same NodeId, ObjectId,
        /// EventMode order the constructor parameters use; a null Converter leaves each member to
        /// whatever converter the options resolve for its type.
        /// </summary>
        private static JsonPropertyInfo[] InspectEventPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[]
            {
                JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Tree.NodeId>
                {
                    // Setters throw because the record's members are init-only; on a read the
                    // values are supplied through the constructor parameters from
                    // InspectEventCtorParamInit instead.
                    IsProperty = true,
                    IsPublic = true,
                    IsVirtual = false,
                    DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.InspectEvent),
                    Converter = null,
                    Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Tree.InspectEvent)obj).NodeId,
                    Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                    PropertyName = "NodeId",
                    JsonPropertyName = null,
                }),
                JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId>
                {
                    IsProperty = true,
                    IsPublic = true,
                    IsVirtual = false,
                    DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.InspectEvent),
                    Converter = null,
                    Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Tree.InspectEvent)obj).ObjectId,
                    Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                    PropertyName = "ObjectId",
                    JsonPropertyName = null,
                }),
                JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Tree.InspectEventMode>
                {
                    // EventMode resolves to the InspectEventMode type info, which
                    // Create_InspectEventMode backs with a string enum converter unless the
                    // options supply their own.
                    IsProperty = true,
                    IsPublic = true,
                    IsVirtual = false,
                    DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.InspectEvent),
                    Converter = null,
                    Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Tree.InspectEvent)obj).EventMode,
                    Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                    PropertyName = "EventMode",
                    JsonPropertyName = null,
                }),
            };

            return properties;
        }

        /// <summary>
        /// Writes an InspectEvent directly, without going through the property infos; a null
        /// instance becomes a JSON null rather than an empty object.
        /// </summary>
        private void InspectEventSerializeHandler(Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Tree.InspectEvent? value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            // Names come from the context's precomputed property-name fields and are written
            // before each value, so the order of these calls fixes the member order in the output.
            writer.WriteStartObject();
            writer.WritePropertyName(PropName_NodeId);
            NodeIdSerializeHandler(writer, value.NodeId);
            writer.WritePropertyName(PropName_ObjectId);
            RuntimeObjectIdSerializeHandler(writer, value.ObjectId);
            writer.WritePropertyName(PropName_EventMode);
            // The enum has no dedicated handler here, so it goes through JsonSerializer with the
            // cached InspectEventMode type info, which by default writes the member name as a
            // string.
            System.Text.Json.JsonSerializer.Serialize(writer, value.EventMode, InspectEventMode);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.InspectEventMode> InspectEventMode
        {
            // The ??= stores the first lookup in _InspectEventMode, so later accesses skip
            // Options.GetTypeInfo; the cast holds because the requested type matches the generic
            // argument.
            get => _InspectEventMode ??= (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.InspectEventMode>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Tree.InspectEventMode));
        }
        
        private JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.InspectEventMode> Create_InspectEventMode(JsonSerializerOptions options)
        {
            // A converter registered in the options at runtime wins; only without one is the
            // string enum converter built here.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Tree.InspectEventMode>(options, out JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.InspectEventMode> jsonTypeInfo))
            {
                JsonConverter converter = ExpandConverter(typeof(global::CynoNor.DiagnosticsProtocol.Tree.InspectEventMode), new JsonStringEnumConverter<global::CynoNor.DiagnosticsProtocol.Tree.InspectEventMode>(), options, true);
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<global::CynoNor.DiagnosticsProtocol.Tree.InspectEventMode>(options, converter);
                
            }
            // Set on both paths so the info records this context as the resolver that produced it.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        
        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.InspectParams> InspectParams
        {
            // Cached the same way as InspectEventMode.
            get => _InspectParams ??= (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.InspectParams>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Tree.InspectParams));
        }
        
        private JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.InspectParams> Create_InspectParams(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Tree.InspectParams>(options, out JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.InspectParams> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Tree.InspectParams>
                {
                    // With no parameterless creator, every InspectParams is built from the args
                    // array, whose slots 0 to 3 are cast to TreeId, bool, InspectEventMode and
                    // HighlightConfig; the positions given by InspectParamsCtorParamInit must
                    // follow that order or the casts fail.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Tree.InspectParams { TreeId = ((global::CynoNor.DiagnosticsProtocol.Tree.TreeId)args[0]), ActivateWindow = ((bool)args[1]), Mode = ((global::CynoNor.DiagnosticsProtocol.Tree.InspectEventMode)args[2]), HighlightConfig = ((global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig)args[3]) },
                    PropertyMetadataInitializer = _ => InspectParamsPropInit(options),
                    ConstructorParameterMetadataInitializer = InspectParamsCtorParamInit,
                    SerializeHandler = InspectParamsSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Tree.InspectParams>(options, objectInfo);
                // Null leaves number handling to the options instead of overriding it for this
                // type.
                jsonTypeInfo.NumberHandling = null;
                
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Describes the record's three positional parameters so a read can call its constructor;
        /// Position values 0 to 2 must match the order NodeId, ObjectId, EventMode.
        /// </summary>
        private static JsonParameterInfoValues[] InspectEventCtorParamInit() => new JsonParameterInfoValues[]
        {
            new()
            {
                // Each Name pairs the parameter with the property info of the same name from
                // InspectEventPropInit.
                Name = "NodeId",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.NodeId),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = default(global::CynoNor.DiagnosticsProtocol.Tree.NodeId)!
            },
            new()
            {
                Name = "ObjectId",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = default(global::CynoNor.DiagnosticsProtocol.Runtime.RuntimeObjectId)!
            },
            new()
            {
                Name = "EventMode",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.InspectEventMode),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = default(global::CynoNor.DiagnosticsProtocol.Tree.InspectEventMode)
            },
        };
    }
}
