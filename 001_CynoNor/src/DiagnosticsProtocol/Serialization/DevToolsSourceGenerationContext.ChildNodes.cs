/*
 * Supplies System.Text.Json source-generated metadata for the tree protocol types ChildNodes and
 * ChildNodesChanged, so they can be read and written without reflection. For each type, a property
 * initializer describes every property with a getter and a throwing setter. A
 * constructor-parameter list maps JSON values onto constructor arguments by position, which is how
 * the init-only values get filled on read. ChildNodes also has a fast-path handler that writes its
 * three properties straight to a Utf8JsonWriter and hands nested values to other handlers of this
 * context. ChildNodesChanged has a lazily cached JsonTypeInfo and a factory that builds its object
 * metadata unless a runtime converter takes over.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Numerics;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using System.Buffers;
using CynoNor.DiagnosticsProtocol.Serialization;
using CynoNor.DiagnosticsProtocol.Application;
using CynoNor.DiagnosticsProtocol.Composition;
using CynoNor.DiagnosticsProtocol.Debugger;
using CynoNor.DiagnosticsProtocol.IDE;
using CynoNor.DiagnosticsProtocol.Profiler;
using CynoNor.DiagnosticsProtocol.Runtime;
using CynoNor.DiagnosticsProtocol.Target;
using CynoNor.DiagnosticsProtocol.Tree;
using CynoNor.DiagnosticsProtocol.Visual;
using static System.Text.Json.JsonSerializer;
using NodeId = CynoNor.DiagnosticsProtocol.Tree.NodeId;

namespace CynoNor.DiagnosticsProtocol.Serialization
{
    internal partial class DevToolsSourceGenerationContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// Builds the property metadata for ChildNodes from the given options. The array order
        /// ParentId, Children, TemplateRoot follows the same order as the constructor parameter
        /// positions in ChildNodesCtorParamInit.
        /// </summary>
        private static JsonPropertyInfo[] ChildNodesPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[3];
            // The setter always throws because ParentId is init-only. On read, its value reaches
            // the object through the constructor parameter of the same name instead. The same
            // holds for every property below.
            var info0 = new JsonPropertyInfoValues<NodeId?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.ChildNodes),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Tree.ChildNodes)obj).ParentId,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ParentId",
                JsonPropertyName = null
            };
            // ParentId is left optional. Its type is nullable and it is not marked required, so a
            // JSON object without it still deserializes and the constructor receives null.
            properties[0] = JsonMetadataServices.CreatePropertyInfo<NodeId?>(options, info0);
            var info1 = new JsonPropertyInfoValues<IReadOnlyList<global::CynoNor.DiagnosticsProtocol.Tree.TreeNode>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.ChildNodes),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Tree.ChildNodes)obj).Children,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Children",
                JsonPropertyName = null
            };
            // Children is typed as IReadOnlyList of TreeNode, so reading and writing it needs
            // metadata for that list type from the same options.
            properties[1] = JsonMetadataServices.CreatePropertyInfo<IReadOnlyList<global::CynoNor.DiagnosticsProtocol.Tree.TreeNode>>(options, info1);
            // Marking Children required makes deserialization throw a JsonException when the JSON
            // object has no Children property, instead of passing a default value to the
            // constructor.
            properties[1].IsRequired = true;
            var info2 = new JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Tree.TreeNode>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.ChildNodes),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Tree.ChildNodes)obj).TemplateRoot,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "TemplateRoot",
                JsonPropertyName = null
            };
            properties[2] = JsonMetadataServices.CreatePropertyInfo<global::CynoNor.DiagnosticsProtocol.Tree.TreeNode>(options, info2);
            // TemplateRoot is required for the same reason. Required only checks that the property
            // is present, so an explicit JSON null can still get through here.
            properties[2].IsRequired = true;
            return properties;
        }

        /// <summary>
        /// Fast-path writer for ChildNodes that emits the properties in the fixed order ParentId,
        /// Children, TemplateRoot, using the precomputed PropName_ names.
        /// </summary>
        private void ChildNodesSerializeHandler(Utf8JsonWriter writer, global::CynoNor.DiagnosticsProtocol.Tree.ChildNodes? value)
        {
            // A null ChildNodes becomes a JSON null literal instead of an object.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            writer.WriteStartObject();
            writer.WritePropertyName(PropName_ParentId);
            // ParentId goes through the general serializer with the NullableNodeId type info. A
            // missing parent id is written as null, and a present one uses whatever converter
            // NodeId has.
            JsonSerializer.Serialize(writer, value.ParentId, NullableNodeId);
            writer.WritePropertyName(PropName_Children);
            // Children and TemplateRoot are written by calling the sibling handlers directly,
            // which skips the JsonSerializer dispatch used for ParentId.
            IReadOnlyListTreeNodeSerializeHandler(writer, value.Children);
            writer.WritePropertyName(PropName_TemplateRoot);
            TreeNodeSerializeHandler(writer, value.TemplateRoot);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Describes the constructor parameters used on deserialization. Position is the index each
        /// JSON value takes in the args array handed to the constructor creator, so it has to match
        /// the constructor's own parameter order.
        /// </summary>
        private static JsonParameterInfoValues[] ChildNodesCtorParamInit() => [
            new()
            {
                // Name matches the property name so the reader can pair the JSON ParentId value
                // with this parameter. Only this entry spells out HasDefaultValue as false; the
                // others leave it at the same default.
                Name = "ParentId",
                ParameterType = typeof(NodeId?),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null
            },
            new()
            {
                Name = "Children",
                ParameterType = typeof(IReadOnlyList<global::CynoNor.DiagnosticsProtocol.Tree.TreeNode>),
                Position = 1
            },
            new()
            {
                Name = "TemplateRoot",
                ParameterType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.TreeNode),
                Position = 2
            }
        ];

        /// <summary>
        /// On first access, resolves the ChildNodesChanged metadata through Options.GetTypeInfo and
        /// caches it in _ChildNodesChanged. Concurrent first calls may both resolve it, and one of
        /// the results is kept.
        /// </summary>
        public JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesChanged> ChildNodesChanged => _ChildNodesChanged ?? (_ChildNodesChanged = (JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesChanged>)Options.GetTypeInfo(typeof(global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesChanged)));

        private JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesChanged> Create_ChildNodesChanged(JsonSerializerOptions options)
        {
            // If the options carry a custom converter for ChildNodesChanged, the metadata built
            // from that converter is used and the object description below is skipped.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesChanged>(options, out JsonTypeInfo<global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesChanged> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesChanged>
                {
                    // No parameterless creator is given, so every instance is built by the
                    // constructor lambda. That lambda unboxes args by index, so args[0] to args[3]
                    // must hold TreeId, NodeId and the two bools in that order. The property
                    // initializer lambda ignores its argument and uses the captured options.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesChanged((global::CynoNor.DiagnosticsProtocol.Tree.TreeId)args[0], (global::CynoNor.DiagnosticsProtocol.Tree.NodeId)args[1], (bool)args[2], (bool)args[3]),
                    PropertyMetadataInitializer = _ => ChildNodesChangedPropInit(options),
                    ConstructorParameterMetadataInitializer = ChildNodesChangedCtorParamInit,
                    SerializeHandler = ChildNodesChangedSerializeHandler
                };
                // CreateObjectInfo combines the creator, the property and parameter initializers
                // and the serialize handler into one JsonTypeInfo bound to these options.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesChanged>(options, objectInfo);
                // Null leaves number handling to whatever the options specify.
                jsonTypeInfo.NumberHandling = null;
            }
            // Both branches, including the converter-based one, mark this context as the resolver
            // that produced the metadata.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Builds the four property descriptions for ChildNodesChanged in the same order as the
        /// constructor arguments: TreeId, ParentId, HasChildren, HasTemplate. None is marked
        /// required, so any of them may be absent from the JSON.
        /// </summary>
        private static JsonPropertyInfo[] ChildNodesChangedPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[4];
            // As with ChildNodes, each setter throws because the properties are init-only, and
            // their values are supplied through the constructor.
            var info0 = new JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Tree.TreeId>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesChanged),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesChanged)obj).TreeId,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "TreeId",
                JsonPropertyName = null
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo<global::CynoNor.DiagnosticsProtocol.Tree.TreeId>(options, info0);
            var info1 = new JsonPropertyInfoValues<global::CynoNor.DiagnosticsProtocol.Tree.NodeId>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesChanged),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesChanged)obj).ParentId,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ParentId",
                JsonPropertyName = null
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo<global::CynoNor.DiagnosticsProtocol.Tree.NodeId>(options, info1);
            // HasChildren and HasTemplate are plain bools with no converter or number-handling
            // override, so they are written as JSON true or false.
            var info2 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesChanged),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesChanged)obj).HasChildren,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "HasChildren",
                JsonPropertyName = null
            };
            properties[2] = JsonMetadataServices.CreatePropertyInfo<bool>(options, info2);
            var info3 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesChanged),
                Converter = null,
                Getter = static obj => ((global::CynoNor.DiagnosticsProtocol.Tree.ChildNodesChanged)obj).HasTemplate,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "HasTemplate",
                JsonPropertyName = null
            };
            // The returned array is consumed through the PropertyMetadataInitializer lambda in
            // Create_ChildNodesChanged, which calls this method with the options it captured.
            properties[3] = JsonMetadataServices.CreatePropertyInfo<bool>(options, info3);
            return properties;
        }
    }
}
