/*
 * Supplies System.Text.Json contract metadata and fast-path writers for IEnumerable<TreeNode>,
 * IEnumerable<string>, IReadOnlyCollection<AssetMetadata> and VisualCapabilities, as one part of
 * the DevToolsSourceGenerationContext partial class. Each public property lazily asks Options for
 * its type's JsonTypeInfo and caches the result. The Create_ methods build that info unless a
 * runtime converter in the options overrides it. The SerializeHandler methods write JSON directly
 * with Utf8JsonWriter and call other handlers for nested values. VisualCapabilities is read back
 * through its constructor, using the parameter list at the end, because its property setters
 * refuse writes.
 */
#pragma warning disable CS0618 // Suppress warning for the constructed type

#pragma warning disable IL2026 // Type is an annotated type (marked with [RequiresUnreferencedCode]), which cannot be statically discovered.
#pragma warning disable IL3050 // Type is an annotated type (marked with [RequiresDynamicCode]), which cannot be statically discovered.
#nullable enable annotations
#nullable disable warnings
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
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    internal partial class DevToolsSourceGenerationContext : JsonSerializerContext
    {
        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<global::System.Collections.Generic.IEnumerable<global::CynoNor.DiagnosticsProtocol.Tree.TreeNode>> IEnumerableTreeNode
        {
            // The first read resolves the metadata and stores it in the backing field, and later
            // reads return that cached instance.
            get
            {
                // Options.GetTypeInfo returns the non-generic JsonTypeInfo, so the result is cast
                // to the exact generic type the property exposes.
                return _IEnumerableTreeNode ??= (JsonTypeInfo<global::System.Collections.Generic.IEnumerable<global::CynoNor.DiagnosticsProtocol.Tree.TreeNode>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IEnumerable<global::CynoNor.DiagnosticsProtocol.Tree.TreeNode>));
            }
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        private JsonTypeInfo<global::System.Collections.Generic.IEnumerable<global::CynoNor.DiagnosticsProtocol.Tree.TreeNode>> Create_IEnumerableTreeNode(JsonSerializerOptions options)
        {
            // If the options hold a converter for IEnumerable<TreeNode> that was added at runtime,
            // the metadata built around that converter is used, and the collection setup below is
            // skipped.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IEnumerable<global::CynoNor.DiagnosticsProtocol.Tree.TreeNode>>(options, out JsonTypeInfo<global::System.Collections.Generic.IEnumerable<global::CynoNor.DiagnosticsProtocol.Tree.TreeNode>> jsonTypeInfo))
            {
                // ObjectCreator stays null, so no creation delegate is supplied for this interface
                // type, and SerializeHandler lets serialization write through the fast path below.
                JsonCollectionInfoValues<global::System.Collections.Generic.IEnumerable<global::CynoNor.DiagnosticsProtocol.Tree.TreeNode>> objectInfo = new()
                {
                    ObjectCreator = null,
                    SerializeHandler = IEnumerableTreeNodeSerializeHandler
                };

                // The second type argument tells the collection metadata that each element is a
                // TreeNode, so elements use TreeNode's own contract.
                jsonTypeInfo = JsonMetadataServices.CreateIEnumerableInfo<global::System.Collections.Generic.IEnumerable<global::CynoNor.DiagnosticsProtocol.Tree.TreeNode>, global::CynoNor.DiagnosticsProtocol.Tree.TreeNode>(options, objectInfo);
                // A null NumberHandling means this collection adds no number-handling setting of
                // its own.
                jsonTypeInfo.NumberHandling = null;
            }

            // Both branches reach this line, so even converter-based metadata is marked as coming
            // from this context.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        /// <summary>
        /// Writes a TreeNode sequence as a JSON array, or as JSON null when the sequence itself is
        /// null.
        /// </summary>
        private void IEnumerableTreeNodeSerializeHandler(Utf8JsonWriter writer, global::System.Collections.Generic.IEnumerable<global::CynoNor.DiagnosticsProtocol.Tree.TreeNode> value)
        {
            // A null sequence becomes the literal null rather than an empty array, so null and
            // empty stay distinct in the output.
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            // An empty sequence produces [], because the loop never runs between the start and end
            // markers.
            writer.WriteStartArray();
            foreach (global::CynoNor.DiagnosticsProtocol.Tree.TreeNode element in (global::System.Collections.Generic.IEnumerable<global::CynoNor.DiagnosticsProtocol.Tree.TreeNode>)value)
            {
                // Each element is written by the TreeNode fast-path handler, which handles a null
                // element the same way this method handles a null sequence.
                TreeNodeSerializeHandler(writer, element);
            }
            writer.WriteEndArray();
        }
        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<global::System.Collections.Generic.IEnumerable<string>> IEnumerableString
        {
            get
            {
                // Cached on first access in the same way as IEnumerableTreeNode.
                return _IEnumerableString ??= (JsonTypeInfo<global::System.Collections.Generic.IEnumerable<string>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IEnumerable<string>));
            }
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        private JsonTypeInfo<global::System.Collections.Generic.IEnumerable<string>> Create_IEnumerableString(JsonSerializerOptions options)
        {
            // A runtime converter for IEnumerable<string> in the options takes priority over the
            // collection metadata built below.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IEnumerable<string>>(options, out JsonTypeInfo<global::System.Collections.Generic.IEnumerable<string>> jsonTypeInfo))
            {
                JsonCollectionInfoValues<global::System.Collections.Generic.IEnumerable<string>> objectInfo = new()
                {
                    ObjectCreator = null,
                    SerializeHandler = IEnumerableStringSerializeHandler
                };

                // The collection metadata is built with string as its element type and with the
                // handler below as its fast-path writer.
                jsonTypeInfo = JsonMetadataServices.CreateIEnumerableInfo<global::System.Collections.Generic.IEnumerable<string>, string>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        /// <summary>
        /// Writes the strings in enumeration order, so a sequence of "a" then "b" becomes
        /// ["a","b"].
        /// </summary>
        private void IEnumerableStringSerializeHandler(Utf8JsonWriter writer, global::System.Collections.Generic.IEnumerable<string> value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();
            foreach (string element in (global::System.Collections.Generic.IEnumerable<string>)value)
            {
                // Utf8JsonWriter writes a null string as the JSON literal null, so a null entry
                // stays in the array rather than being skipped.
                writer.WriteStringValue(element);
            }
            writer.WriteEndArray();
        }
        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata>> IReadOnlyCollectionAssetMetadata
        {
            get
            {
                // Cached on first access like the other properties, and this metadata is obtained
                // only through Options.GetTypeInfo.
                return _IReadOnlyCollectionAssetMetadata ??= (JsonTypeInfo<global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IReadOnlyCollection<global::CynoNor.DiagnosticsProtocol.Application.AssetMetadata>));
            }
        }

        /// <summary>
        /// Builds property metadata for VisualCapabilities' six properties, in the same order that
        /// VisualCapabilitiesSerializeHandler writes them.
        /// </summary>
        private static JsonPropertyInfo[] VisualCapabilitiesPropInit(JsonSerializerOptions options)
        {
            // The array length must equal the number of infoN blocks below; adding a property
            // means raising this count and filling the new slot.
            var properties = new JsonPropertyInfo[6];
            // Each getter casts the boxed object back to VisualCapabilities, so these delegates
            // work only when given instances of that type.
            var info0 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.VisualCapabilities),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Visual.VisualCapabilities)obj).SupportsCompositor,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "SupportsCompositor",
                JsonPropertyName = null,
            };
            // The setter above always throws, so reading JSON cannot assign this property directly
            // and relies on the matching constructor parameter instead.
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);
            var info1 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.VisualCapabilities),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Visual.VisualCapabilities)obj).SupportsSelectors,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "SupportsSelectors",
                JsonPropertyName = null,
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);
            var info2 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.VisualCapabilities),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Visual.VisualCapabilities)obj).CanFreezePopups,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "CanFreezePopups",
                JsonPropertyName = null,
            };
            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);
            var info3 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.VisualCapabilities),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Visual.VisualCapabilities)obj).IsControl,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "IsControl",
                JsonPropertyName = null,
            };
            properties[3] = JsonMetadataServices.CreatePropertyInfo(options, info3);
            // This property is a list rather than a bool, so its values come from the options'
            // IReadOnlyList<string> contract because Converter is null.
            var info4 = new JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyList<string>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.VisualCapabilities),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Visual.VisualCapabilities)obj).AvailablePseudoclasses,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "AvailablePseudoclasses",
                JsonPropertyName = null,
            };
            properties[4] = JsonMetadataServices.CreatePropertyInfo(options, info4);
            // RendererDebugOverlays has no converter set here either, so its JSON form comes from
            // that type's own metadata.
            var info5 = new JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Visual.RendererDebugOverlays>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.VisualCapabilities),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Visual.VisualCapabilities)obj).AvailableDebugOverlays,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "AvailableDebugOverlays",
                JsonPropertyName = null,
            };
            // The slot indexes 0 through 5 follow the same order as the writes in the serialize
            // handler.
            properties[5] = JsonMetadataServices.CreatePropertyInfo(options, info5);
            return properties;
        }

        /// <summary>
        /// Writes one VisualCapabilities object directly, using the property name constants rather
        /// than looking up names in the metadata above.
        /// </summary>
        private void VisualCapabilitiesSerializeHandler(Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Visual.VisualCapabilities value)
        {
            // A null instance is written as JSON null, and no object braces are emitted.
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            // The four flags are always written, including false values, so every output object
            // carries all six keys.
            writer.WriteBoolean(PropName_SupportsCompositor, value.SupportsCompositor);
            writer.WriteBoolean(PropName_SupportsSelectors, value.SupportsSelectors);
            writer.WriteBoolean(PropName_CanFreezePopups, value.CanFreezePopups);
            writer.WriteBoolean(PropName_IsControl, value.IsControl);
            // The list's name is written first, and the nested handler then writes its value,
            // which is either an array or null.
            writer.WritePropertyName(PropName_AvailablePseudoclasses);
            IReadOnlyListStringSerializeHandler(writer, value.AvailablePseudoclasses);
            writer.WritePropertyName(PropName_AvailableDebugOverlays);
            // The overlays value goes through JsonSerializer with the RendererDebugOverlays
            // metadata instead of a direct fast-path call, so whatever converter that metadata
            // holds decides its JSON shape.
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.AvailableDebugOverlays, RendererDebugOverlays);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Describes the VisualCapabilities constructor parameters, which are used when reading
        /// JSON because the property setters throw.
        /// </summary>
        private static JsonParameterInfoValues[] VisualCapabilitiesCtorParamInit() => new JsonParameterInfoValues[]
        {
            new()
            {
                // Each Name matches a property name so JSON values can be paired with parameters,
                // and each Position must match the parameter's place in the constructor; none of
                // the six parameters declares a default value.
                Name = "SupportsCompositor",
                ParameterType = typeof(bool),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null
            },
            new()
            {
                Name = "SupportsSelectors",
                ParameterType = typeof(bool),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null
            },
            new()
            {
                Name = "CanFreezePopups",
                ParameterType = typeof(bool),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null
            },
            new()
            {
                Name = "IsControl",
                ParameterType = typeof(bool),
                Position = 3,
                HasDefaultValue = false,
                DefaultValue = null
            },
            new()
            {
                Name = "AvailablePseudoclasses",
                ParameterType = typeof(global::System.Collections.Generic.IReadOnlyList<string>),
                Position = 4,
                HasDefaultValue = false,
                DefaultValue = null
            },
            new()
            {
                Name = "AvailableDebugOverlays",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Visual.RendererDebugOverlays),
                Position = 5,
                HasDefaultValue = false,
                DefaultValue = null
            }
        };
    }
}
