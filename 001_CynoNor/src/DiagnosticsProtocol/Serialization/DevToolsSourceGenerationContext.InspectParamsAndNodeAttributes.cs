/*
 * Supplies System.Text.Json metadata and direct writers for two protocol types, InspectParams and
 * NodeAttributes, as part of a JsonSerializerContext that also acts as an IJsonTypeInfoResolver.
 * The public JsonTypeInfo properties resolve each type through Options.GetTypeInfo on first access
 * and keep the result in a backing field for later calls. Create_NodeAttributes assembles the
 * NodeAttributes object info from three pieces: a property list, constructor-parameter metadata
 * and a serialize handler. In both property lists every setter throws, so reading JSON fills these
 * objects only through constructor arguments and initializers. Writing goes through the serialize
 * handlers, which emit each property with a Utf8JsonWriter and pass nested types to their own
 * handlers or to JsonSerializer with the matching type info.
 */
#nullable disable
#pragma warning disable CS0162 // Unreachable code
#pragma warning disable CS0219 // Variable assigned but never used
#pragma warning disable CS8632 // Annotation for nullable reference types should only be used within '#nullable' annotations

using System;
using System.Buffers;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using CynoNor.DiagnosticsProtocol;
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
using Numerics = System.Numerics;
using Text = System.Text;

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    internal partial class DevToolsSourceGenerationContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// The first read asks Options for the HighlightConfig metadata and stores it in the
        /// backing field. Later reads return the stored instance without another lookup.
        /// </summary>
        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig> HighlightConfig => _HighlightConfig ??= (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig));
        /// <summary>
        /// The same lazy lookup and cache applies to TreeId, the type of the first InspectParams
        /// property.
        /// </summary>
        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.TreeId> TreeId => _TreeId ??= (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.TreeId>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Tree.TreeId));
        /// <summary>
        /// Builds the InspectParams property metadata, one entry per property. Because
        /// JsonPropertyName is null on every entry, the JSON name comes from PropertyName, adjusted
        /// by any naming policy set on the options.
        /// </summary>
        private static JsonPropertyInfo[] InspectParamsPropInit(JsonSerializerOptions options)
        {
            // The array length must equal the number of entries filled below. Here that is four,
            // matching the four constructor parameters in InspectParamsCtorParamInit.
            var properties = new JsonPropertyInfo[4];
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Tree.TreeId>
            {
                // The setter throws because the property is init-only. Values read from JSON
                // therefore reach the object through the constructor parameter of the same name
                // rather than through this descriptor.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.InspectParams),
                Converter = null,
                Getter = static (obj) => ((global::CynoNor.DiagnosticsProtocol.Tree.InspectParams)obj).TreeId,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "TreeId",
                JsonPropertyName = null
            });
            // Converter is null, so ActivateWindow uses whatever bool converter the options
            // resolve.
            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.InspectParams),
                Converter = null,
                Getter = static (obj) => ((global::CynoNor.DiagnosticsProtocol.Tree.InspectParams)obj).ActivateWindow,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "ActivateWindow",
                JsonPropertyName = null
            });
            // Mode also leaves Converter null. Whether the enum is read as a number or a string
            // depends on the converter the options hold for InspectEventMode.
            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Tree.InspectEventMode>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.InspectParams),
                Converter = null,
                Getter = static (obj) => ((global::CynoNor.DiagnosticsProtocol.Tree.InspectParams)obj).Mode,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Mode",
                JsonPropertyName = null
            });
            // HighlightConfig is the only InspectParams property given a required flag below.
            properties[3] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.InspectParams),
                Converter = null,
                Getter = static (obj) => ((global::CynoNor.DiagnosticsProtocol.Tree.InspectParams)obj).HighlightConfig,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "HighlightConfig",
                JsonPropertyName = null
            });
            // Marking index 3 as required makes deserialization fail with a JsonException when the
            // JSON object has no HighlightConfig member. The other three members may be missing,
            // and their constructor arguments then fall back to the parameter defaults.
            properties[3].IsRequired = true;
            // The returned array order decides the order of the property metadata for
            // InspectParams.
            return properties;
        }

        /// <summary>
        /// Writes InspectParams directly in a fixed member order: TreeId, ActivateWindow, Mode,
        /// HighlightConfig. It does not consult per-property converters, so each member's format is
        /// decided by the call chosen for it here.
        /// </summary>
        private void InspectParamsSerializeHandler(Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Tree.InspectParams value)
        {
            // A null instance becomes a JSON null literal instead of an empty object.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            // Nested values need the property name written first, because the handler called next
            // writes only a value.
            writer.WritePropertyName(PropName_TreeId);
            global::CynoNor.DiagnosticsProtocol.Tree.TreeId valueTreeId = value.TreeId;
            // TreeId is written through its own handler rather than through JsonSerializer.
            TreeIdSerializeHandler(writer, valueTreeId);
            // WriteBoolean writes the name and the value in a single call, so no separate
            // WritePropertyName is needed for ActivateWindow.
            writer.WriteBoolean(PropName_ActivateWindow, value.ActivateWindow);
            writer.WritePropertyName(PropName_Mode);
            // Mode goes through JsonSerializer with the InspectEventMode type info, so the enum
            // follows that metadata's converter when written.
            JsonSerializer.Serialize(writer, value.Mode, InspectEventMode);
            writer.WritePropertyName(PropName_HighlightConfig);
            global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig valueHighlightConfig = value.HighlightConfig;
            // HighlightConfig is written last, via its own handler, after its name has been
            // written.
            HighlightConfigSerializeHandler(writer, valueHighlightConfig);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Lists the constructor parameters for InspectParams. Position is the index into the
        /// argument array handed to the object creator, so positions 0 to 3 must follow the
        /// constructor's parameter order.
        /// </summary>
        private static JsonParameterInfoValues[] InspectParamsCtorParamInit() => new JsonParameterInfoValues[]
        {
            new JsonParameterInfoValues
            {
                // Name ties the parameter to the property of the same name. For example, the JSON
                // value read for TreeId becomes argument 0.
                Name = "TreeId",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.TreeId),
                Position = 0
            },
            new JsonParameterInfoValues
            {
                Name = "ActivateWindow",
                ParameterType = typeof(bool),
                Position = 1
            },
            new JsonParameterInfoValues
            {
                Name = "Mode",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.InspectEventMode),
                Position = 2
            },
            new JsonParameterInfoValues
            {
                Name = "HighlightConfig",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.HighlightConfig),
                Position = 3
            }
        };

        /// <summary>
        /// Caches the NodeAttributes metadata the same way as the HighlightConfig property, using
        /// an explicit null check and assignment instead of the compound operator.
        /// </summary>
        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.NodeAttributes> NodeAttributes
        {
            get => _NodeAttributes ?? (_NodeAttributes = (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.NodeAttributes>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Tree.NodeAttributes)));
        }

        /// <summary>
        /// Produces the NodeAttributes type info that is handed back for the options. Whichever
        /// branch runs, the result is stamped with this context before it is returned.
        /// </summary>
        private JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.NodeAttributes> Create_NodeAttributes(JsonSerializerOptions options)
        {
            // If TryGetTypeInfoForRuntimeCustomConverter yields an info, that info is used as is
            // and the object metadata below is not built.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Tree.NodeAttributes>(options, out JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.NodeAttributes> jsonTypeInfo))
            {
                // The creator passes args[0] to the NodeId constructor parameter. It then sets
                // PseudoClasses from args[1] and IsPopup from args[2] as initializers.
                // ObjectCreator is null because there is no parameterless path, and the three
                // argument indices must match the positions in the parameter metadata.
                JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Tree.NodeAttributes> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Tree.NodeAttributes((global::CynoNor.DiagnosticsProtocol.Tree.NodeId)args[0]) { PseudoClasses = (System.Collections.Generic.IReadOnlyList<string>)args[1], IsPopup = (bool)args[2] },
                    PropertyMetadataInitializer = _ => NodeAttributesPropInit(options),
                    ConstructorParameterMetadataInitializer = NodeAttributesCtorParamInit,
                    SerializeHandler = NodeAttributesSerializeHandler
                };

                // Property and parameter initializers are passed as delegates, so the property
                // array is not built here.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Tree.NodeAttributes>(options, objectInfo);
                // A null NumberHandling sets no type-level override, so the options' number
                // handling applies to this type.
                jsonTypeInfo.NumberHandling = null;
            }

            // Records this context as the resolver that produced the info, on both the converter
            // path and the object-metadata path.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        /// <summary>
        /// Builds three property entries for NodeAttributes. None is marked required, so any of the
        /// three may be absent from incoming JSON.
        /// </summary>
        private static JsonPropertyInfo[] NodeAttributesPropInit(JsonSerializerOptions options)
        {
            // The array length of three matches the three creator arguments used in
            // Create_NodeAttributes.
            var properties = new JsonPropertyInfo[3];
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Tree.NodeId>
            {
                // NodeId, like the other two entries, has a throwing setter, because its value
                // comes from the constructor argument.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.NodeAttributes),
                Converter = null,
                Getter = static (obj) => ((global::CynoNor.DiagnosticsProtocol.Tree.NodeAttributes)obj).NodeId,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "NodeId",
                JsonPropertyName = null
            });
            // PseudoClasses is typed as IReadOnlyList<string> with a null Converter, so the
            // options supply the collection converter when reading.
            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<System.Collections.Generic.IReadOnlyList<string>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.NodeAttributes),
                Converter = null,
                Getter = static (obj) => ((global::CynoNor.DiagnosticsProtocol.Tree.NodeAttributes)obj).PseudoClasses,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "PseudoClasses",
                JsonPropertyName = null
            });
            // IsPopup is a plain bool, filled from the third creator argument by an initializer.
            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.NodeAttributes),
                Converter = null,
                Getter = static (obj) => ((global::CynoNor.DiagnosticsProtocol.Tree.NodeAttributes)obj).IsPopup,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "IsPopup",
                JsonPropertyName = null
            });
            // Entry order here mirrors the order the serialize handler writes the members.
            return properties;
        }

        /// <summary>
        /// Writes NodeAttributes as one JSON object with NodeId, then PseudoClasses, then IsPopup.
        /// </summary>
        private void NodeAttributesSerializeHandler(Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Tree.NodeAttributes value)
        {
            // As with InspectParams, a null instance becomes a JSON null.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            writer.WritePropertyName(PropName_NodeId);
            global::CynoNor.DiagnosticsProtocol.Tree.NodeId valueNodeId = value.NodeId;
            // NodeId is written by its own handler after its name.
            NodeIdSerializeHandler(writer, valueNodeId);
            writer.WritePropertyName(PropName_PseudoClasses);
            global::System.Collections.Generic.IReadOnlyList<string> valuePseudoClasses = value.PseudoClasses;
            // The list is written by a dedicated handler for read-only string lists, not by a
            // general collection converter.
            IReadOnlyListStringSerializeHandler(writer, valuePseudoClasses);
            // IsPopup is written last, name and value together.
            writer.WriteBoolean(PropName_IsPopup, value.IsPopup);

            // Closing the object here keeps the writer balanced for whatever the caller writes
            // next.
            writer.WriteEndObject();
        }
    }
}
#pragma warning restore CS0162 // Unreachable code
#pragma warning restore CS0219 // Variable assigned but never used
